// Stands in for the boss bars laid out in Unity's editor under the persistent scene's boss UI holder: the HP bar
// with its life stack and the stamina bar, both hidden until a boss fight shows them.
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace Start
{
    public static class BossUi
    {
        public static void Build(Transform holder)
        {
            GameObject hp = Ui.Panel("BossHpUI", holder, false);
            Wiring.Set(hp.AddComponent<BossHpUI>(), "bossHpSliderUI", Slider(hp.transform));
            GameObject lives = Wiring.MakeUI("BossLifeStack", hp.transform);
            StackLifeUI stack = lives.AddComponent<StackLifeUI>();
            Wiring.Set(Wiring.Get(stack, "stackLifeUIElement"), "stackElement", Engine.BuildAsset(() =>
            {
                GameObject life = new GameObject("BossLife", typeof(RectTransform));
                life.AddComponent<Image>();
                return life;
            }));
            Wiring.Set(hp.GetComponent<BossHpUI>(), "bossHpStackLifeUI", stack);

            GameObject stamina = Ui.Panel("BossStaminaUI", holder, false);
            Wiring.Set(stamina.AddComponent<BossStaminaUI>(), "bossStaminaSliderUI", Slider(stamina.transform));
        }

        // A bar whose fill image shows the value over the maximum.
        private static SliderUI Slider(Transform parent)
        {
            Image fill = Wiring.MakeUI("Fill", parent).AddComponent<Image>();
            return new SliderUI { sliderElement = new SliderElement { fillImage = fill } };
        }
    }
}
