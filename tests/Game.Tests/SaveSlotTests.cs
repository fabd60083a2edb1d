// A new game writes its slot and opens the first play scene; the slot screen lists the
// saves, loads one at its saved spawn point, sends an empty slot to mode select, and deletes a slot when asked.
using System;
using System.Collections.Generic;
using System.Linq;
using FMODUnity.StandIn;
using Start;
using Start.Assets;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Game.Tests
{
    public class SaveSlotTests : GameTest
    {
        [Fact]
        public void NewGameWritesTheSlotAndOpensTheFirstSceneAtItsSpawnPoint()
        {
            Assert.True(GameWorld.Boot());
            Keys("enter");
            Assert.True(Find<GameModeSelectUI>().IsFocused());
            Keys("enter");
            Assert.True(WaitFor(() => InScene(FirstPlay)));

            OutGameData save = Saved(0);
            Assert.True(save.IsStoryMode);
            Assert.Equal("UI_SkyLand", save.SaveTriggerName);
            Assert.Equal(DateTime.Now.ToString("yyyy-MM-dd"), save.DataFileTime);
            Assert.Equal(PlayMode.GameMode, Game.PlayMode);
            Assert.Equal(0, FmodBank.PlayingCount(Sound.MainMenuBgm));
            Vector3 spawn = Scenes.CurrentSceneRoot.PlayerSpawnPoint.position;
            Assert.Equal(spawn.x, PlayerPosition.x, 1);
            Assert.Equal(spawn.y, PlayerPosition.y, 0);
        }

        // Keyboard focus on "language" while the mouse clicks "play" (no pointer movement, so no hover
        // reselects it): the new game still goes into the first slot, not the focused row's.
        [Fact]
        public void PlayClickedWithFocusElsewhereStartsInTheFirstSlot()
        {
            Assert.True(GameWorld.Boot());
            Keys("downArrow", "downArrow");
            GameObject play = Find<MainMenuUI>().transform.Find("playGame").gameObject;
            ExecuteEvents.Execute(play, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
            GameWorld.Run(8);
            Keys("enter");
            Assert.True(WaitFor(() => InScene(FirstPlay)));

            Assert.True(HasSave(0));
            Assert.False(HasSave(2));
            Assert.Equal(0, Game.DataManager.OutGameData.SaveDataIndex);
        }

        // continue.txt up to frame 1000: slot 0 saved on the save point (x = 8) in story mode, slot 1 made from
        // the empty second slot in normal mode. Then the slot screen opens and slot 0 loads.
        [Fact]
        public void SlotScreenListsBothSavesAndLoadsAtTheSavedSpawnPoint()
        {
            GameWorld.Start();
            GameWorld.Play(Script("continue").Where(e => e.Frame < 1000).ToList(), 60);
            Assert.True(WaitFor(() => GameWorld.MainMenuUp));
            Assert.True(Saved(0).IsStoryMode);
            Assert.False(Saved(1).IsStoryMode);
            Assert.Equal(8f, Saved(0).SpawnPoint.x, 1);

            Keys("enter");
            LoadUI load = Find<LoadUI>();
            Assert.True(load.IsFocused());
            List<TMP_Text> titles = Texts(load, "LoadTitle");
            List<TMP_Text> dates = Texts(load, "LoadInfo");
            string today = DateTime.Now.ToString("yyyy-MM-dd");
            for (int slot = 0; slot < 4; slot++)
            {
                Assert.Equal(slot < 2, titles[slot].gameObject.activeSelf);
                Assert.Equal(slot < 2, dates[slot].gameObject.activeSelf);
            }
            Assert.Equal(new[] { "Sky Land", "Sky Land" }, titles.Take(2).Select(t => t.text));
            Assert.Equal(new[] { today, today }, dates.Take(2).Select(t => t.text));

            Keys("enter");
            Assert.True(WaitFor(() => InScene(FirstPlay)));
            Assert.Equal(0, Game.DataManager.OutGameData.SaveDataIndex);
            Assert.Equal(8f, PlayerPosition.x, 1);
            Assert.Equal(PlayMode.GameMode, Game.PlayMode);
            Assert.Equal(0, UnityEngine.StandIn.Engine.ErrorCount);
        }

        // delete.txt up to its last answer: saves in slots 0 and 1, the slot screen open and slot 1's delete
        // prompt up. "no" keeps the file; asked again, "yes" removes slot 1's file only.
        [Fact]
        public void DeleteAsksThenRemovesOnlyThatSlot()
        {
            GameWorld.Start();
            GameWorld.Play(Script("delete").Where(e => e.Frame < 1000).ToList(), 40);
            ConfirmUI prompt = Prompt();
            Assert.Equal(1, prompt.confirmUIData.slot);

            Keys("rightArrow", "enter");
            Assert.True(HasSave(1));
            LoadUI load = Find<LoadUI>();
            Assert.True(load.IsFocused());

            Keys("downArrow", "rightArrow", "enter");
            Prompt();
            Keys("enter");
            Assert.True(load.IsFocused());
            Assert.True(HasSave(0));
            Assert.False(HasSave(1));
            Assert.False(Texts(load, "LoadTitle")[1].gameObject.activeSelf);
        }

        // The text named name on each slot's load row.
        private static List<TMP_Text> Texts(LoadUI load, string name)
        {
            return Enumerable.Range(0, 4).Select(slot => load.transform.Find("Slot" + slot + "_Load/" + name).GetComponent<TMP_Text>()).ToList();
        }
    }
}
