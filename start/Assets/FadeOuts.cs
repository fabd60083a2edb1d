// Stands in for the FadeOutProfile asset that the game loads by key: the afterimage prefabs, a placeholder sprite
// that AlphaFade fades out, by the name the player's moves ask for ("JustDoge" for the dash, "Normal" for the
// shuriken dash).
using UnityEngine;

namespace Start.Assets
{
    public static class FadeOuts
    {
        public static FadeOutEffectProfile Profile()
        {
            FadeOutEffectProfile profile = ScriptableObject.CreateInstance<FadeOutEffectProfile>();
            foreach (string name in new[] { "JustDoge", "Normal" })
            {
                GameObject ghost = new GameObject(name);
                SpriteRenderer sprite = ghost.AddComponent<SpriteRenderer>();
                sprite.sprite = Profiles.Blank();
                Wiring.Set(ghost.AddComponent<AlphaFade>(), "spriteRenderer", sprite);
                profile.FadeoutAlphas[name] = ghost;
            }
            return profile;
        }
    }
}
