using Unity.Entities;

/// <summary>
/// Marks the entity that mirrors the camera for the parallax system.
/// </summary>
public struct ParallaxCameraTag : IComponentData
{
}
