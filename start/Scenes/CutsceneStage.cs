// Stands in for SkyLand_08, the stage of cutscenes made in Unity's editor: ground from x = -20 to 60 and the
// spawn point at 0; the intro (a trigger at x = 4 starts it, its start point at x = 7); the talk (a trigger at
// x = 12) by the elder (x = 15), with the elder's camera and a vision on the stage's canvas; a sword man (x = 30)
// and the water camera; the shrine's reward-staged cutscenes (x = -8); the way out to SkyLand_01 (a trigger at
// x = -16). Also the parts of the persistent scene the timelines use: the player's and the main camera's
// TimelineBindingProviders, the camera's fix-target helper and the dialogue UI's text box and bubble.
using System.Collections.Generic;
using System.Linq;
using Cinemachine;
using Febucci.UI;
using Start.Assets;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Playables;
using UnityEngine.StandIn;
using UnityEngine.Tilemaps;
using UnityEngine.Timeline;
using UnityEngine.UI;
using UnityEngine.Video;
using VelvaBex.SerializableDictionary;
using TimelineSaveMoudle = Resources.Scripts.Timeline.Player.TimelineSaveMoudle;

namespace Start
{
    public static class CutsceneStage
    {
        public const string Name = SceneList.CutscenePlay;
        public const string IntroId = "SkyLand_08_Intro";

        // The persistent objects' providers: "Player" (its listener the player, its bindings the sprite renderer for a
        // render binding and the transform for a physical one) and "MainCamera" (the brain, without a listener); the
        // camera's fix-target helper; the dialogue UI's main text box and its bubble for lines without a portrait.
        public static void Persistent(PlayerStateMachine player, Camera camera, DialogueUIManager dialogueUI)
        {
            TimelineBindingProvider playerProvider = player.gameObject.AddComponent<TimelineBindingProvider>();
            playerProvider.BindingKey = "Player";
            playerProvider.Bindings = new SerializableDictionary<string, Object>
            {
                { "RenderAnimationBinding", player.GFX.GetComponent<SpriteRenderer>() },
                { "PhysicalBinding", player.transform }
            };
            TimelineBindingProvider cameraProvider = camera.gameObject.AddComponent<TimelineBindingProvider>();
            cameraProvider.BindingKey = "MainCamera";
            cameraProvider.WithOutListener = true;
            cameraProvider.Bindings = new SerializableDictionary<string, Object> { { "CinemachineBrain", camera.GetComponent<CinemachineBrain>() } };

            Wiring.Make("CameraFixTargetTriggerManager", camera.transform).AddComponent<CameraFixTargetTriggerManager>();

            GameObject box = Wiring.MakeUI("DialogueMainTextBox", dialogueUI.transform);
            box.SetActive(false);
            DialgoueMainTextBox mainBox = box.AddComponent<DialgoueMainTextBox>();
            Wiring.Set(mainBox, "NameText", Text(box.transform, "Name", out _));
            Wiring.Set(mainBox, "DialogueText", Text(box.transform, "Dialogue", out TypewriterByCharacter typewriter));
            Wiring.Set(mainBox, "TypewriterCore", typewriter);
            Wiring.Set(mainBox, "Portrait", Wiring.MakeUI("Portrait", box.transform).AddComponent<Image>());
            Wiring.Set(dialogueUI, "dialgoueMainTextBox", mainBox);
            Wiring.Set(dialogueUI, "middleBubblePrefab", Engine.BuildAsset(Bubble));
        }

        // A bubble as its prefab is laid out: the background (in a frame that sizes it) with the tail anchors and
        // the tail, the portrait, the name and the typed line.
        private static DialogueTextBubble Bubble()
        {
            GameObject go = new GameObject("MiddleBubble", typeof(RectTransform));
            GameObject frame = Wiring.MakeUI("Frame", go.transform);
            Image background = Wiring.MakeUI("Background", frame.transform).AddComponent<Image>();
            RectTransform tailUp = Wiring.MakeUI("TailUp", frame.transform).GetComponent<RectTransform>();
            RectTransform tailDown = Wiring.MakeUI("TailDown", frame.transform).GetComponent<RectTransform>();
            DialogueTextBubble bubble = go.AddComponent<DialogueTextBubble>();
            Wiring.Set(bubble, "canvasGroup", go.AddComponent<CanvasGroup>());
            Wiring.Set(bubble, "backGroundImage", background);
            Wiring.Set(bubble, "trailImage", Wiring.MakeUI("Tail", tailDown).AddComponent<Image>());
            Wiring.Set(bubble, "tailUpRectTransform", tailUp);
            Wiring.Set(bubble, "tailDownRectTransform", tailDown);
            Wiring.Set(bubble, "portrait", Wiring.MakeUI("Portrait", frame.transform).AddComponent<Image>());
            Wiring.Set(bubble, "nameText", Text(frame.transform, "Name", out _).TMProComponent);
            Wiring.Set(bubble, "dialogueText", Text(frame.transform, "Dialogue", out TypewriterByCharacter typewriter));
            Wiring.Set(bubble, "typewriterCore", typewriter);
            return bubble;
        }

