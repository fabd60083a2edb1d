// Stands in for the timeline assets made in Unity's Timeline editor for SkyLand_08: their tracks, clips and signal
// markers with the command assets the signals carry, and the timeline sounds they play.
using Cinemachine;
using FMODUnity;
using UnityEngine;
using UnityEngine.Localization.StandIn;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.Timeline;
using UnityEngine.Video;
using VelvaBex.SerializableDictionary;

namespace Start.Assets
{
    public static class Cutscenes
    {
        public const string SkyLandBgm = "event:/BGM/SkyLand";
        public const string Bell = "Bell";
        public const string Chime = "Chime";

        // The sound profile's Timeline table: sounds of 5 s.
        public static void TimelineTable(SerializableDictionary<string, EventReference> table)
        {
            table[Bell] = Event(Bell);
            table[Chime] = Event(Chime);
        }

        // The intro (3 s): the player's sprite animated through the "Player" provider's render binding, a state
        // injected into the player at the start, and its signals: the SkyLand BGM, the bell rung and stopped, the
        // brain's custom blends, the second global volume, the render binding handed back, the strong attack learnt,
        // the reward set to 3, and the completion.
        public static TimelineAsset Intro()
        {
            TimelineAsset timeline = Timeline("Intro", out InGameCommandSignalTrack signals);
            SpriteAnimationTrack playerSprite = timeline.CreateTrack<SpriteAnimationTrack>("PlayerSprite");
            Frames(playerSprite.CreateDefaultClip(), 0.5, 2.5);
            PlayerStateInjectionTrack injection = timeline.CreateTrack<PlayerStateInjectionTrack>("PlayerState");
            Wiring.Set(injection.CreateDefaultClip().asset, "stateName", "OnJumpUp");

            BGMChangeCommand bgm = ScriptableObject.CreateInstance<BGMChangeCommand>();
            Wiring.Set(bgm, "bgmEvent", Sound.Event(SkyLandBgm, 0f));
            Signal(signals, 0.2, bgm);
            Signal(signals, 0.3, Play(Bell));
            Signal(signals, 1.0, Stop(Bell));
            Signal(signals, 0.4, Wiring.Set(ScriptableObject.CreateInstance<CameraBindingCommand>(), "blenderSettings",
                ScriptableObject.CreateInstance<CinemachineBlenderSettings>()));
            GlobalVolumeCommand volume = ScriptableObject.CreateInstance<GlobalVolumeCommand>();
            volume.volume = ScriptableObject.CreateInstance<VolumeProfile>();
            volume.volume.Add<ChromaticAberration>();
            Signal(signals, 0.5, volume);
            InGameBindingCommand binding = ScriptableObject.CreateInstance<InGameBindingCommand>();
            binding.BindingData = new TimelineBindingData { ListenerName = "Player", BindingName = "RenderAnimationBinding" };
            Signal(signals, 2.6, binding);
            Signal(signals, 0.6, Wiring.Set(ScriptableObject.CreateInstance<PlayerDataInjectCommand>(), "skillType", 1));
            OutGameDataInjectCommand outGame = ScriptableObject.CreateInstance<OutGameDataInjectCommand>();
            OutGameDataConfig config = (OutGameDataConfig)Wiring.Get(outGame, "config");
            config.ModifyReward = true;
            config.Reward = 3;
            Signal(signals, 0.7, outGame);
            Signal(signals, 3.0, ScriptableObject.CreateInstance<TimelineCompleteCommand>());
            return timeline;
        }

        // The talk's lines as written in the dialogue sheet: speaker, name, the line with its keyword tags (<place>,
        // <item>) and typewriter events (<?waitinput>), whether it is a bubble over the speaker (or the main box) and
        // whether the timeline stops at its end for input. The elder's second and third lines overlap.
        private static readonly string[,] TalkLines =
        {
            { "Elder", "Elder", "Listen, <?waitinput>traveller. The <place>shrine</place> remembers every <item>reward</item>.", "main", "stop" },
            { "Elder", "Elder", "The <item>bell</item> rings for you.", "bubble", "" },
            { "Elder", "Elder", "Go on, the <place>path</place> is open.", "bubble", "" },
            { "Player", "Me", "I will.", "bubble", "" }
        };

