// Stands in for the pooled prefabs of the game's Addressables profiles made in the editor: the effects play once
// and call back when they stop, the oil splatters (one of each kind, fading 5 seconds after they land) and the
// debris a dead enemy scatters.
using UnityEngine;
using UnityEngine.StandIn;
using VelvaBex.SerializableDictionary;

namespace Start.Assets
{
    public static class PoolAssets
    {
        public const string Debris = "Debris";

        // An effect of half a second that is not looped and calls back when it stops, so its pool takes it back.
        public static void OneShot(ParticleSystem effect)
        {
            Wiring.Set(effect, "loop", false);
            Wiring.Set(effect, "duration", 0.5f);
            Wiring.Set(effect, "startLifetime", (ParticleSystem.MinMaxCurve)0.5f);
            Wiring.Set(effect, "stopAction", ParticleSystemStopAction.Callback);
        }

        public static OilProfile Oil()
        {
            OilProfile oil = ScriptableObject.CreateInstance<OilProfile>();
            oil.disappearTime = 5f;
            oil.deadOilObjects.Add(Splatter("DeadOil"));
            oil.hitOilObjects.Add(Splatter("HitOil"));
            oil.shurikenDashOilObjects.Add(Splatter("ShurikenOil"));
            return oil;
        }

        private static GameObject Splatter(string name)
        {
            GameObject go = new GameObject(name);
            go.AddComponent<SpriteRenderer>().sprite = Profiles.Blank();
            return go;
        }

        // Three pieces flung up and out from the spawner, fading after 2 seconds.
        public static void AddDebris(SerializableDictionary<string, SimpleRigidbody2DSpawner> spawners)
        {
            GameObject go = new GameObject(Debris);
            SimpleRigidbody2DSpawner spawner = go.AddComponent<SimpleRigidbody2DSpawner>();
            spawner.InitAmount = 1f;
            foreach (Vector2 velocity in new[] { new Vector2(4f, 6f), new Vector2(-3f, 7f), new Vector2(1f, 8f) })
            {
                GameObject piece = Wiring.Make("Piece", go.transform);
                SimpleRigidbody2D body = piece.AddComponent<SimpleRigidbody2D>();
                body.Velocity = velocity;
                body.Drag = 0.5f;
                body.SpriteRenderer = piece.AddComponent<SpriteRenderer>();
                body.SpriteRenderer.sprite = Profiles.Blank();
                spawner.SpawnObjects.Add(body);
            }
            spawners[Debris] = spawner;
        }
    }
}
