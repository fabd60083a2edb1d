// Issue 12, the world: the save point (SkyLand_01), and the doors, interaction points, breakables and zones of
// SkyLand_07.
using System.Collections.Generic;
using System.Linq;
using Start;
using Xunit;

namespace Game.Tests
{
    public class WorldTests : GameTest
    {
        // save_point.txt: the save point at x = 8 writes the scene, its spawn point, facing right and every
        // registered object's data; loaded from the title, the player is back there facing right (though it
        // turned left before leaving) and the used save point is off.
        [Fact]
        public void SavePointSavesAndTheLoadComesBackThere()
        {
            GameWorld.Start();
            GameWorld.Play(Script("save_point"), 200);

            OutGameData save = Saved(0);
            Assert.Equal(FirstPlay, save.CurrentSceneName);
            Assert.Equal(8f, save.SpawnPoint.x, 1);
            Assert.Equal(1, save.PlayerDirectionX);
            Dictionary<string, object> objects = ES3.Load<Dictionary<string, object>>("InGameData", "GameSaveData0");
            Assert.Equal(false, objects["SkyLand_01_SavePoint_IsActive"]);
            Assert.Contains("Player_RunTimeData", objects.Keys);
            Assert.Contains("SkyLand_01_SwordMan_IsDead", objects.Keys);

            Assert.True(InScene(FirstPlay));
            Assert.Equal(8f, PlayerPosition.x, 1);
            Assert.Equal(1, Game.PlayerStateMachine.GetFaceDirection());
            Assert.Null(Find<InteractiveSaveTrigger>());
        }
    }
}
