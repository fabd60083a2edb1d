// Stands in for SkyLand_09 made in Unity's editor: the full tutorial and a time-attack course. From the spawn point
// (x = 0) right: the tutorial hub's start zone (x = 4), its mark (x = 12), a sword man (x = 25) with a notice
// anchor above him and a trigger whose ActionAssetRunner unlocks the shuriken throw (x = 30). From the spawn point left: the map-name zone (x = -3), the time-attack start (x = -8) beyond
// which the start door (x = -11) is shut, the linked save point (x = -18), a dead zone hung over the path (x = -23,
// reached only by a jump), the destination (x = -33) and its goal door (x = -36). The persistent canvas also gets
// the death screen, the map-name pop-up and the tail fade from here.
using System.Collections.Generic;
using Enemy;
using Start.Assets;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.StandIn;
using UnityEngine.Tilemaps;
using UnityEngine.UI;
using GameLayer = VelvaBex.LayerMask.GetLayer;

namespace Start
{
    public static class TutorialStage
    {
        public const string SwordManId = "SkyLand_09_SwordMan";
        public const string MarkId = "SkyLand_09_TutorialMark";
        public const string AreaKey = "UI_TimeAttack";

        // The stage's sounds in the profile's Object and UI tables.
        public static readonly string[] ObjectSounds = { "TimerAct", "TimerCameraMove", "TimerEnd", "TimerStop" };
        public static readonly string[] UiSounds = { "ShowMapName" };

        public static void Build()
        {
            GameSequenceManager sequence = Stage.Root(SceneList.TutorialPlay, PlayMode.GameMode, new Vector2(0f, 0.05f), out Tilemap ground);
            Transform root = sequence.transform;
            Stage.Block(ground, -100, -3, 60, -1);
            Stage.Block(ground, -102, -3, -101, 12);
            Stage.Block(ground, 61, -3, 62, 12);

            ShowMapNameTrigger mapName = Stage.Trigger<ShowMapNameTrigger>(root, "MapName", -3f, 1f, 1f, 4f);
            Wiring.Set(mapName, "mapName", AreaKey);
            Wiring.Set(mapName, "waitingTime", 0.5f);
            TutorialTrigger mark = Stage.Trigger<TutorialTrigger>(root, "TutorialMark", 12f, 1f, 1f, 4f);
            Wiring.Set(mark, "conditionType", ConditionType.HitTarget);
            EnemySwordMan swordMan = Stage.SwordMan(root, SwordManId, 25f, 0f);
            Hub(root);
            Trigger unlock = Stage.Trigger<Trigger>(root, "ShurikenUnlock", 30f, 1f, 1f, 4f);
            ActionAssetRunner runner = unlock.gameObject.AddComponent<ActionAssetRunner>();
            Wiring.Set(runner, "actionAsset", Action(ActionType.PlayerDataInject, new PlayerDataInjectConfig { DataKey = "CanThrowShuriken", DataValue = "true" }));
            unlock.enterEvent.AddListener(runner.ExecuteAction);

            Door startDoor = Door(root, "StartDoor", -11f);
            Door goalDoor = Door(root, "GoalDoor", -36f);
            InteractiveSaveTrigger save = Stage.Trigger<InteractiveSaveTrigger>(root, "CourseSavePoint", -18f, 1f, 2f, 4f);
            Wiring.Set(save, "triggerName", AreaKey);
            Wiring.Set(save, "spawnPoint", Wiring.Make("CourseSpawnPoint", save.transform, 0f, -0.95f).transform);
            Wiring.Set(save, "lookRight", false);
            Zone<DeadZone>(root, "HangingDeadZone", -23f, 3.5f, 2f, 1f);

            TimeAttackTriggerDest dest = Timer<TimeAttackTriggerDest>(root, "TimerDest", -33f);
            dest.doors = new List<Door> { goalDoor };
            Wiring.Set(dest, "interactiveSaveTrigger", save);
            TimeAttackTrigger start = Timer<TimeAttackTrigger>(root, "TimerStart", -8f);
            start.setSecond = 10;
            Wiring.Set(start, "dest", dest);
            Wiring.Set(start, "startDoor", startDoor);
            Wiring.Set(start, "threshold", 4f);
            Wiring.Set(start, "camTargets", new[] { new TimeAttackTriggerTarget { Transform = dest.transform, Distance = 2f, WaitTime = 0.3f } });

            Wiring.Set(sequence, "triggers", new List<Trigger> { mapName, mark, unlock, save, start, dest });
            Wiring.Set(sequence, "doors", new List<Door> { startDoor, goalDoor });
            Wiring.Set(sequence, "enemyStateMachines", new List<EnemyInGameEntity> { swordMan.Entity });
        }