        // A text of Text Animator on a TextMeshPro text, with a typewriter typing 33 characters a second (the pace the
        // dialogue sheet's display times count on).
        private static TextAnimator_TMP Text(Transform parent, string name, out TypewriterByCharacter typewriter)
        {
            GameObject go = Wiring.MakeUI(name, parent);
            go.AddComponent<TextMeshProUGUI>();
            TextAnimator_TMP text = go.AddComponent<TextAnimator_TMP>();
            typewriter = go.AddComponent<TypewriterByCharacter>();
            typewriter.waitForNormalChars = 1f / 33f;
            return text;
        }

        public static void Build()
        {
            GameSequenceManager sequence = Stage.Root(Name, PlayMode.GameMode, new Vector2(0f, 0.05f), out Tilemap ground);
            Transform root = sequence.transform;
            Stage.Block(ground, -20, -3, 60, -1);
            Stage.Block(ground, -22, -3, -21, 12);
            Stage.Block(ground, 61, -3, 62, 12);

            // The intro: once only, in the game world, started by the trigger below it (x = 4) and turned off with it
            // once played; its start point (facing right) at x = 7; its completion saves the spawn point at x = 9.
            TimelineModulePlayer intro = Player(root, "Intro", IntroId, PlayMode.InGameCutSceneMode, Cutscenes.Intro());
            Wiring.Set(intro, "IsOnece", true);
            intro.StartPoint = Wiring.Make("IntroStartPoint", root, 7f, 0f).transform;
            intro.OnTimelineIsPlayedEvent.AddListener(() => intro.gameObject.SetActive(false));
            Binding(intro).BindingDatas[Track<SpriteAnimationTrack>(intro)] = new TimelineBindingData { ListenerName = "Player", BindingName = "RenderAnimationBinding" };
            TimelineSaveMoudle save = intro.gameObject.AddComponent<TimelineSaveMoudle>();
            Wiring.Set(save, "spawnPoint", Wiring.Make("IntroSpawnPoint", root, 9f, 0.05f).transform);
            Starter(intro.transform, "IntroTrigger", 4f, intro.Play);

            // The talk: in GameMode (the player keeps moving and may pause the game), skippable, started by a trigger at
            // x = 12.
            TimelineModulePlayer talk = Player(root, "Talk", "SkyLand_08_Talk", PlayMode.GameMode, Cutscenes.Talk());
            GameObject elder = Speaker(root, "Elder", 15f);
            PlayableDirector talkDirector = talk.GetComponent<PlayableDirector>();
            talkDirector.SetGenericBinding(Track<CinemachineSwitchCameraTrack>(talk), ElderCamera(root, elder.transform));
            talkDirector.SetGenericBinding(Track<SpriteAnimationTrack>(talk), elder.GetComponent<SpriteRenderer>());
            talkDirector.SetGenericBinding(Track<VideoPlayableTrack>(talk), Vision(root));
            Starter(root, "TalkTrigger", 12f, talk.Play);

            // The shrine at x = -8, shown while the player stands in its zone, plays its timeline by the reward on each entry.
            GameObject shrineObject = Wiring.Make("Shrine", root, -8f, 0f);
            PlayableDirector shrineDirector = Director(shrineObject, null);
            SequenceTriggerTimelinePlayer shrine = shrineObject.AddComponent<SequenceTriggerTimelinePlayer>();
            Wiring.Set(shrine, "id", "SkyLand_08_Shrine");
            TimelineTriggerSequenceData shrineData = Cutscenes.Shrine();
            Wiring.Set(shrine, "sequenceData", shrineData);
            foreach (PlayableAsset timeline in new[] { shrineData.FirstTimeline, shrineData.Stages[0].Timeline, shrineData.InsufficientTimeline })
            {
                shrineDirector.SetGenericBinding(((TimelineAsset)timeline).GetOutputTracks().OfType<InGameCommandSignalTrack>().Single(), shrine);
            }
            Trigger shrineZone = Stage.Trigger<Trigger>(root, "ShrineZone", -8f, 1f, 2f, 4f);
            shrineZone.enterEvent = new UnityEvent();
            shrineZone.enterEvent.AddListener(() => shrineObject.SetActive(true));
            shrineZone.enterEvent.AddListener(shrine.Play);
            shrineZone.exitEvent = new UnityEvent();
            shrineZone.exitEvent.AddListener(() => shrineObject.SetActive(false));

            // A neutral sword man at x = 30 to try a swing on (and its camera shake); the water camera.
            Wiring.Set(sequence, "enemyStateMachines", new List<EnemyInGameEntity> { Stage.SwordMan(root, "SkyLand_08_SwordMan", 30f, 0f).Entity });
            Wiring.Make("WaterCamera", root).AddComponent<WaterCameraController>();

            // The way out to SkyLand_01, started by a trigger at x = -16.
            TimelineModulePlayer exit = Player(root, "Exit", "SkyLand_08_Exit", PlayMode.InGameCutSceneMode, Cutscenes.Exit());
            Starter(root, "ExitTrigger", -16f, exit.Play);
        }

