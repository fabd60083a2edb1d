// The player's run-time data: money from charge points, the skill gauge, unlocks and the reward,
// saved and loaded with the slot.
using System.Linq;
using Start;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    public class RunTimeDataTests : CombatTest
    {
        // run_data.txt: the straw dummy's kill fills the skill gauge and its nine charge points fly to the player
        // for nine coins; the save point saves the slot; back at the title the run is reset, and loading the slot
        // brings the money and the unlocked throw back, with the player at the save point.
        [Fact]
        public void RunTimeDataIsSavedAndLoadedWithTheSlot()
        {
            Play("run_data", 560);
            Assert.Equal(9, Player.PlayerRunTimeData.Money);
            Assert.Equal(100f, Player.PlayerRunTimeData.SkillPoint);
            Assert.True(Player.PlayerRunTimeData.CanThrowShuriken);
            Resume(840);
            Assert.Equal(PlayMode.MenuMode, Scenes.CurrentSceneRoot.PlayMode);
            Assert.Equal(0, Player.PlayerRunTimeData.Money);
            Assert.False(Player.PlayerRunTimeData.CanThrowShuriken);
            Resume(920);
            Assert.True(InScene(CombatStage.Name));
            Assert.Equal(9, Player.PlayerRunTimeData.Money);
            Assert.True(Player.PlayerRunTimeData.CanThrowShuriken);
            Assert.Equal(14f, PlayerPosition.x, 0);
        }

        // cutscene.txt (SkyLand_08) up to the end of the intro: its commands teach the strong attack, which C now
        // plays, and set the reward to 3 on the run-time data, the Estus count left as it was.
        [Fact]
        public void IntroTeachesTheStrongAttackAndSetsTheReward()
        {
            GameWorld.Start(CutsceneStage.Name);
            GameWorld.Play(Script("cutscene").Where(e => e.Frame < 690).ToList(), 0);
            GameWorld.RunUntil(() => Engine.Frame >= 690, 700);
            Assert.Equal(PlayMode.GameMode, Game.PlayMode);
            Assert.True(Player.PlayerRunTimeData.CanStrongAttack);
            Assert.Equal(3, Player.PlayerRunTimeData.Reward);
            Assert.Equal(0, Player.PlayerRunTimeData.Estus);
            GameWorld.Press("<Keyboard>/c");
            Assert.Equal(PlayerStateType.StrongAttack, Player.CurrentStateType);
        }
    }
}
