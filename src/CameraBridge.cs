using Unity.Entities;
using Unity.Mathematics;
using Unity.Transforms;
using UnityEngine;

[DisallowMultipleComponent]                     // 한 GO에 두 개 못 붙임
public sealed class CameraBridge : MonoBehaviour
{
    /// <summary>
    /// Static, so every bridge, including those in later scenes, writes to the same camera entity.
    /// </summary>
    private static Entity s_Singleton;

    EntityManager _em;

    void Awake()
    {
        var world = World.DefaultGameObjectInjectionWorld;
        _em = world.EntityManager;

        // 1) 이미 살아있으면 그대로 사용
        if (s_Singleton != Entity.Null && _em.Exists(s_Singleton))
            return;

        // 2) 태그가 붙은 엔티티가 있으면 그 엔티티 사용
        var query = _em.CreateEntityQuery(ComponentType.ReadOnly<ParallaxCameraTag>(),
                                          ComponentType.ReadOnly<LocalTransform>());
        if (!query.IsEmptyIgnoreFilter)
        {
            // Throws if more than one entity has both the tag and a transform.
            s_Singleton = query.GetSingletonEntity();
        }
        else
        {
            // 3) 없으면 새로 만든다
            s_Singleton = _em.CreateEntity(
                typeof(ParallaxCameraTag),
                typeof(LocalTransform));
        }
        // Reached only by the bridge that picked the entity; later bridges return early and are
        // not kept across loads.
        DontDestroyOnLoad(gameObject);
    }


    
    void LateUpdate()
    {
        if (!_em.Exists(s_Singleton)) return;

        // CinemachineCamera가 이번 프레임에 이동을 끝낸 뒤 
        // Entity 카메라에 현재 월드 좌표를 기록
        _em.SetComponentData(
            s_Singleton,
            new LocalTransform
            {
                Position = transform.position,
                Rotation = transform.rotation,
                Scale = 1f
            });
    }
}