        // A trigger at x that plays a timeline when the player enters it.
        private static void Starter(Transform parent, string name, float x, UnityAction play)
        {
            Trigger trigger = Stage.Trigger<Trigger>(parent, name, x, 1f, 1f, 4f);
            trigger.enterEvent = new UnityEvent();
            trigger.enterEvent.AddListener(play);
        }

        // A TimelineModulePlayer and its director (not playing on awake, stopping at the end), with an empty
        // in-game binding table; the signal track is bound to the player.
        private static TimelineModulePlayer Player(Transform root, string name, string id, PlayMode mode, TimelineAsset timeline)
        {
            GameObject go = Wiring.Make(name, root);
            PlayableDirector director = Director(go, timeline);
            TimelineModulePlayer player = go.AddComponent<TimelineModulePlayer>();
            Wiring.Set(player, "id", id);
            Wiring.Set(player, "playMode", mode);
            TimelineInGameBindingData binding = ScriptableObject.CreateInstance<TimelineInGameBindingData>();
            binding.TimelineAsset = timeline;
            Wiring.Set(player, "timelineInGameBindingData", binding);
            director.SetGenericBinding(Track<InGameCommandSignalTrack>(player), player);
            return player;
        }

        // The player's timeline's track of type T.
        private static T Track<T>(TimelineModulePlayer player) where T : TrackAsset
        {
            return ((TimelineAsset)player.GetComponent<PlayableDirector>().playableAsset).GetOutputTracks().OfType<T>().Single();
        }

        // The elder's camera (off until the talk switches to it): it frames the elder a little up and right, its
        // position snapped to the pixel grid.
        private static CinemachineVirtualCamera ElderCamera(Transform root, Transform elder)
        {
            GameObject go = Wiring.Make("ElderCamera", root);
            go.SetActive(false);
            CinemachineVirtualCamera vcam = go.AddComponent<CinemachineVirtualCamera>();
            vcam.m_Lens.FieldOfView = 60f;
            vcam.m_Follow = elder;
            CinemachineFramingTransposer body = vcam.AddCinemachineComponent<CinemachineFramingTransposer>();
            body.m_CameraDistance = 8f;
            body.m_TrackedObjectOffset = new Vector3(0.3f, 1.7f, 0f);
            go.AddComponent<CinemachinePixelSnap>();
            return vcam;
        }

        // The screen the talk's vision plays on (off until then): a video player on a raw image of the stage's canvas.
        private static VideoPlayer Vision(Transform root)
        {
            GameObject go = Wiring.MakeUI("Vision", Ui.Canvas("StageCanvas", root).transform);
            go.SetActive(false);
            go.AddComponent<RawImage>();
            VideoPlayer player = go.AddComponent<VideoPlayer>();
            player.playOnAwake = false;
            return player;
        }

        // A dialogue speaker: a timeline entity whose provider's key is its speaker ID, so bubbles follow it.
        private static GameObject Speaker(Transform root, string id, float x)
        {
            GameObject go = Wiring.Make(id, root, x, 0f);
            go.SetActive(false);
            go.AddComponent<SpriteRenderer>().sprite = Profiles.Blank();
            go.AddComponent<TimelineBindingProvider>().BindingKey = id;
            Wiring.Set(go.AddComponent<TimelineInGameEntity>(), "id", id);
            go.SetActive(true);
            return go;
        }

        // A director that does not play on awake and stops at the end.
        private static PlayableDirector Director(GameObject go, TimelineAsset timeline)
        {
            PlayableDirector director = go.AddComponent<PlayableDirector>();
            director.playOnAwake = false;
            director.extrapolationMode = DirectorWrapMode.None;
            director.playableAsset = timeline;
            return director;
        }

        private static TimelineInGameBindingData Binding(TimelineModulePlayer player)
        {
            return (TimelineInGameBindingData)Wiring.Get(player, "timelineInGameBindingData");
        }
    }
}
