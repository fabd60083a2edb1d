// Stands in for SkyLand_10 made in Unity's editor: ground from x = -20 to 100, background layers drawn by the
// fake-perspective parallax at depth z = 10 — one over the spawn and one at x = 60, out of view until the player
// walks there — once as ParallaxObjectMono sprites under a ParallaxSystemMono, once as a sub-scene of
// ParallaxObjectAuthoring objects baked into entities for ParallaxSystem.
using Unity.Entities;
using UnityEngine;
using UnityEngine.Tilemaps;

namespace Start
{
    public static class ParallaxStage
    {
        public static void Build()
        {
            GameSequenceManager sequence = Stage.Root(SceneList.ParallaxPlay, PlayMode.GameMode, new Vector2(0f, 0.05f), out Tilemap ground);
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
            BakingStandIn.BakeHierarchy(subScene);
            Object.DestroyImmediate(subScene);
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
