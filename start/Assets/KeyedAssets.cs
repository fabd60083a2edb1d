// Stands in for the game's Addressables groups made in the editor: the profiles, prefabs and data the game
// loads by key (screen resolutions, effect and projectile pools, the confirm prompt, notice icons, sprite
// atlases), built with plain values and placeholder parts where the art is missing.
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets.StandIn;
using UnityEngine.StandIn;
using UnityEngine.U2D;
using VelvaBex.SerializableDictionary;

namespace Start.Assets
{
    public static class KeyedAssets
    {
        private static readonly string[] Effects =
        {
            "Eff_AttackHit", "Eff_Enemy_Death", "Eff_Player_ClimbStartDust", "Eff_PlayerThirdStack", "Eff_Player_Run",
            "Eff_Player_KunaiStick", "Eff_Player_KunaiDestroy", "Eff_Player_KunaiHit", "Eff_HpBarHit", "Eff_Freezing",
            "Eff_Accel", "Eff_Player_Jump", "Eff_Player_Hit", "Eff_Player_DoubleJump", "Eff_Player_DashDust",
            "Eff_Player_DashAttack", "Eff_Player_Attack_3", "Eff_WeaknessExposure_ver", "Eff_Enemy_Death1", "Eff_Enemy_Death2",
            "Eff_Enemy_CopperTank_CannonSmoke", "Eff_RifleMan_Shot", "Eff_Enemy_Bullet_Ground", "Eff_Enemy_Drill_Attack", "Eff_Enemy_BamBoom_Explosion"
        };

        private static readonly string[] Atlases =
        {
            "SpriteAtlas_Player 1", "SpriteAtlas_Player 2", "SpriteAtlas_Player 3", "SpriteAtlas_Enemy 1", "SpriteAtlas_Enemy 2",
            "SpriteAtlas_CutScene", "SpriteAtlas_TileMap&Object 1", "SpriteAtlas_TileMap&Object 2", "SpriteAtlas_Boss"
        };

        public static void Register()
        {
            AddressableRegistry.Clear();
            Engine.BuildAsset(() =>
            {
                ScreenResolution resolutions = ScriptableObject.CreateInstance<ScreenResolution>();
                resolutions.resolutions = new[]
                {
                    Resolution("1280 x 720", 1280, 720), Resolution("1366 x 768", 1366, 768), Resolution("1600 x 900", 1600, 900),
                    Resolution("1920 x 1080", 1920, 1080), Resolution("2560 x 1440", 2560, 1440), Resolution("3840 x 2160", 3840, 2160)
                };
                AddressableRegistry.Register("ScreenResolutionData", resolutions);

                EffectProfil effects = ScriptableObject.CreateInstance<EffectProfil>();
                foreach (string name in Effects)
                {
                    GameObject effect = new GameObject(name);
                    effect.AddComponent<ParticleSystem>();
                    effects.Dic_Effect[name] = effect;
                }
                AddressableRegistry.Register("EffectProfile", effects);

                AddressableRegistry.Register("FadeOutProfile", FadeOuts.Profile());
                AddressableRegistry.Register("OilProfile", ScriptableObject.CreateInstance<OilProfile>());
                ProjectileProfile projectiles = ScriptableObject.CreateInstance<ProjectileProfile>();
                projectiles.Dic_Projecttile = new SerializableDictionary<string, Projectile>();
                CombatAssets.Add(effects, projectiles);
                projectiles.Dic_Projecttile["Bullet"] = BossAssets.Bullet();
                EnemyAssets.Projectiles(projectiles.Dic_Projecttile);
                AddressableRegistry.Register("ProjectileProfile", projectiles);
                SimpleRigidbody2DSpawnerProfile spawners = ScriptableObject.CreateInstance<SimpleRigidbody2DSpawnerProfile>();
                spawners.Dic_Spawner = new SerializableDictionary<string, SimpleRigidbody2DSpawner>();
                AddressableRegistry.Register("SimpleRigidbody2DSpawnerProfile", spawners);

                GameObject chargePoint = new GameObject("ShurikenChargedPoint");
                chargePoint.AddComponent<ShurikenChargePoint>();
                AddressableRegistry.Register("ShurikenChargedPoint", chargePoint);

                AddressableRegistry.Register("ConfirmPannel", ConfirmPannel());
                // The sprite atlases, under their names and the "atlas" label, empty: the art is missing.
                foreach (string name in Atlases)
                {
                    AddressableRegistry.Register(name, new SpriteAtlas { name = name }, "atlas");
                }
                KeyIcons.Register();
                return 0;
            });
            TutorialAssets.Register();
        }

        private static ResolutionOption Resolution(string label, int width, int height)
        {
            return new ResolutionOption { label = label, width = width, height = height };
        }

        // The yes/no prompt: its title text picks one of four states by ConfirmUIData.translationIndex
        // (0 quit, 1 story mode, 2 back to title, 3 delete the slot given as {0}).
        private static GameObject ConfirmPannel()
        {
            GameObject root = new GameObject("ConfirmPannel", typeof(RectTransform));
            ConfirmUI confirm = root.AddComponent<ConfirmUI>();
            TextMeshProUGUI title = Ui.Label(root.transform, "Title", null);
            LocalizedMultiStateTextUI states = root.AddComponent<LocalizedMultiStateTextUI>();
            states.TextMeshProUGUI = title;
            states.LocalizedStates = new[]
            {
                Ui.Localized("UI_Confirm_ExitGame"), Ui.Localized("UI_Confirm_StoryMode"),
                Ui.Localized("UI_Confirm_Go2Title"), Ui.Localized("UI_Confirm_DeleteSave")
            };
            Wiring.Set(confirm, "titleText", title);
            Wiring.Set(confirm, "selectButtons", new List<OutGameButtonUI>
            {
                Ui.Button(root.transform, "yes", "UI_Confirm_Yes", -100f, -60f),
                Ui.Button(root.transform, "no", "UI_Confirm_No", 100f, -60f)
            });
            return root;
        }
    }
}
