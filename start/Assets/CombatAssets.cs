// Stands in for the parts of the game's Addressables groups that the player's combat loads by key: the effects
// of the throw and of the weak-point hits.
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
        }
    }
}