        // The dialogue sheet's keyword colours.
        public static KeywordColorConfig KeywordColors()
        {
            KeywordColorConfig colors = ScriptableObject.CreateInstance<KeywordColorConfig>();
            colors.Map["place"] = new Color(1f, 0.84f, 0f);
            colors.Map["item"] = new Color(0.4f, 0.8f, 1f);
            return colors;
        }

        // The lines imported into "DialogueTable" (the same in every locale), keyed by timeline, track and clip:
        // the keywords coloured, the other tags kept for the typewriter.
        public static void DialogueTable(string[] locales)
        {
            KeywordColorConfig colors = KeywordColors();
            for (int i = 0; i < TalkLines.GetLength(0); i++)
            {
                string key = "DLG_Talk_Dialogue_" + i;
                string line = DialogueRenderer.ToRichText(DialogueParser.Parse(TalkLines[i, 2]), colors);
                foreach (string locale in locales)
                {
                    LocalizationRegistry.AddString("DialogueTable", key + "_NAME", locale, TalkLines[i, 1]);
                    LocalizationRegistry.AddString("DialogueTable", key + "_DIALOGUE", locale, line);
                }
            }
        }

        // The talk by the elder: its lines one after another from 0.5 s (the third overlapping the second by 0.4 s),
        // each as long as its text takes to show; the elder's camera over its two bubble lines; then a vision, a 2 s
        // video over which time slows from 1 to 0.5; the chime after it and the completion 0.5 s later; the elder's
        // sprite animated throughout.
        public static TimelineAsset Talk()
        {
            TimelineAsset timeline = Timeline("Talk", out InGameCommandSignalTrack signals);
            CinemachineSwitchCameraTrack camera = timeline.CreateTrack<CinemachineSwitchCameraTrack>("ElderCamera");
            TimelineClip cameraClip = camera.CreateDefaultClip();
            DialogueTrack dialogue = timeline.CreateTrack<DialogueTrack>("Dialogue");
            double time = 0.5;
            for (int i = 0; i < TalkLines.GetLength(0); i++)
            {
                TimelineClip clip = dialogue.CreateDefaultClip();
                DialogueData data = ((DialogueClip)clip.asset).DialogueData;
                data.SpeakerID = TalkLines[i, 0];
                data.DialogueType = TalkLines[i, 3] == "main" ? DialogueType.Main : DialogueType.Bubble;
                data.StopOnComplete = TalkLines[i, 4] == "stop";
                // The editor's import sets each line's length from its text (the clip takes it when the graph is built).
                data.Duration = Mathf.Max(DialogueParser.Parse(TalkLines[i, 2]).DisplayTime, 0.5f);
                clip.start = i == 2 ? time - 0.3 - 0.4 : time;
                clip.duration = data.Duration;
                time = clip.end + 0.3;
                if (i == 1)
                {
                    cameraClip.start = clip.start;
                }
                if (i == 2)
                {
                    cameraClip.duration = clip.end - cameraClip.start;
                }
            }
            TimelineClip vision = timeline.CreateTrack<VideoPlayableTrack>("Vision").CreateDefaultClip();
            vision.start = time;
            vision.duration = 2.0;
            ((VideoPlayableClip)vision.asset).VideoClip = new VideoClip { name = "Vision", length = 2.0 };
            TimelineClip slow = timeline.CreateTrack<GlobalTimeScaleTrack>("TimeScale").CreateDefaultClip();
            slow.start = time;
            slow.duration = 2.0;
            Wiring.Set(slow.asset, "endScale", 0.5f);
            time = vision.end;
            Signal(signals, time, Play(Chime));
            Signal(signals, time + 0.5, ScriptableObject.CreateInstance<TimelineCompleteCommand>());
            Frames(timeline.CreateTrack<SpriteAnimationTrack>("ElderSprite").CreateDefaultClip(), 0.0, time + 0.5);
            return timeline;
        }

