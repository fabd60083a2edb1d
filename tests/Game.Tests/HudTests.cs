// The in-game HUD follows the player's run-time data.
using System.Collections.Generic;
using System.Linq;
using Start;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class HudTests : CombatTest
    {
        // hud.txt: three of the five hearts show; the stamina gauge shows once the throw is unlocked and drops by
        // the dash's 10; the straw dummy's kill fills the skill gauge, its bar drawn to the end; the pit costs the
        // third heart. Equipping a skill shows its icon and leaves the other three in the row; a reward shows the
        // Estus count.
        [Fact]
        public void HudFollowsTheRunTimeData()
        {
            Play("hud", 295);
            Transform hud = Find<PlayerHpUI>().transform.parent;
            List<Animator> hearts = hud.GetComponentsInChildren<Animator>(true).ToList();
            Assert.Equal(new[] { true, true, true, false, false }, hearts.Select(h => h.gameObject.activeSelf));
            PlayerStaminaUI stamina = hud.GetComponentInChildren<PlayerStaminaUI>(true);
            SliderUI staminaGauge = ((SliderUI[])Wiring.Get(stamina, "sliderUI"))[0];
            Assert.False(stamina.gameObject.activeSelf);
            Resume(330);
            Assert.True(stamina.gameObject.activeSelf);
            Assert.Equal(1f, staminaGauge.sliderElement.fillImage.fillAmount);
            Resume(365);
            Assert.Equal(Player.PlayerRunTimeData.Stamina, staminaGauge.CurrentValue);
            Assert.InRange(staminaGauge.CurrentValue, 89f, 92f);
            Resume(540);
            PlayerSkillPointUI skill = hud.GetComponentInChildren<PlayerSkillPointUI>(true);
            SliderUI skillGauge = (SliderUI)Wiring.Get(skill, "skillPointSlider");
            Assert.Equal(100f, skillGauge.CurrentValue);
            Assert.Equal(1f, skillGauge.sliderElement.fillImage.fillAmount);
            Resume(700);
            Assert.Equal(new[] { false, false, true }, hearts.Take(3).Select(h => h.GetCurrentAnimatorStateInfo(0).IsName("Animation_Shuriken_Death")));

            Game.DataManager.OutGameData.EquipSkill(PlayerSkillType.MultiThrow);
            Assert.Equal("MultiThrow", ((Image)Wiring.Get(skill, "skillIconImage")).sprite.name);
            Assert.Equal(3, ((RectTransform)Wiring.Get(skill, "skillIconItemGroup")).childCount);
            Player.PlayerRunTimeData.Estus = 2;
            Game.DataManager.OutGameData.AddReward(1);
            Assert.Equal("2", ((Text)Wiring.Get(hud.GetComponentInChildren<EstusUI>(true), "estusText")).text);
        }
    }
}
