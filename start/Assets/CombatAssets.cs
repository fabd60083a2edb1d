// Stands in for the parts of the game's Addressables groups that the player's combat loads by key: the effects
// of the throw and of the weak-point hits, and the enemies' arrow and sticky bomb.
using UnityEngine;

namespace Start.Assets
{
    public static class CombatAssets
    {
        private static readonly string[] Effects =
        {
            "Eff_Player_StandThrow", "Eff_Player_JumpThrow", "Eff_WeaknessExposure_ver1", "Eff_WeaknessExposure_ver2",
            "Eff_WeaknessExposure_ver3"
        };

        public static void Add(EffectProfil effects, ProjectileProfile projectiles)
        {
            foreach (string name in Effects)
            {
                GameObject effect = new GameObject(name);
                effect.AddComponent<ParticleSystem>();
                effects.Dic_Effect[name] = effect;
            }
            projectiles.Dic_Projecttile["Arrow"] = Projectile<Arrow>("Arrow", 0f);
            StickyBomb bomb = Projectile<StickyBomb>("StickyBomb", 1f);
            bomb.radius = 1.5f;
            bomb.explosionTime = 1f;
            Wiring.Set(bomb, "blitObject", Wiring.Make("Blink", bomb.transform));
            projectiles.Dic_Projecttile["StickyBomb"] = bomb;
        }

        // A projectile prefab: a small circle on a body with the given gravity, ending in the hit effect.
        private static T Projectile<T>(string name, float gravity) where T : Projectile
        {
            GameObject go = new GameObject(name);
            go.AddComponent<SpriteRenderer>().sprite = Profiles.Blank();
            CircleCollider2D circle = go.AddComponent<CircleCollider2D>();
            circle.radius = 0.15f;
            Rigidbody2D body = go.AddComponent<Rigidbody2D>();
            body.gravityScale = gravity;
            T projectile = go.AddComponent<T>();
            projectile.rigid = body;
            Wiring.Set(projectile, "collider2D", circle);
            Wiring.Set(projectile, "destroyEffectKey", "Eff_AttackHit");
            return projectile;
        }
    }
}
