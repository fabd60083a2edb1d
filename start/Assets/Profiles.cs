// Stands in for the profile assets made in Unity's editor (the player's physics and combat, the common enemy's),
// with plain values in the range the game's own defaults suggest, and the placeholder art the renderers show.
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
                // After a balloon hit, a teleport lifts the player at 15 under a gravity of 30 (about 4 units up).
                p.ShurikenBalloonUpSpeed = 15f;
                p.ShurikenBalloonGravity = 30f;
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
                // One swing: its hit box, a body wide and tall, in front of the player from the second to the fourth frame,
                // and a short step forward.
                PlayerAttackInfo swing = new PlayerAttackInfo();
                swing.AttackCheckInfo.AttackCheckStartFrame = 1;
                swing.AttackCheckInfo.AttackCheckEndFrame = 3;
                swing.AttackCheckInfo.AttackRange = new Vector2(2f, 1.8f);
                swing.AttackCheckInfo.AttackOffset = new Vector2(1f, 0f);
                swing.AttackMovementInfo = new PlayerMovementInfo { Distance = 0.3f, Time = 0.15f, Curve = AnimationCurve.Linear(0f, 0f, 1f, 1f) };
                p.AttackProfile.AttackInfo.AttackInfos.Add(swing);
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
                PlayerCombat.Fill(p);
                return p;
            });
        }

        // The common sword man: 3 health (three swings of the player's), sight 10 ahead and 4 behind, attacks
        // within 2, chases within 8 of where it stands; three attack entries (single, combo first and second)
        // that each take 1 health from the player in their frames 2 to 4 without knockback.
        public static EnemyProfile SwordMan()
        {
            return Engine.BuildAsset(() =>
            {
                EnemyProfile p = ScriptableObject.CreateInstance<EnemyProfile>();
                p.name = "SwordManProfile";
                p.EnemyType = EnemyType.Melee;
                p.v2_SightRange = new Vector2(10f, 3f);
                p.v2_BackSightRange = new Vector2(4f, 3f);
                p.AttackRange = new Vector2(4f, 2f);
                p.f_maximumHealth = 3f;
                p.RefundStamina = 10f;
                p.RefundSkillPoint = 10f;
                p.f_StunDamage = 1f;
                p.LeashRange = 8;
                p.f_PatrolSpeed = 2f;
                p.f_ChaseSpeed = 4f;
                p.LeashWaitTime = 2f;
                p.BackStepMovementInfo = new EnemyMovementInfo { Distance = 2f, Time = 0.3f, Curve = AnimationCurve.Linear(0f, 0f, 1f, 1f) };
                for (int i = 0; i < 3; i++)
                {
                    EnemyAttackCheckInfo check = new EnemyAttackCheckInfo
                    {
                        MeleeDamage = 1f, AttackReadyTime = 0.2f, AttackConfirmTime = 0.1f, AttackCheckStartFrame = 2,
                        AttackCheckEndFrame = 5, AttackPostDelayTime = 0.3f, AttackRange = new Vector2(2f, 2f), AttackPoint = new Vector2(1f, 0f)
                    };
                    p.AttackInfoList.Add(new EnemyAttackInfo
                    {
                        AttackType = EnemyAttackType.Melee, AttackCheckInfo = check,
                        AttackMovementInfo = new EnemyMovementInfo { Distance = 0.5f, Time = 0.2f, Curve = AnimationCurve.Linear(0f, 0f, 1f, 1f) }
                    });
                }
                return p;
            });
        }

        public static CommonEnemyProfile CommonEnemy()
        {
            return Engine.BuildAsset(() =>
            {
                CommonEnemyProfile p = ScriptableObject.CreateInstance<CommonEnemyProfile>();
                p.name = "CommonEnemyProfile";
                p.OutLineSpeed = 0.2f;
                p.AttackHitEffectTime = 0.1f;
                p.AttackHitEffectBrightness = 1f;
                p.ShurikenDashHitEffectTime = 0.1f;
                p.ShurikenDashHitEffectBrightness = 1f;
                p.ShurikenStuckEffectTime = 0.1f;
                p.ShurikenStuckEffectBrightness = 0.5f;
                p.StaminaCost = 10f;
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
