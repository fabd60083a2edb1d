// Issue 3, tutorial conditions: the TutorialHub's steps are met through the game's EventBusManager, which delivers
// each event only to the subscribers of its type.
using System;
using System.Collections.Generic;
using Start;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    public class TutorialTests : FightTest
    {
        // The start zone turns the hub on at step 0; the mark (a TutorialTrigger posing as a shuriken hit on its own
        // ID) meets it, so step 1 runs its action (estus 1); the swing that lands on the sword man meets step 1's
        // condition: the tutorial finishes once and its hub turns off.
        [Fact]
        public void MarkThenSwingFinishTheTutorial()
        {
            StartInSkyLand();
            GameObject hub = Scenes.CurrentSceneRoot.transform.Find("TutorialHub").gameObject;
            int finished = 0;
            ((UnityEvent)Wiring.Get(hub.GetComponent<TutorialHub>(), "onTutorialFinished")).AddListener(() => finished++);
            Assert.True(Hold("rightArrow", () => hub.activeSelf));
            Assert.Equal(0, Step(hub));
            Assert.True(Hold("rightArrow", () => Player.PlayerRunTimeData.Estus == 1));
            Assert.Equal(1, Step(hub));
            WalkToSwordMan();
            Assert.Equal(0, finished);
            Swing();
            Assert.Equal(1, finished);
            Assert.False(hub.activeSelf);
            Assert.Equal(0, Engine.ErrorCount);
        }

        // The mark's HitEvent reaches a HitEvent subscriber and not an InputEvent one; once unsubscribed, the
        // HitEvent of the swing on the sword man (which finishes the tutorial) no longer reaches it.
        [Fact]
        public void EventBusDeliversByTypeUntilUnsubscribed()
        {
            StartInSkyLand();
            List<string> hits = new List<string>();
            int inputs = 0;
            Action<HitEvent> onHit = e => hits.Add(e.TargetID);
            Game.EventBusManager.Subscribe(onHit);
            Game.EventBusManager.Subscribe<InputEvent>(e => inputs++);
            Assert.True(Hold("rightArrow", () => hits.Count > 0));
            Assert.Equal(new[] { PlayScenes.MarkId }, hits);
            Assert.Equal(0, inputs);

            Game.EventBusManager.Unsubscribe(onHit);
            GameObject hub = Scenes.CurrentSceneRoot.transform.Find("TutorialHub").gameObject;
            WalkToSwordMan();
            Swing();
            Assert.False(hub.activeSelf);
            Assert.Single(hits);
        }

        private static int Step(GameObject hub)
        {
            return (int)Wiring.Get(hub.GetComponent<TutorialHub>(), "index");
        }
    }
}
