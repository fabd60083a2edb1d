// The cameras of SkyLand_08: the fix-target helpers, the talk's switch to the elder's camera
// (snapped to the pixel grid), the water camera following the main camera, and the camera shake of a swing at the
// sword man (x = 30).
using System.Linq;
using Cinemachine;
using Start;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    public class CameraTests : CutsceneTest
    {
        // The scene change made the camera's fix-target helpers (the target at the player). On the way right (past the
        // intro, through the talk, on to the sword man): the talk's camera track turns the
        // elder's camera on for its clip (the player's camera off), the main camera then sits on the pixel grid; the
        // player's camera comes back after. The water camera keeps the main camera's x. A swing that lands shakes the
        // camera by the Attack shake at the setting's strength (half).
        [Fact]
        public void TalkSwitchesCameraAndSwingShakesIt()
        {
            StartInCutsceneStage();
            Transform root = Scenes.CurrentSceneRoot.transform;
            GameObject elderCamera = root.Find("ElderCamera").gameObject;
            GameObject playerCamera = Game.MainCamera.GetComponentInChildren<CinemachineVirtualCamera>(true).gameObject;
            CinemachineBrain brain = Game.MainCamera.GetComponent<CinemachineBrain>();
            CameraFixTargetTriggerManager fixTarget = CameraFixTargetTriggerManager.Instance;
            Assert.NotNull(fixTarget.targetGroup);
            Assert.Equal(PlayerPosition.x, fixTarget.cameraTarget.transform.position.x, 1);
            PlayableDirector talk = Director("Talk");
            Assert.True(Hold("rightArrow", () => talk.state == PlayState.Playing, 1200));
            Assert.True(WaitFor(() => talk.state == PlayState.Paused));
            Keys("enter", "enter");
            Assert.True(WaitFor(() => brain.ActiveVirtualCamera == (ICinemachineCamera)elderCamera.GetComponent<CinemachineVirtualCamera>()));
            GameWorld.Run(2);
            Assert.False(playerCamera.activeSelf);
            float pixel = 20f / Screen.height;
            Vector3 position = Game.MainCamera.transform.position;
            Assert.Equal(0f, position.x / pixel - Mathf.Round(position.x / pixel), 3);
            Assert.Equal(0f, position.y / pixel - Mathf.Round(position.y / pixel), 3);
            Assert.True(WaitFor(() => playerCamera.activeSelf && !elderCamera.activeSelf));
            GameWorld.Run(2);
            Assert.Equal(Game.MainCamera.transform.position.x, root.Find("WaterCamera").position.x, 1);

            Game.GameSettingManager.GameSettingData.CameraShakeSetting = CameraShakeSetting.Half;
            GameWorld.Feed("<Mouse>/position", "1800,540");
            Assert.True(Hold("rightArrow", () => PlayerPosition.x >= 28f));
            Swing();
            CinemachineImpulseManager.ImpulseEvent shake = CinemachineImpulseManager.Instance.Generated.Last();
            Assert.Equal("Shake_Attack", shake.Source.name);
            Assert.Equal(-0.5f, shake.Velocity.y, 3);
            Assert.Equal(0, Engine.ErrorCount);
        }
    }
}