        // The tutorial hub, off until the player enters its start zone. Step 0: a notice (jump) on the hub's right
        // panel; the jump lets the next action run (estus 2), which waits for the mark. Step 1: a two-page pop-up
        // (a picture, then a video) while the sword man is set to freeze when he gives chase; its close (Cancel)
        // makes him invincible, which lasts until a swing lands. Step 2: a bubble over him; the next swing that lands
        // ends his invincibility and the tutorial, which turns the hub off.
        private static void Hub(Transform root)
        {
            GameObject hubObject = Wiring.Make("TutorialHub", root, 4f, 0f);
            hubObject.SetActive(false);
            TutorialHub hub = hubObject.AddComponent<TutorialHub>();
            Transform anchor = Wiring.Make("SwordManAnchor", root, 25f, 3f).transform;
            PopUpConfig popUp = new PopUpConfig
            {
                delayBeforeShow = 0.2f,
                pages = new List<PopUpPageData> { TutorialAssets.Page(1, "Icon_Attack", "Shuriken"), TutorialAssets.Page(2, "{Video:" + TutorialAssets.VideoKey + "}", null) }
            };
            Wiring.Set(hub, "steps", new List<StepAsset>
            {
                Step(Action(ActionType.ShowNotice, new NoticeConfig { textLocKey = "Notice_Jump", gamepadTextLocKey = "Notice_Jump_Pad", canvasOverride = true, anchorIndex = 1, darkenOnComplete = true },
                        Condition(ConditionType.PlayerState, "Jump", "{\"StateType\":" + (int)PlayerStateType.Jump + "}")),
                    Action(ActionType.PlayerDataInject, new PlayerDataInjectConfig { DataKey = "Estus", DataValue = "2" }, Hit(MarkId, AttackType.ShurikenHit))),
                Step(Action(ActionType.ShowPopUp, popUp, Condition(ConditionType.Input, "Closed", "{\"Key\":\"Cancel\"}")),
                    Action(ActionType.InvincibleEntity, new InvincibleEntityConfig { TargetID = SwordManId, Invincible = true }, Hit(SwordManId, AttackType.CommonAttack)),
                    NoWait(Action(ActionType.StateInject, new StateInjectConfig { TargetID = SwordManId, StateName = "Chase" }))),
                Step(Action(ActionType.ShowNotice, new NoticeConfig { textLocKey = "Notice_Swing", anchorIndex = 0 }, Hit(SwordManId, AttackType.CommonAttack)),
                    Action(ActionType.InvincibleEntity, new InvincibleEntityConfig { TargetID = SwordManId, Invincible = false }))
            });
            Wiring.Set(hub, "noticeAnchors", new List<Transform> { anchor });
            Wiring.Set(hub, "speechBubblePrefab", Engine.BuildAsset(() => TutorialAssets.NoticeView("SpeechBubble", true)));
            Wiring.Set(hub, "pannelPrefab", Engine.BuildAsset(TutorialAssets.PopUp));
            Wiring.Set(hub, "tutorialHubUI", Engine.BuildAsset(TutorialAssets.HubUI));
            UnityEvent finished = new UnityEvent();
            finished.AddListener(() => hubObject.SetActive(false));
            Wiring.Set(hub, "onTutorialFinished", finished);

            Wiring.Set(Zone<ActiveTrigger>(root, "TutorialStart", 4f, 1f, 1f, 4f), "activeObj", hubObject);
        }

