/*
 * Fakes perspective for entities drawn under an orthographic camera. Each frame, after the
 * built-in LocalToWorld pass, it reads the single tagged camera and the settings singleton. A
 * parallel Burst job then rebuilds each ParallaxData entity's LocalToWorld from its stored
 * original position and scale. Entities behind the camera or outside a padded view volume get
 * Disabled added, and ones back in view get it removed, through a command buffer played back at
 * end of simulation. Because disabled entities are still queried, hidden entities keep being
 * tested and can reappear.
 */
using Unity.Entities;
using Unity.Transforms;
using Unity.Mathematics;
using Unity.Burst;
using Unity.Collections;


[UpdateInGroup(typeof(TransformSystemGroup))]
[UpdateAfter(typeof(LocalToWorldSystem))]       
public partial struct ParallaxSystem : ISystem
{
    EntityQuery _camQ, _cfgQ;

    public void OnCreate(ref SystemState state)
    {
        _camQ = state.GetEntityQuery(
                   ComponentType.ReadOnly<ParallaxCameraTag>(),
                   ComponentType.ReadOnly<LocalTransform>());
        _cfgQ = state.GetEntityQuery(
                   ComponentType.ReadOnly<FakePerspectiveSettings>());
        // Both requirements keep OnUpdate from running until a camera and a settings entity exist,
        // so the singleton lookups below have data to read.
        state.RequireForUpdate(_camQ);
        state.RequireForUpdate(_cfgQ);
    }

    public void OnUpdate(ref SystemState state)
    {
        var camEntity = _camQ.GetSingletonEntity();
        var camXf = SystemAPI
                         .GetComponentRO<LocalTransform>(camEntity)
                         .ValueRO;
        var cfg = SystemAPI.GetSingleton<FakePerspectiveSettings>();
        // For example, FovYDeg 90 gives tanHalfFov 1; the inverse is precomputed so the job
        // multiplies instead of dividing by it.
        float tanHalfFov = math.tan(math.radians(cfg.FovYDeg) * .5f);
        float invTanHalfFov = 1f / tanHalfFov;
        var ecb = SystemAPI.GetSingleton<
                     EndSimulationEntityCommandBufferSystem.Singleton>()
                     .CreateCommandBuffer(state.WorldUnmanaged);

        state.Dependency = new ParallaxJob
        {
            CamPos = camXf.Position,
            CamRot = camXf.Rotation,
            TanHalfFov = tanHalfFov,
            InvTanHalfFov = invTanHalfFov,
            Aspect = cfg.Aspect,
            OrthoHalfHeight = cfg.OrthoHalfHeight,
            DisabledLookup = state.GetComponentLookup<Disabled>(true),
            ECB = ecb.AsParallelWriter()
        }.ScheduleParallel(state.Dependency);
    }

    [BurstCompile]
    [WithOptions(EntityQueryOptions.IncludeDisabledEntities)]
    partial struct ParallaxJob : IJobEntity
    {
        [ReadOnly] public float3 CamPos;
        [ReadOnly] public quaternion CamRot;
        [ReadOnly] public float TanHalfFov;
        [ReadOnly] public float InvTanHalfFov;
        [ReadOnly] public float Aspect;
        [ReadOnly] public float OrthoHalfHeight;
        [ReadOnly] public ComponentLookup<Disabled> DisabledLookup;

        public EntityCommandBuffer.ParallelWriter ECB;

        void Execute([ChunkIndexInQuery] int chunkIndex,
                     Entity entity,
                     ref LocalToWorld ltw,
                     in LocalTransform tf,
                     in ParallaxData pdata)
        {
            float3 camForward = math.mul(CamRot, new float3(0, 0, 1));
            float3 camUp      = math.mul(CamRot, new float3(0, 1, 0));
            float3 camRight   = math.mul(CamRot, new float3(1, 0, 0));

            float3 originalPos  = pdata.OriginalPos;
            float2 originalScale = pdata.OriginalScale;

            float3 vecToObj = originalPos - CamPos;
            // d is the depth along the camera's forward axis; anything at or nearer than 0.1 is
            // hidden, which also keeps the later division by d away from zero.
            float d = math.dot(vecToObj, camForward);
            if (d <= 0.1f) 
            { 
                if (DisabledLookup.HasComponent(entity)) { } 
                else 
                { 
                    ECB.AddComponent<Disabled>(chunkIndex, entity); 
                } 
                return; 
            }

            float xDist = math.dot(vecToObj, camRight);
            float yDist = math.dot(vecToObj, camUp);

            float horizUnits = d * TanHalfFov;
            float vertUnits  = horizUnits * Aspect;

            // Padding the bounds by half the diagonal of Size keeps objects that are only partly
            // inside the view counted as visible.
            float roughRadiusWorld = math.length(pdata.Size * 0.5f);

            // xDist is bounded by d·TanHalfFov·Aspect and yDist by d·TanHalfFov, each widened by
            // the padding radius.
            bool visible = math.abs(xDist) <= vertUnits + roughRadiusWorld &&
                        math.abs(yDist) <= horizUnits + roughRadiusWorld;

            bool disabled = DisabledLookup.HasComponent(entity);
            if (!visible)
            {
                if (!disabled)
                {
                    ECB.AddComponent<Disabled>(chunkIndex, entity);
                }
                return;
            }

            if (disabled)
            {
                ECB.RemoveComponent<Disabled>(chunkIndex, entity);
            }

           // With OrthoHalfHeight 5, tanHalfFov 1 and d 10, scale is 0.5, so an object 4 units
           // right of the view axis moves 2 units toward it and is drawn at half size.
           float scale = OrthoHalfHeight * InvTanHalfFov / d;
            float3 offsetDir = camRight * xDist + camUp * yDist;
            // Only the sideways offset is scaled, so the object keeps its depth along the camera
            // axis.
            float3 newPos = originalPos + offsetDir * (scale - 1f);
            float3 newScale = new float3(originalScale.x * scale, originalScale.y * scale, scale);

            // The rotation comes from LocalTransform, while position and scale come from the
            // stored originals, so repeated frames do not compound.
            ltw.Value = float4x4.TRS(newPos, tf.Rotation, newScale);
        }

    }
}
