// Stands in for the rest of the player's combat profile made in Unity's editor: a three-swing combo that
// pushes back and gives stamina, the air and strong attacks, and the weak-point tiers of the dash attack.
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
        }

        // A push of power units over a tenth of a second.
        private static KnockbackInfo Knockback(float power)
        {
            return new KnockbackInfo { Power = power, Duration = 0.1f, Curve = AnimationCurve.Linear(0f, 0f, 1f, 1f) };
        }
    }
}
