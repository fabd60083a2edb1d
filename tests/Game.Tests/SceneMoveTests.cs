// Moves between scenes (trigger, observer, restart on death, back to the title from the
// pause menu) and the streaming of a scene's sequences around the camera.
using System.Linq;
using FMODUnity.StandIn;
using Start;
using Start.Assets;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    public class SceneMoveTests : GameTest
    {
        // SkyLand_01: the save point at x = 8, the SceneMoveTrigger to SkyLand_02 at x = -17. SkyLand_02: the
        // trigger whose MoveSceneObserver leads back at x = -17.
        [Fact]
        public void TriggersMoveOnAndSaveThePreviousSceneAndSpawnPoint()
        {
            Assert.True(GameWorld.Boot());
            NewGame();
            Assert.True(WaitFor(() => InScene(FirstPlay)));
            Assert.True(Hold("rightArrow", () => Game.DataManager.OutGameData.SpawnPoint.x > 7f));

            Assert.True(Hold("leftArrow", () => InScene(SecondPlay)));
            OutGameData save = Saved(0);
            Assert.Equal(FirstPlay, save.BeforeSceneName);
            Assert.Equal(8f, save.BeforeSpawnPoint.x, 1);
            Assert.Equal(SecondPlay, save.CurrentSceneName);
            Assert.Equal(Scenes.CurrentSceneRoot.PlayerSpawnPoint.position.x, PlayerPosition.x, 1);

            Assert.True(Hold("leftArrow", () => InScene(FirstPlay)));
            save = Saved(0);
            Assert.Equal(SecondPlay, save.BeforeSceneName);
            Assert.Equal(FirstPlay, save.CurrentSceneName);
            Assert.Equal(PlayMode.GameMode, Game.PlayMode);
            float x = PlayerPosition.x;
            Assert.True(Hold("rightArrow", () => PlayerPosition.x > x + 2f, 300));
            // The used save point, touched again, puts the respawn point back at it.
            Assert.True(Hold("rightArrow", () => Scenes.CurrentSceneRoot.PlayerSpawnPoint.position.x > 7f, 600));
            Assert.Equal(0, Engine.ErrorCount);
        }

        // SkyLand_02's dead zone (x = 14) kills the player; ReStartGame loads the scene again around the same
        // player, alive again in GameMode.
        [Fact]
        public void DeathRestartsTheSceneWithThePlayerKept()
        {
            Assert.True(GameWorld.Boot());
            NewGame();
            Assert.True(WaitFor(() => InScene(FirstPlay)));
            Assert.True(Hold("leftArrow", () => InScene(SecondPlay)));
            SceneRoot before = Scenes.CurrentSceneRoot;
            PlayerStateMachine player = Game.PlayerStateMachine;

            Assert.True(Hold("rightArrow", () => Scenes.IsLoadingScene));
            Assert.True(WaitFor(() => InScene(SecondPlay) && !player.Entity.IsDead));
            Assert.True(before == null);
            Assert.Same(player, Game.PlayerStateMachine);
            Assert.True(player != null && player.gameObject.activeInHierarchy);
            Assert.Equal(0, Engine.ErrorCount);
            Assert.Equal(PlayMode.GameMode, Game.PlayMode);
        }

        // "no" to the pause menu's "back to the title" keeps the game paused with the pause menu taking input;
        // "yes" goes back to the main menu and its music.
        [Fact]
        public void PauseMenuBackToTitleAsksFirst()
        {
            Assert.True(GameWorld.Boot());
            NewGame();
            Assert.True(WaitFor(() => InScene(FirstPlay)));
            PauseMainMenu();
            Assert.NotNull(Prompt());

            Keys("rightArrow", "enter");
            PauseInputManager pause = Game.UIManager.PauseInputManager;
            Assert.Equal(PlayMode.PauseMode, Game.PlayMode);
            Assert.IsType<PauseUI>(Assert.Single(pause.uiStack));
            Assert.True(Find<PauseUI>() != null);

            Keys("enter");
            Assert.NotNull(Prompt());
            Keys("enter");
            Assert.True(WaitFor(() => GameWorld.MainMenuUp));
            Assert.Empty(pause.uiStack);
            Assert.Equal(1, FmodBank.PlayingCount(Sound.MainMenuBgm));
            Assert.Equal(0, Engine.ErrorCount);
        }

        // SkyLand_01 holds two sequences: its own (x -22 to 41) and a far section (x 41 to 204). Walking right
        // makes the far one current and, once the camera rect leaves the first's bound, deactivates the
        // first; walking back brings it back and makes it current again.
        [Fact]
        public void SequencesStreamWithTheCamera()
        {
            Assert.True(GameWorld.Boot());
            NewGame();
            Assert.True(WaitFor(() => InScene(FirstPlay)));
            GameSequenceManager first = Game.CurrentGameSequenceManager;
            GameSequenceManager far = Scenes.GameSequenceDictionary.Values.Single(sequence => sequence != first);
            Assert.Equal(PlayScenes.FarSection, far.CurrentSceneRoot.name);
            Assert.True(first.CurrentSceneRoot.IsActivate);

            Assert.True(Hold("rightArrow", () => PlayerPosition.x > 42f));
            Assert.Same(far, Game.CurrentGameSequenceManager);
            Assert.True(first.CurrentSceneRoot.IsActivate);
            Assert.True(Hold("rightArrow", () => !first.CurrentSceneRoot.IsActivate));
            Assert.True(PlayerPosition.x > 80f);
            Assert.False(first.TileMapPathManager.gameObject.activeSelf);

            Assert.True(Hold("leftArrow", () => first.CurrentSceneRoot.IsActivate));
            Assert.True(first.TileMapPathManager.gameObject.activeSelf);
            Assert.Same(far, Game.CurrentGameSequenceManager);
            Assert.True(Hold("leftArrow", () => PlayerPosition.x < 40f));
            Assert.Same(first, Game.CurrentGameSequenceManager);
            Assert.Equal(0, Engine.ErrorCount);
        }
    }
}
