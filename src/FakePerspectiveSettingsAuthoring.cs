/*
 * Bakes the inspector's vertical field of view, aspect ratio and orthographic half height into a
 * FakePerspectiveSettings component for ECS code to read.
 */
using Unity.Collections;
using Unity.Collections.LowLevel.Unsafe;
using Unity.Entities;
using UnityEngine;

public class FakePerspectiveSettingsAuthoring : MonoBehaviour
{
    /// <summary>수직 시야각 (단위: 도)</summary>
    [Tooltip("수직 시야각 (단위: 도)")]
    public float fovYDegrees = 60f;

    /// <summary>카메라의 종횡비 (너비 / 높이)</summary>
    [Tooltip("카메라의 종횡비 (너비 / 높이)")]
    public float aspectRatio = 16f / 9f;

    /// <summary>Orthographic 카메라의 수직 절반 높이</summary>
    [Tooltip("Orthographic 카메라의 수직 절반 높이")]
    public float orthoHalfHeight = 5f;

    // Baker 클래스
    class Baker : Baker<FakePerspectiveSettingsAuthoring>
    {
        public override void Bake(FakePerspectiveSettingsAuthoring authoring)
        {
            // TransformUsageFlags.None requests no transform components, as this entity only
            // carries settings.
            var entity = GetEntity(TransformUsageFlags.None);
            // Values are copied unchanged, so the field of view stays in degrees.
            var data = new FakePerspectiveSettings
            {
                FovYDeg = authoring.fovYDegrees,
                Aspect = authoring.aspectRatio,
                OrthoHalfHeight = authoring.orthoHalfHeight
            };
            AddComponent(entity, data);
        }
    }
}
