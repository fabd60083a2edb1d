// Stands in for the common enemies' assets made in Unity's editor: their animator controllers (one state per
// animation their states fire, each with a placeholder clip), their profiles with plain values, the sound
// events of each type, the arrow and cannon-ball projectiles, and the small prefabs the stage's parts copy
// (the HP bar's cut-out piece, the buff line and shield, the spawn stamp).
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;
using VelvaBex.SerializableDictionary;

namespace Start.Assets
{
    public static class EnemyAssets
    {
        public const string Arrow = "Arrow";
        public const string CannonBall = "CannonBall";

        // Trigger, clip length in seconds, loops: every animation the common enemies' patterns fire.
        private static readonly (string, float, bool)[] States =
        {
            ("Idle", 1f, true), ("MoveX", 0.6f, true), ("RunReady", 0.2f, false), ("Chase", 0.6f, true), ("Alarm", 0.5f, false),
            ("AttackReady", 0.4f, false), ("AttackConfirm", 0.2f, false), ("Attack", 0.5f, false), ("AttackPost", 0.3f, false),
            ("AttackCancel", 0.3f, false), ("BackStep", 0.4f, false), ("Defence", 0.5f, false), ("Damaged", 0.3f, false),
            ("Hit", 0.3f, false), ("FlipStart", 0.2f, false), ("FlipEnd", 0.2f, false), ("Dead", 0.5f, false),
            ("ReTarget", 0.3f, false)
        };

        private static readonly string[] BombManSounds = { "Chase", "Explosion", "ExplosionReady", "ExplosionReadyLeg", "PatrolVoice" };
        private static readonly string[] BowManSounds = { "Alarm", "Attack", "DeadVoice", "Pull", "Shoot" };
        private static readonly string[] SpikeManSounds = { "Attack", "AttackVoice", "DeadVoice" };
        private static readonly string[] CanonManSounds = { "AttackReady", "Chase", "DeadVoice", "Shoot" };
        private static readonly string[] RifleManSounds = { "Chase", "Death", "DeathVoice", "Hit", "Kick", "Reload", "Shot" };
        private static readonly string[] ObjectSounds = { "StampDown", "StampRiffle", "DoorGearOpen", "DoorGearClose" };
        private static readonly string[] CommonSounds = { "DummyHit" };

        public static RuntimeAnimatorController Controller(string name)
        {
            return Controllers.Build(name, States);
        }

        // The enemies' sound events, added to the game's sound profile.
        public static void Sounds(SFXSoundProfile profile)
        {
            Sound.Fill(profile.BombMan, "BombMan", BombManSounds);
            Sound.Fill(profile.BowMan, "BowMan", BowManSounds);
            Sound.Fill(profile.SpikeMan, "SpikeMan", SpikeManSounds);
            Sound.Fill(profile.CanonMan, "CanonMan", CanonManSounds);
            Sound.Fill(profile.RifleMan, "RifleMan", RifleManSounds);
            Sound.Fill(profile.Object, "Object", ObjectSounds);
            Sound.Fill(profile.CommonEnemy, "CommonEnemy", CommonSounds);
            Sound.Fill(profile.SwordMan, "SwordMan", new[] { "BackStepVoice" });
        }

        // A profile of the given health, sight 10 ahead and 4 behind, a leash of 8 around its start, and attacks
        // that take one health in their frames 2 to 4 and push half a unit; each type then sets what it does differently.
        public static EnemyProfile Profile(string name, EnemyType type, float health, params EnemyAttackType[] attacks)
        {
            return Engine.BuildAsset(() =>
            {
                EnemyProfile p = ScriptableObject.CreateInstance<EnemyProfile>();
                p.name = name + "Profile";
                p.EnemyType = type;
                p.v2_SightRange = new Vector2(10f, 3f);
                p.v2_BackSightRange = new Vector2(4f, 3f);
                p.AttackRange = new Vector2(3f, 2f);
                p.f_maximumHealth = health;
                p.RefundStamina = 10f;
                p.RefundSkillPoint = 10f;
                p.f_StunDamage = 1f;
                p.LeashRange = 8;
                p.f_PatrolSpeed = 2f;
                p.f_ChaseSpeed = 4f;
                p.PatrolWaitTime = 0.5f;
                p.LeashWaitTime = 1f;
                p.RangeAttackLimit = 1;
                p.RangeLerpAngleSpeed = 360f;
                p.RangeRotationFrame = 1;
                p.BackStepMovementInfo = Move(2f, 0.3f);
                foreach (EnemyAttackType attack in attacks)
                {
                    EnemyAttackCheckInfo check = new EnemyAttackCheckInfo
                    {
                        MeleeDamage = 1f, RangeDamage = 1f, AttackReadyTime = 0.2f, AttackConfirmTime = 0.1f, AttackCheckStartFrame = 2,
                        AttackCheckEndFrame = 5, AttackPostDelayTime = 0.3f, AttackRange = new Vector2(2f, 2f), AttackPoint = new Vector2(1f, 0f),
                        KnockBackMovementInfo = new KnockbackInfo { Power = 0.5f, Duration = 0.2f, Curve = AnimationCurve.Linear(0f, 0f, 1f, 1f) }
                    };
                    p.AttackInfoList.Add(new EnemyAttackInfo { AttackType = attack, AttackCheckInfo = check, AttackMovementInfo = Move(0.5f, 0.2f) });
                }
                return p;
            });
        }

