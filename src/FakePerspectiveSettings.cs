using Unity.Entities;

/// <summary>
/// The camera projection that the parallax system fakes: vertical field of view in degrees,
/// aspect ratio and the orthographic half height.
/// </summary>
public struct FakePerspectiveSettings : IComponentData
{
    public float FovYDeg;
    public float Aspect;
    public float OrthoHalfHeight;
}
