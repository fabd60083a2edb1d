// Stands in for the player's profile assets made in Unity's editor (physics and combat), with plain values in
// the range the game's own defaults suggest, and the placeholder art the player's renderers show.
using UnityEngine;
using UnityEngine.StandIn;

namespace Start.Assets
{
    public static class Profiles
    {
        public static PlayerPhysicsProfile Physics()
        {
            return Engine.BuildAsset(() =>
            {
                PlayerPhysicsProfile p = ScriptableObject.CreateInstance<PlayerPhysicsProfile>();
                p.name = "PlayerPhysicsProfile";
                p.WallClimbJumpTime = 0.2f;
                p.WallClimbJump = new Vector2(8f, 18f);
                p.dashPhysicsCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
                p.accelerationCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
                p.deAccelerationCurve = AnimationCurve.Linear(0f, 1f, 1f, 0f);
                p.ShurikenBalloonGravity = -30f;
                return p;
            });
        }

        public static PlayerCombatProfile Combat()
        {
            return Engine.BuildAsset(() =>
            {
                PlayerCombatProfile p = ScriptableObject.CreateInstance<PlayerCombatProfile>();
                p.name = "PlayerCombatProfile";
                p.AttackProfile = ScriptableObject.CreateInstance<PlayerAttackProfile>();
                p.AttackProfile.AttackInfo.AttackInfos.Add(new PlayerAttackInfo());
                p.AttackProfile.AttackInfo.JumpAttackInfos.Add(new PlayerAttackInfo());
                p.AttackProfile.StrongAttackInfo.StrongAttackInfos.Add(new PlayerAttackInfo());
                p.DashCoolTime = 0.5f;
                p.AirAttackCoolTime = 0.3f;
                p.ThrowShurikenCoolTime = 0.3f;
                p.WeakPointSize = 1f;
                p.ShurikenDashDamage = 1f;
                p.ShurikenDamage = 1f;
                p.ShurikenMaxDistance = 12f;
                p.ShurikenAiringDistance = 6f;
                p.ShurikenStackDisappearTime = 3f;
                p.CombatIdleTime = 3f;
                p.ClosestEnemyCeckBoxSize = new Vector2(10f, 6f);
                p.WindBuffBlinkDuration = 1f;
                p.WindBuffSpeeds = new[] { 1f, 1.2f, 1.4f };
                p.WindBuffDurations = new[] { 0f, 5f, 5f };
                return p;
            });
        }

        // A white 16 x 16 sprite standing in for the missing art.
        public static Sprite Blank()
        {
            Texture2D texture = new Texture2D(16, 16);
            return Sprite.Create(texture, new Rect(0f, 0f, 16f, 16f), new Vector2(0.5f, 0.5f), 16f);
        }
    }
}
