// Shared by the world tests (the world's objects, sound and pools): SkyLand_07, its parts by name, and input
// scripts played up to a frame.
using System.Collections.Generic;
using System.Linq;
using Start;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    public abstract class WorldTest : GameTest
    {
        protected const string World = WorldStage.Name;

        // A new story game in SkyLand_07, the player at its spawn point.
        protected static void StartInWorld()
        {
            Assert.True(GameWorld.Boot(firstStage: World));
            NewGame();
            Assert.True(WaitFor(() => InScene(World) && Game.IsGameMode()));
        }

        // The component T of the current stage's object of that name.
        protected static T Part<T>(string name) where T : Component
        {
            return Scenes.CurrentSceneRoot.transform.Find(name).GetComponent<T>();
        }

        // Plays the script's events after the current frame up to the given one, and runs until that frame.
        protected static void PlayUntil(List<GameWorld.InputEvent> script, int frame)
        {
            List<GameWorld.InputEvent> part = script.Where(e => e.Frame > Engine.Frame && e.Frame <= frame).ToList();
            GameWorld.Play(part, frame - (part.Count > 0 ? part[part.Count - 1].Frame : 0));
        }
    }
}