        // The way out (1 s): the move to SkyLand_01 at 0.5 s (run even after a skip), the completion just after.
        public static TimelineAsset Exit()
        {
            TimelineAsset timeline = Timeline("Exit", out InGameCommandSignalTrack signals);
            Signal(signals, 0.5, Wiring.Set(ScriptableObject.CreateInstance<MoveSceneCommand>(), "sceneReferenceData", SceneList.Data(SceneList.FirstPlay)), true);
            Signal(signals, 0.6, ScriptableObject.CreateInstance<TimelineCompleteCommand>());
            return timeline;
        }

        // The shrine's timelines by reward (1 s each, the chime at 0.5 s, ending by stopping): the first visit's, the
        // one of the stage reached at a reward of 3 (repeatable), and the one for a reward short of it.
        public static TimelineTriggerSequenceData Shrine()
        {
            TimelineTriggerSequenceData data = ScriptableObject.CreateInstance<TimelineTriggerSequenceData>();
            data.FirstTimeline = ShrineTimeline("ShrineFirst");
            data.Stages.Add(new TimelineSequenceStage { RequiredReward = 3, Timeline = ShrineTimeline("ShrineStage3"), PlayOnce = false });
            data.InsufficientTimeline = ShrineTimeline("ShrineInsufficient");
            return data;
        }

        private static TimelineAsset ShrineTimeline(string name)
        {
            TimelineAsset timeline = Timeline(name, out InGameCommandSignalTrack signals);
            timeline.durationMode = TimelineAsset.DurationMode.FixedLength;
            timeline.fixedDuration = 1.0;
            Signal(signals, 0.5, Play(Chime));
            return timeline;
        }

        // A timeline with its signal track (bound by the scene to the player that plays it).
        private static TimelineAsset Timeline(string name, out InGameCommandSignalTrack signals)
        {
            TimelineAsset timeline = ScriptableObject.CreateInstance<TimelineAsset>();
            timeline.name = name;
            signals = timeline.CreateTrack<InGameCommandSignalTrack>("Signals");
            return timeline;
        }

        public static void Signal(InGameCommandSignalTrack track, double time, Command command, bool ignoreSkip = false)
        {
            command.IgnoreSkip = ignoreSkip;
            track.CreateMarker<InGameCommandSignal>(time).Command = command;
        }

        private static SFXPlayCommand Play(string sound)
        {
            SFXPlayCommand play = ScriptableObject.CreateInstance<SFXPlayCommand>();
            play.sfxName = sound;
            return play;
        }

        private static SFXStopCommand Stop(string sound)
        {
            SFXStopCommand stop = ScriptableObject.CreateInstance<SFXStopCommand>();
            stop.sfx = Event(sound);
            return stop;
        }

        public static EventReference Event(string sound)
        {
            return Sound.Event("event:/Timeline/" + sound, 5f, "Distance_Volume");
        }

        // A looping sprite animation clip of four frames at 10 frames a second from start to end.
        private static void Frames(TimelineClip clip, double start, double end)
        {
            clip.start = start;
            clip.duration = end - start;
            SpriteAnimationData data = (SpriteAnimationData)Wiring.Get(clip.asset, "spriteAnimationData");
            data.Sprites = new[] { Frame(0), Frame(1), Frame(2), Frame(3) };
        }

        private static Sprite Frame(int index)
        {
            Sprite sprite = UnityEngine.Sprite.Create(new Texture2D(16, 16), new Rect(0f, 0f, 16f, 16f), new Vector2(0.5f, 0f));
            sprite.name = "Frame" + index;
            return sprite;
        }
    }
}
