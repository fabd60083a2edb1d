// Stands in for the parts of the game's Addressables groups that the player's combat loads by key: the effects
// of the throw and of the weak-point hits, and the afterimages of the dashes.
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

        // The afterimages: a fading copy of the player's sprite, one for the shuriken dash and one for the dodge.
        public static FadeOutEffectProfile FadeOut()
        {
            FadeOutEffectProfile profile = ScriptableObject.CreateInstance<FadeOutEffectProfile>();
            foreach (string name in new[] { "Normal", "JustDoge" })
            {
                GameObject ghost = new GameObject(name);
                SpriteRenderer sprite = ghost.AddComponent<SpriteRenderer>();
                sprite.sprite = Profiles.Blank();
                Wiring.Set(ghost.AddComponent<AlphaFade>(), "spriteRenderer", sprite);
                profile.FadeoutAlphas[name] = ghost;
            }
            return profile;
        }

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
