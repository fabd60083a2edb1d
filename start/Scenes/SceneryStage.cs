// Stands in for SkyLand_10 made in Unity's editor, a stage of scenery: ground from x = -20 to 100; background
// layers drawn by the fake-perspective parallax at depth z = 10 — one over the spawn and one at x = 60, out of
// view until the player walks there — once as ParallaxObjectMono sprites under a ParallaxSystemMono, once as a
// sub-scene of ParallaxObjectAuthoring objects baked into entities for ParallaxSystem; a hanging CPU rope and a
// GPU rope along a spline; a windmill played by SimpleAnimator.
using System.Collections.Generic;
using Start.Assets;
using Unity.Entities;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.Splines;
using UnityEngine.Tilemaps;

namespace Start
{
    public static class SceneryStage
    {
        public static void Build()
        {
            GameSequenceManager sequence = Stage.Root(SceneList.SceneryPlay, PlayMode.GameMode, new Vector2(0f, 0.05f), out Tilemap ground);
            Transform root = sequence.transform;
            Stage.Block(ground, -20, -3, 100, -1);

            ParallaxSystemMono system = Wiring.Make("ParallaxSystem", root).AddComponent<ParallaxSystemMono>();
            system.mainCamera = Camera.main;
            Layer<ParallaxObjectMono>(root, "Hills", 0f);
            Layer<ParallaxObjectMono>(root, "FarHills", 60f);

            // The sub-scene: its authoring objects are baked, as the editor would, and only the entities stay.
            GameObject subScene = Wiring.Make("ParallaxSubScene");
            FakePerspectiveSettingsAuthoring settings = subScene.AddComponent<FakePerspectiveSettingsAuthoring>();
            settings.orthoHalfHeight = Camera.main.orthographicSize;
            Layer<ParallaxObjectAuthoring>(subScene.transform, "Hills", 0f);
            Layer<ParallaxObjectAuthoring>(subScene.transform, "FarHills", 60f);
            IReadOnlyDictionary<GameObject, Entity> baked = BakingStandIn.BakeHierarchy(subScene);
            Object.DestroyImmediate(subScene);
            // The sub-scene's entities go when this load of the scene unloads.
            Scene scene = root.gameObject.scene;
            UnityAction<Scene> unloaded = null;
            unloaded = s =>
            {
                if (s.Equals(scene))
                {
                    SceneManager.sceneUnloaded -= unloaded;
                    foreach (Entity entity in baked.Values)
                    {
                        World.DefaultGameObjectInjectionWorld.EntityManager.DestroyEntity(entity);
                    }
                }
            };
            SceneManager.sceneUnloaded += unloaded;

            GameObject cpuRope = Wiring.Make("CPURope", root, -6f, 6f);
            cpuRope.AddComponent<LineRenderer>();
            CPURope rope = cpuRope.AddComponent<CPURope>();
            Wiring.Set(rope, "RopeCount", 8);
            Wiring.Set(rope, "RopeLength", 0.5f);
            Wiring.Set(rope, "GravityScale", 9.8f);
            Wiring.Set(rope, "RopeContraint", 10);
            Wiring.Set(rope, "AirResistance", 0.01f);

            // The GPU rope hangs along a spline from (-10, 6) to (-10, 2); the manager is GameManager's.
            GameObject gpuRope = Wiring.Make("GPURope", root, -10f, 6f);
            Spline spline = gpuRope.AddComponent<SplineContainer>().Spline;
            spline.Add(new BezierKnot(new float3(0f, 0f, 0f)));
            spline.Add(new BezierKnot(new float3(0f, -4f, 0f)));
            GPURope gpu = gpuRope.AddComponent<GPURope>();
            Wiring.Set(gpu, "ropeSprite", Profiles.Blank());
            Wiring.Set(gpu, "ropeMaterial", new Material(Shader.Find("Custom/Rope")));

            Windmill(root);
        }

        // A windmill whose SimpleAnimator turns it once on Start (its sound too): three sprite frames at 12 frames a
        // second, its blades' scale on a curve, its lamp on for the second half; done, its blades are taken off.
        private static void Windmill(Transform root)
        {
            GameObject go = Wiring.Make("Windmill", root, 4f, 0f);
            go.AddComponent<SpriteRenderer>();
            GameObject blades = Wiring.Make("Blades", go.transform);
            GameObject lamp = Wiring.Make("Lamp", go.transform);
            lamp.SetActive(false);
            SimpleAnimator animator = go.AddComponent<SimpleAnimator>();
            animator.animationSpeed = 1f;
            AnimationCurveData scale = new AnimationCurveData
            {
                path = "Blades", propertyName = "m_LocalScale.x", type = typeof(Transform), curve = AnimationCurve.Linear(0f, 1f, 0.25f, 2f)
            };
            AnimationStateData turn = new AnimationStateData
            {
                stateName = "Windmill", frameRate = 12f, length = 0.25f, isLoop = false,
                sprites = new[] { Profiles.Blank(), Profiles.Blank(), Profiles.Blank() },
                curves = new List<AnimationCurveData> { scale },
                gameObjectActives = new List<GameObjectActiveData>
                {
                    new GameObjectActiveData { path = "Lamp", activeCurve = AnimationCurve.Linear(0f, 0f, 0.25f, 1f) }
                }
            };
            Wiring.Set(animator, "cachedStates", new List<AnimationStateData> { turn });
            Wiring.Set(animator, "defaultStateName", "Windmill");
            UnityEvent done = new UnityEvent();
            done.AddListener(() => blades.SetActive(false));
            Wiring.Set(animator, "onAnimationComplete", done);
        }

        // A background sprite at depth z = 10, three units up.
        private static T Layer<T>(Transform parent, string name, float x) where T : Component
        {
            GameObject go = Wiring.Make(name, parent, x, 3f);
            go.transform.position = new Vector3(go.transform.position.x, 3f, 10f);
            go.AddComponent<SpriteRenderer>().sprite = Assets.Profiles.Blank();
            return go.AddComponent<T>();
        }
    }
}
