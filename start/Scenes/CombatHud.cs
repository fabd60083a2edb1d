// Stands in for the player's combat parts of the persistent scene made in Unity's editor: the afterimage
// settings of the player's effect manager.
using UnityEngine;

namespace Start
{
    public static class CombatHud
    {
        public static void Build(GameManager manager, GameObject hud)
        {
            // Five afterimages along a shuriken dash, the distortion line gone in a fifth of a second, one dodge
            // afterimage every two units.
            PlayerRunTimeEffectManager effects = manager.ObjectPoolingManager.PlayerRunTimeEffectManager;
            Wiring.Set(effects, "AlphaIndex", 4);
            Wiring.Set(effects, "Distortiontime", 0.2f);
            Wiring.Set(effects, "JustDogeFadeOutCount", 2f);
        }
    }
}