        // A trigger box with the component that reacts to what enters it.
        private static T Zone<T>(Transform root, string name, float x, float y, float width, float height) where T : Component
        {
            GameObject go = Wiring.Make(name, root, x, y);
            BoxCollider2D box = go.AddComponent<BoxCollider2D>();
            box.isTrigger = true;
            box.size = new Vector2(width, height);
            return go.AddComponent<T>();
        }

        public static StepAsset Step(params ActionAsset[] actions)
        {
            StepAsset step = new StepAsset();
            step.Actions.AddRange(actions);
            return step;
        }

        // An action that waits: it runs once the action before it has its conditions met.
        public static ActionAsset Action(ActionType type, object config, params ConditionAsset[] conditions)
        {
            ActionAsset action = new ActionAsset { Type = type, JsonArgs = JsonUtility.ToJson(config), WaitForConditions = true };
            action.Conditions.AddRange(conditions);
            return action;
        }

        public static ActionAsset NoWait(ActionAsset action)
        {
            action.WaitForConditions = false;
            return action;
        }

        public static ConditionAsset Condition(ConditionType type, string id, string json)
        {
            return new ConditionAsset { ID = id, ConditionType = type, JsonArgs = json };
        }

        public static ConditionAsset Hit(string targetId, AttackType attackType)
        {
            return Condition(ConditionType.HitTarget, targetId + "_" + attackType, "{\"TargetID\":\"" + targetId + "\",\"AttackType\":" + (int)attackType + "}");
        }

        // A machine door: shut (its invisible blocker on, the door on the wall layer), opened and shut by notifies.
        private static Door Door(Transform root, string name, float x)
        {
            GameObject go = Wiring.Make(name, root, x, 0f, GameLayer.Wall);
            BoxCollider2D blocker = go.AddComponent<BoxCollider2D>();
            blocker.size = new Vector2(1f, 4f);
            blocker.offset = new Vector2(0f, 2f);
            Animator animator = go.AddComponent<Animator>();
            animator.runtimeAnimatorController = Controller(name, ("Animation_DoorMachineClose", "Close", 0.5f), ("Animation_DoorMachineOpen", "Open", 0.5f));
            BoxCollider2D frame = Wiring.Make("Frame", go.transform, 0f, 4.5f).AddComponent<BoxCollider2D>();
            Door door = go.AddComponent<Door>();
            Wiring.Set(door, "doorColliders", new List<Collider2D> { frame });
            Wiring.Set(door, "invisibleCollider", blocker);
            Wiring.Set(door, "animator", animator);
            Wiring.Set(door, "id", SceneList.TutorialPlay + "_" + name);
            return door;
        }

        // A timer device: its box (the collider it turns off), the four rolling digits, the outlined sprite and the
        // interaction prompt above it.
        private static T Timer<T>(Transform root, string name, float x) where T : TimeAttackTimerBase
        {
            T timer = Stage.Trigger<T>(root, name, x, 1f, 2f, 4f);
            Animator animator = timer.gameObject.AddComponent<Animator>();
            animator.runtimeAnimatorController = Controller(name, ("timer_idle", "Idle", 1f), ("timer_run", "Run", 1f));
            List<Renderer> digits = new List<Renderer>();
            Material digit = new Material(Shader.Find("Custom/TimerDigit"));
            for (int i = 0; i < 4; i++)
            {
                SpriteRenderer renderer = Wiring.Make("Digit" + i, timer.transform, -0.6f + 0.4f * i, 2f).AddComponent<SpriteRenderer>();
                renderer.sharedMaterial = digit;
                digits.Add(renderer);
            }
            GameObject prompt = Wiring.Make("InteractPrompt", timer.transform, 0f, 3f);
            prompt.SetActive(false);
            Animator promptAnimator = prompt.AddComponent<Animator>();
            promptAnimator.runtimeAnimatorController = Controller("InteractPrompt", ("Off", "InteractUiOff", 0.2f), ("On", "InteractUiOn", 0.2f));
            InteractiveInGameUI promptUI = prompt.AddComponent<InteractiveInGameUI>();
            Wiring.Set(promptUI, "animator", promptAnimator);
            Wiring.Set(timer, "ani", animator);
            Wiring.Set(timer, "renders", digits);
            Wiring.Set(timer, "coll", timer.GetComponent<BoxCollider2D>());
            Wiring.Set(timer, "interactiveInGameUI", promptUI);
            Wiring.Set(timer, "sprites", new List<SpriteRenderer> { timer.gameObject.AddComponent<SpriteRenderer>() });
            return timer;
        }

