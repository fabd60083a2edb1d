// Stands in for the player's combat parts of the persistent scene made in Unity's editor: the afterimage settings
// of the player's effect manager, and the in-game HUD as its prefabs are laid out: five hearts, the stamina gauge
// (shown once the throw is unlocked), the skill gauge with the equipped skill's icon and a row of the others, the
// record panel, the Estus count, a shader bar, a cooldown icon and a shuriken icon; the pointers to a shuriken
// out of view.
using System.Collections.Generic;
using Start.Assets;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using VelvaBex.SerializableDictionary;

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

            Transform parent = hud.transform;
            GameObject hpObject = Wiring.MakeUI("PlayerHpUI", parent);
            PlayerHpUI hp = hpObject.AddComponent<PlayerHpUI>();
            RuntimeAnimatorController heart = new RuntimeAnimatorController();
            heart.AddState("Animation_Shuriken_Create", "Animation_Shuriken_Create", 0.3f);
            heart.AddState("Animation_Shuriken_Death", "Animation_Shuriken_Death", 0.3f);
            heart.SetDefault("Animation_Shuriken_Create");
            for (int i = 0; i < 5; i++)
            {
                Animator animator = Wiring.MakeUI("Heart" + i, hpObject.transform).AddComponent<Animator>();
                animator.runtimeAnimatorController = heart;
                ((List<Animator>)Wiring.Get(hp, "hearts")).Add(animator);
            }

            GameObject staminaObject = Wiring.MakeUI("PlayerStaminaUI", parent);
            PlayerStaminaUI stamina = staminaObject.AddComponent<PlayerStaminaUI>();
            Wiring.Set(stamina, "sliderUI", new[] { Slider(staminaObject.transform) });
            Wiring.Set(stamina, "frame", Wiring.MakeUI("Frame", staminaObject.transform).AddComponent<Image>());
            Wiring.Set(stamina, "enemyProfile", Profiles.CommonEnemy());
            Wiring.Set(stamina, "canvasGroup", staminaObject.AddComponent<CanvasGroup>());

            GameObject skillObject = Wiring.MakeUI("PlayerSkillPointUI", parent);
            PlayerSkillPointUI skill = skillObject.AddComponent<PlayerSkillPointUI>();
            Wiring.Set(skill, "skillUIProfile", SkillIcons());
            Wiring.Set(skill, "skillPointSlider", Slider(skillObject.transform));
            Wiring.Set(skill, "skillIconImage", Wiring.MakeUI("SkillIcon", skillObject.transform).AddComponent<Image>());
            Wiring.Set(skill, "skillIconItemGroup", Wiring.MakeUI("SkillIcons", skillObject.transform).GetComponent<RectTransform>());

            GameObject moneyObject = Wiring.MakeUI("PlayerMoneyUI", parent);
            PlayerMoneyUI money = moneyObject.AddComponent<PlayerMoneyUI>();
            money.rect = moneyObject.GetComponent<RectTransform>();
            money.moneyText = Wiring.MakeUI("MoneyText", moneyObject.transform).AddComponent<Text>();
            money.img = Wiring.MakeUI("MoneyImage", moneyObject.transform).GetComponent<RectTransform>();
            money.recordText = Wiring.MakeUI("RecordText", moneyObject.transform).AddComponent<Text>();
            money.recordImg = Wiring.MakeUI("RecordImage", moneyObject.transform).GetComponent<RectTransform>();
            Wiring.Set(money, "punchSize", 0.2f);
            Wiring.Set(money, "visibleTime", 2f);
            Wiring.Set(money, "punchTime", 0.3f);
            Wiring.Set(money, "punchVibrato", 5);
            Wiring.Set(money, "punchElasticity", 0.5f);

            GameObject estusObject = Wiring.MakeUI("EstusUI", parent);
            Wiring.Set(estusObject.AddComponent<EstusUI>(), "estusText", Wiring.MakeUI("EstusText", estusObject.transform).AddComponent<Text>());

            GameObject barObject = Wiring.MakeUI("PlayerSliderBarUI", parent);
            Image bar = barObject.AddComponent<Image>();
            bar.material = new Material(Shader.Find("Custom/UIBar"));
            PlayerSliderBarUI sliderBar = barObject.AddComponent<PlayerSliderBarUI>();
            Wiring.Set(sliderBar, "HpSprite", bar);
            Wiring.Set(sliderBar, "BlendTime", 0.3f);

            GameObject coolObject = Wiring.MakeUI("SkillCoolDownUI", parent);
            Image cool = coolObject.AddComponent<Image>();
            cool.material = new Material(Shader.Find("Custom/CoolDown"));
            SkillCoolDownUI coolDown = coolObject.AddComponent<SkillCoolDownUI>();
            Wiring.Set(coolDown, "AirShurikenImage", cool);
            Wiring.Set(coolDown, "isStartFull", true);

            GameObject shurikenObject = Wiring.MakeUI("PlayerShurikenUIItem", parent);
            shurikenObject.AddComponent<Image>();
            shurikenObject.AddComponent<PlayerShurikenUIItem>().MaxValue = 1f;

            // The pointers to a stuck shuriken out of view: an arrow in the world on a rectangle around the camera,
            // and a cursor at the screen's edge.
            GameObject aim = Wiring.Make("ShurikenAimKM");
            ShurikenAimKM aimKM = aim.AddComponent<ShurikenAimKM>();
            aimKM.render = aim.AddComponent<SpriteRenderer>();
            aimKM.render.sprite = Profiles.Blank();
            aimKM.cam = manager.MainCamera;
            Wiring.Set(aimKM, "width", 18f);
            Wiring.Set(aimKM, "height", 9f);
            GameObject cursorObject = Wiring.MakeUI("ShurikenCursor", parent);
            ShurikenCursorController cursor = cursorObject.AddComponent<ShurikenCursorController>();
            Wiring.Set(cursor, "canvas", parent.GetComponentInParent<Canvas>());
            Wiring.Set(cursor, "cursor", cursorObject.GetComponent<RectTransform>());
            Wiring.Set(cursor, "cursorImg", cursorObject.AddComponent<Image>());
            Wiring.Set(cursor, "viewRatioY", 0.05f);
        }

        // A gauge whose fill image shows the value over the maximum.
        private static SliderUI Slider(Transform parent)
        {
            Image fill = Wiring.MakeUI("Fill", parent).AddComponent<Image>();
            fill.material = new Material(Shader.Find("UI/Default"));
            return new SliderUI { sliderElement = new SliderElement { fillImage = fill } };
        }

        // Each skill's icon, a sprite named after it, and the icon item prefab of the unequipped row.
        private static PlayerSkillUIProfile SkillIcons()
        {
            return Engine.BuildAsset(() =>
            {
                PlayerSkillUIProfile profile = ScriptableObject.CreateInstance<PlayerSkillUIProfile>();
                GameObject item = new GameObject("SkillIconItem", typeof(RectTransform));
                IconItem icon = item.AddComponent<IconItem>();
                icon.Icon = item.AddComponent<Image>();
                profile.SkillUIItemPrefab = icon;
                profile.SkillInfos = new SerializableDictionary<PlayerSkillType, PlayerSkillUIInfo>();
                foreach (PlayerSkillType type in new[] { PlayerSkillType.Default, PlayerSkillType.MultiThrow, PlayerSkillType.TestOption1, PlayerSkillType.TestOption2 })
                {
                    Sprite sprite = Profiles.Blank();
                    sprite.name = type.ToString();
                    profile.SkillInfos[type] = new PlayerSkillUIInfo { SkillName = type.ToString(), SkillIcon = sprite };
                }
                return profile;
            });
        }
    }
}
