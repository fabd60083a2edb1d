// Stands in for the timeline assets made in Unity's Timeline editor for SkyLand_08: their tracks, clips and signal
// markers with the command assets the signals carry, and the timeline sounds they play.
using Cinemachine;
using FMODUnity;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.Timeline;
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
        public static TimelineAsset Intro(out SpriteAnimationTrack playerSprite, out InGameCommandSignalTrack signals)
        {
            TimelineAsset timeline = Timeline("Intro", out signals);
            playerSprite = timeline.CreateTrack<SpriteAnimationTrack>("PlayerSprite");
            Frames(playerSprite.CreateDefaultClip(), 0.5, 2.5);
            PlayerStateInjectionTrack injection = timeline.CreateTrack<PlayerStateInjectionTrack>("PlayerState");
            Wiring.Set(injection.CreateClip<PlayerStateInjectionClipAsset>().asset, "stateName", "OnJumpUp");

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

        // The talk (8 s) by the elder: the chime at 6 s, the completion at 8 s.
        public static TimelineAsset Talk(out InGameCommandSignalTrack signals)
        {
            TimelineAsset timeline = Timeline("Talk", out signals);
            Signal(signals, 6.0, Play(Chime));
            Signal(signals, 8.0, ScriptableObject.CreateInstance<TimelineCompleteCommand>());
            return timeline;
        }

        // The way out (1 s): the move to SkyLand_01 at 0.5 s (run even after a skip), the completion just after.
        public static TimelineAsset Exit(out InGameCommandSignalTrack signals)
        {
            TimelineAsset timeline = Timeline("Exit", out signals);
            Signal(signals, 0.5, Wiring.Set(ScriptableObject.CreateInstance<MoveSceneCommand>(), "sceneReferenceData", SceneList.Data(SceneList.FirstPlay)), true);
            Signal(signals, 0.6, ScriptableObject.CreateInstance<TimelineCompleteCommand>());
            return timeline;
        }

        // The shrine's timelines by reward (1 s each, the chime at 0.5 s, ending by stopping): the first visit's, the
        // one of the stage reached at a reward of 3 (repeatable), and the one for a reward short of it.
        public static TimelineTriggerSequenceData Shrine(out InGameCommandSignalTrack[] signals)
        {
            TimelineTriggerSequenceData data = ScriptableObject.CreateInstance<TimelineTriggerSequenceData>();
            signals = new InGameCommandSignalTrack[3];
            data.FirstTimeline = ShrineTimeline("ShrineFirst", out signals[0]);
            data.Stages.Add(new TimelineSequenceStage { RequiredReward = 3, Timeline = ShrineTimeline("ShrineStage3", out signals[1]), PlayOnce = false });
            data.InsufficientTimeline = ShrineTimeline("ShrineInsufficient", out signals[2]);
            return data;
        }

        private static TimelineAsset ShrineTimeline(string name, out InGameCommandSignalTrack signals)
        {
            TimelineAsset timeline = Timeline(name, out signals);
            timeline.durationMode = TimelineAsset.DurationMode.FixedLength;
            timeline.fixedDuration = 1.0;
            Signal(signals, 0.5, Play(Chime));
            return timeline;
        }

        // A timeline with its signal track (bound to the player that plays it).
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
