using Unity.Entities;
using Unity.Mathematics;

public struct ParallaxData : IComponentData
{
    public float3 OriginalPos;       // 원본 월드 위치
    public float2 OriginalScale;     // 원본 스케일
    /// <summary>
    /// Measured at scale 1; multiply by OriginalScale for the scaled size, e.g. 2 × 1.5 = 3.
    /// </summary>
    public float2 Size;              // 에셋 물리 크기(스케일 1 기준)

}