        // A controller whose states (the first is the default) are each entered from any state by their trigger.
        private static RuntimeAnimatorController Controller(string name, params (string state, string trigger, float length)[] states)
        {
            RuntimeAnimatorController controller = new RuntimeAnimatorController();
            controller.name = name;
            foreach ((string state, string trigger, float length) in states)
            {
                controller.AddState(state, name + "_" + state, length);
                controller.AddAnyStateTransition(state).When(trigger).CanTransitionToSelf = false;
            }
            controller.SetDefault(states[0].state);
            return controller;
        }

        // On the persistent canvas: the death screen (its fade image and count) that the scene fade hands on, the
        // map-name pop-up, and the tail fade that darkens while a scene moves.
        public static void PersistentUi(Transform canvas, SceneTranslationUI fade)
        {
            GameObject death = Ui.Panel("DeathUI", canvas);
            Image background = death.AddComponent<Image>();
            background.material = new Material(Shader.Find("Custom/DeathFade"));
            background.material.SetFloat("_FadeAmount", 1f);
            DeathUI deathUI = death.AddComponent<DeathUI>();
            TextMeshProUGUI count = Ui.Label(death.transform, "DeathCount", null);
            count.color = Color.clear;
            Wiring.Set(deathUI, "backgroundImage", background);
            Wiring.Set(deathUI, "deathCount", count);
            Wiring.Set(deathUI, "routineCurve", AnimationCurve.Linear(0f, -0.1f, 1f, 1f));
            fade.deathUI = deathUI;

            GameObject mapInfo = Ui.Panel("MapInfoUI", canvas);
            GameObject itemObject = Ui.Panel("MapInfoItem", mapInfo.transform, false);
            MapInfoItem item = itemObject.AddComponent<MapInfoItem>();
            TextMeshProUGUI text = Ui.Label(itemObject.transform, "MapName", null);
            LocalizedMultiStateTextUI states = itemObject.AddComponent<LocalizedMultiStateTextUI>();
            states.TextMeshProUGUI = text;
            states.LocalizedStates = new[] { Ui.Localized("UI_SkyLand"), Ui.Localized(AreaKey), Ui.Localized("UI_SkyLand_07") };
            Animator animator = itemObject.AddComponent<Animator>();
            animator.runtimeAnimatorController = Controller("MapInfoUI", ("MapInfoUI_Open", "Open", 2f));
            Wiring.Set(item, "textTMP", text);
            Wiring.Set(item, "animator", animator);
            Wiring.Set(item, "localizedMultiStateTextUI", states);
            Wiring.Set(mapInfo.AddComponent<MapInfoUI>(), "mapInfoItem", item);

            GameObject tail = Ui.Panel("TailFade", canvas);
            tail.AddComponent<CanvasGroup>().alpha = 0f;
            FadeUIObserer tailFade = tail.AddComponent<FadeUIObserer>();
            Wiring.Set(tailFade, "waitingTime", 0.1f);
            Wiring.Set(tailFade, "fadeDuration", 0.3f);
        }
    }
}
