// Stands in for the rest of the player's combat profile made in Unity's editor: a three-swing combo that
// pushes back and gives stamina, the air and strong attacks, and the weak-point tiers of the dash attack.
using System.Collections.Generic;
using UnityEngine;

namespace Start.Assets
{
    public static class PlayerCombat
    {
        public static void Fill(PlayerCombatProfile p)
        {
            PlayerAttackInfos attacks = p.AttackProfile.AttackInfo;
            PlayerAttackInfo first = attacks.AttackInfos[0];
            attacks.AttackInfos.Clear();
            for (int i = 0; i < 3; i++)
            {
                attacks.AttackInfos.Add(new PlayerAttackInfo
                {
                    AttackCheckInfo = first.AttackCheckInfo, AttackMovementInfo = first.AttackMovementInfo,
                    AttackKnockBackInfo = Knockback(0.3f), AddStamina = 5f
                });
            }
            // The air attack lifts the player and swings down to the feet; the strong attack deals 2 in a
            // wider box from its third frame, pushes by 1 and waits a second before the next.
            attacks.JumpAttackInfos[0] = new PlayerAttackInfo
            {
                AttackCheckInfo = new PlayerAttackCheckInfo
                {
                    AttackCheckStartFrame = 1, AttackCheckEndFrame = 3, AttackRange = new Vector2(2.5f, 3.6f), AttackOffset = new Vector2(1.25f, -0.9f)
                },
                AttackMovementInfo = new PlayerMovementInfo { Distance = 4f },
                AttackKnockBackInfo = Knockback(0.3f)
            };
            attacks.StrongAttackInfos.Add(new PlayerAttackInfo
            {
                AttackCheckInfo = new PlayerAttackCheckInfo
                {
                    AttackCheckStartFrame = 2, AttackCheckEndFrame = 4, AttackRange = new Vector2(2.5f, 2f), AttackOffset = new Vector2(1.25f, 0f)
                },
                AttackMovementInfo = first.AttackMovementInfo, AttackKnockBackInfo = Knockback(1f), Damage = 2f, PostBuffer = 1f
            });
            attacks.ChromaticAberrationTime = new List<float> { 0.1f, 0.2f, 0.3f };
            attacks.ChromaticAberrationIntensity = new List<float> { 0.3f, 0.6f, 1f };

            // A shuriken dash into an enemy stops the frame for 3 fixed steps on the ground, 6 in the air.
            p.GroundShurikenDashFrameStopAmount = 3;
            p.AirShurikenDashFrameStopAmount = 6;

            // The weak-point tiers (one to three shuriken stacks): more damage, push and hit stop each.
            PlayerWeakPointAttackInfo weak = p.WeakPointAttackInfo;
            weak.Damages = new[] { 2f, 3f, 5f };
            weak.KnockbackInfos = new[] { Knockback(0.5f), Knockback(1f), Knockback(1.5f) };
            // The dash attack: to the enemy in 0.15 s, on past it for as long, splashing a box around it.
            weak.AttackMovementInfo = new PlayerMovementInfo { Distance = 1f, Time = 0.15f, PostTime = 0.15f, Curve = AnimationCurve.Linear(0f, 0f, 1f, 1f) };
            weak.AttackCheckInfo = new PlayerAttackCheckInfo { AttackRange = new Vector2(3f, 4f), AttackOffset = new Vector2(0f, 0.9f) };
        }

        // A push of power units over a tenth of a second.
        private static KnockbackInfo Knockback(float power)
        {
            return new KnockbackInfo { Power = power, Duration = 0.1f, Curve = AnimationCurve.Linear(0f, 0f, 1f, 1f) };
        }
    }
}