        // The enemies' projectiles in the projectile pool's profile: an arrow that flies straight and hurts the player
        // it meets, and a cannon ball that sticks where it lands and blows up half a second later.
        public static void Projectiles(SerializableDictionary<string, Projectile> projectiles)
        {
            GameObject arrow = Body(Arrow, 0f);
            Arrow shot = arrow.AddComponent<Arrow>();
            shot.rigid = arrow.GetComponent<Rigidbody2D>();
            Wiring.Set(shot, "collider2D", arrow.GetComponent<Collider2D>());
            Wiring.Set(shot, "destroyEffectKey", "Eff_AttackHit");
            projectiles[Arrow] = shot;

            GameObject ball = Body(CannonBall, 1f);
            StickyBomb bomb = ball.AddComponent<StickyBomb>();
            bomb.rigid = ball.GetComponent<Rigidbody2D>();
            bomb.radius = 1.5f;
            ball.GetComponent<Collider2D>().isTrigger = true;
            Wiring.Set(bomb, "collider2D", ball.GetComponent<Collider2D>());
            Wiring.Set(bomb, "destroyEffectKey", "Eff_AttackHit");
            Wiring.Set(bomb, "blitObject", Wiring.Make("Blit", ball.transform));
            projectiles[CannonBall] = bomb;
        }

        // The buff man's line to each enemy it shields.
        public static LineRenderer BuffLine()
        {
            return Engine.BuildAsset(() =>
            {
                GameObject go = new GameObject("BuffLine");
                BuffLineRenderer line = go.AddComponent<BuffLineRenderer>();
                line.line = go.AddComponent<LineRenderer>();
                line.material = new Material(Shader.Find("Sprites/Default"));
                return line.line;
            });
        }

        // A prefab that is only a placeholder sprite (the buff man's shield).
        public static GameObject Sprite(string name)
        {
            return Engine.BuildAsset(() =>
            {
                GameObject go = new GameObject(name);
                go.AddComponent<SpriteRenderer>().sprite = Profiles.Blank();
                return go;
            });
        }

        // The piece the HP bar's cut throws off: it flies, spins and fades.
        public static GameObject CutOut()
        {
            return Engine.BuildAsset(() =>
            {
                GameObject go = Sprite("CutOut");
                CuttedImage piece = go.AddComponent<CuttedImage>();
                piece.VelocityXRange = -4f;
                piece.VelocityYRange = 4f;
                piece.Velocity = Vector2.one;
                piece.RoatationSpeed = 5f;
                piece.FadeTime = 0.5f;
                piece.FadeWaitTime = 0.3f;
                piece.FadeSpeed = 1f;
                return go;
            });
        }

        // The stamp a wave's enemy comes down with: it plays its one animation and is gone.
        public static GameObject Stamp()
        {
            return Engine.BuildAsset(() =>
            {
                GameObject go = Sprite("Stamp");
                EnemySpawnStamp stamp = go.AddComponent<EnemySpawnStamp>();
                RuntimeAnimatorController controller = new RuntimeAnimatorController();
                controller.AddState("Stamp", "Stamp", 1f);
                stamp.animator = go.AddComponent<Animator>();
                stamp.animator.runtimeAnimatorController = controller;
                stamp.aniName = "Stamp";
                return go;
            });
        }

        // The buff man's animator: idle, and the crack it shows when hit.
        public static RuntimeAnimatorController BuffManController()
        {
            return Controllers.Build("BuffMan", new[] { ("Idle", 1f, true), ("Destroy", 0.5f, false) });
        }

        private static GameObject Body(string name, float gravity)
        {
            GameObject go = new GameObject(name);
            go.AddComponent<CircleCollider2D>().radius = 0.2f;
            go.AddComponent<Rigidbody2D>().gravityScale = gravity;
            go.AddComponent<SpriteRenderer>().sprite = Profiles.Blank();
            return go;
        }

        public static EnemyMovementInfo Move(float distance, float time)
        {
            return new EnemyMovementInfo { Distance = distance, Time = time, Curve = AnimationCurve.Linear(0f, 0f, 1f, 1f) };
        }
    }
}
