// Stands in for the elite boss's assets made in Unity's editor: its animator controller (a state per trigger the
// patterns fire, with short clips), its profile, its sound table and the bullet its patterns fire.
using UnityEngine;
using UnityEngine.StandIn;
using VelvaBex.SerializableDictionary;

namespace Start.Assets
{
    public static class BossAssets
    {
        // Trigger, clip length in seconds, loops.
        private static readonly (string, float, bool)[] States =
        {
            ("Idle", 1f, true), ("Hit", 0.4f, false), ("Reload", 0.3f, false), ("TeleportReady", 0.25f, false),
            ("TeleportEnd", 0.25f, false), ("AirShot", 0.5f, false), ("SideShot", 0.5f, false), ("HoleShot", 0.5f, false),
            ("AimShot", 0.5f, false), ("GroundShot", 0.5f, false), ("ShotReady", 0.25f, false), ("ShotConfirm", 0.25f, false),
            ("Shot", 0.25f, false), ("ShotPost", 0.25f, false), ("StunStart", 0.25f, false), ("Stun", 1f, true),
            ("StunEnd", 0.25f, false)
        };

        private static readonly string[] Sounds =
        {
            "AirShotVoice", "GroundShotVoice", "Hit", "HoleShot", "HoleShotVoice", "Reload", "ReloadVoice", "Shot",
            "SlideShotVoice", "Stun", "StunEnd", "StunVoice", "Teleport", "TeleportEnd", "TeleportEndVoice", "TeleportVoice"
        };

        public static RuntimeAnimatorController Controller()
        {
            return Controllers.Build("EliteBoss", States);
        }

        // 4 health in two lives; three phases, the first two ending at 70% and 40% (phase 3 lasts to the end); 4
        // stamina that comes back at a quarter a second (the swings of boss.txt make it groggy); three hits' damage
        // within one pattern sends it to its counter.
        public static BossProfile Profile()
        {
            return Engine.BuildAsset(() =>
            {
                BossProfile p = ScriptableObject.CreateInstance<BossProfile>();
                p.name = "EliteBossProfile";
                p.MaxHealth = 4f;
                p.MaxStamina = 4f;
                p.StaminaRecover = 0.25f;
                p.StaminaCost = 10f;
                p.Gravity = 30f;
                p.RangeLerpAngleSpeed = 720f;
                p.CounterDamagedThreshold = 2.5f;
                p.MaxLife = 1;
                p.PhaseChangeHealthPercentages.AddRange(new[] { 0.7f, 0.4f, 0f });
                p.WeakPointRangeScale = new[] { 1f, 1.2f, 1.4f };
                p.ShurikenDashHitEffectTime = 0.1f;
                p.DashAttackHitEffectTime = 0.1f;
                p.AttackHitEffectTime = 0.1f;
                p.HitEffectBrightness = 1f;
                return p;
            });
        }

        public static void FillSounds(SerializableDictionary<string, FMODUnity.EventReference> table)
        {
            foreach (string name in Sounds)
            {
                table[name] = Sound.Event("event:/EliteBoss/" + name, 0.5f, "Distance_Volume");
            }
        }

        // The boss's bullet (ProjectileProfile key "Bullet"): an arrow on a weightless body that ends on whatever
        // it hits and takes 1 health from the player.
        public static Projectile Bullet()
        {
            GameObject go = new GameObject("Bullet");
            go.AddComponent<SpriteRenderer>().sprite = Profiles.Blank();
            CircleCollider2D circle = go.AddComponent<CircleCollider2D>();
            circle.radius = 0.15f;
            Rigidbody2D body = go.AddComponent<Rigidbody2D>();
            body.gravityScale = 0f;
            Arrow arrow = go.AddComponent<Arrow>();
            arrow.rigid = body;
            Wiring.Set(arrow, "collider2D", circle);
            Wiring.Set(arrow, "destroyEffectKey", "Eff_AttackHit");
            return arrow;
        }
    }
}
