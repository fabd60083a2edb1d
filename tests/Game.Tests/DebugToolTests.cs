// The debug overlay. Backquote opens it over the play scene with the UI action map on; its buttons
// and toggles are clicked with the mouse where the overlay lays them out.
using System.Collections.Generic;
using Start;
using UnityEngine;
using UnityEngine.Localization.Settings;
using UnityEngine.UIElements;
using Xunit;

namespace Game.Tests
{
    public class DebugToolTests : GameTest
    {
        private static VisualElement Overlay => Find<InGameDebugTool>().GetComponent<UIDocument>().rootVisualElement;

        // The button whose text, or the toggle whose label, starts with text.
        private static VisualElement Control(VisualElement parent, string text)
        {
            foreach (VisualElement child in parent.Children())
            {
                if ((child is Button button && button.text.StartsWith(text)) || (child is Toggle toggle && toggle.label == text))
                {
                    return child;
                }
                VisualElement found = Control(child, text);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        // Clicks the middle of a control as the overlay laid it out (the panel's y runs down from the top).
        private static void Click(string text)
        {
            Rect rect = Control(Overlay, text).layout;
            GameWorld.Feed("<Mouse>/position", (rect.x + rect.width / 2f) + "," + (Screen.height - rect.y - rect.height / 2f));
            GameWorld.Press("<Mouse>/leftButton");
            GameWorld.Run(2);
        }

        [Fact]
        public void OverlayButtonsDoWhatTheySay()
        {
            Assert.True(GameWorld.Boot());
            NewGame();
            Assert.True(WaitFor(() => InScene(FirstPlay) && Game.PlayMode == PlayMode.GameMode));
            PlayerRunTimeData data = Game.PlayerStateMachine.PlayerRunTimeData;
            Keys("backquote");
            Assert.Equal(Visibility.Visible, Overlay.style.visibility.value);
            Assert.True(Game.InputManager.InputActionAsset.FindAction("UI/Submit").enabled);

            Click("무적 모드");
            Assert.True(Game.PlayerStateMachine.Entity.IsInvincible);
            data.Stamina = 0f;
            Click("자원들 충전");
            Click("스태미나 충전");
            Assert.Equal(data.MaxStamina, data.Stamina);
            Click("상태 해금");
            Click("강공격 해금");
            Assert.True(data.CanStrongAttack);
            Click("언어 선택하기");
            Click("Japanese");
            Assert.Equal("ja", LocalizationSettings.SelectedLocale.Identifier.Code);

            Click(SecondPlay);
            Assert.True(WaitFor(() => InScene(SecondPlay)));
            Keys("backquote");
            Assert.Equal(Visibility.Hidden, Overlay.style.visibility.value);
            Assert.False(Game.InputManager.InputActionAsset.FindAction("UI/Submit").enabled);
        }
    }
}
