// Stand-in for UnityEngine.Timeline assets: a TimelineAsset of tracks, each track holding clips (a time range
// and a PlayableAsset) and markers, built by the start in code (CreateTrack, CreateClip, CreateMarker); the
// track attributes.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Playables;

namespace UnityEngine.Timeline
{
    [Flags]
    public enum ClipCaps
    {
        None = 0,
        Looping = 1,
        Extrapolation = 2,
        ClipIn = 4,
        SpeedMultiplier = 8,
        Blending = 16,
        AutoScale = 32,
        All = ~None
    }

    public interface ITimelineClipAsset
    {
        ClipCaps clipCaps { get; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class TrackColorAttribute : Attribute
    {
        public TrackColorAttribute(float r, float g, float b)
        {
            color = new Color(r, g, b);
        }

        public Color color { get; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class TrackClipTypeAttribute : Attribute
    {
        public readonly Type inspectedType;

        public TrackClipTypeAttribute(Type clipClass)
        {
            inspectedType = clipClass;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class TrackBindingTypeAttribute : Attribute
    {
        public readonly Type type;

        public TrackBindingTypeAttribute(Type type)
        {
            this.type = type;
        }
    }

    public interface IMarker
    {
        double time { get; set; }
    }

    public abstract class Marker : ScriptableObject, IMarker
    {
        [SerializeField] private double m_Time;

        public double time
        {
            get { return m_Time; }
            set { m_Time = value; }
        }
    }

    [Serializable]
    public class TimelineClip
    {
        // Length of a clip whose asset has no finite duration of its own.
        public const double kDefaultClipDurationInSeconds = 5;

        internal TrackAsset parentTrack;

        public double start { get; set; }
        public double duration { get; set; }
        public double end => start + duration;
        public double clipIn { get; set; }
        public double timeScale { get; set; } = 1;
        public string displayName { get; set; }
        public Object asset { get; set; }
        public double easeInDuration { get; set; }
        public double easeOutDuration { get; set; }

        // Worked out from overlaps with the track's other clips when a graph is built.
        public double blendInDuration { get; internal set; }
        public double blendOutDuration { get; internal set; }

        public TrackAsset GetParentTrack() => parentTrack;

        public override string ToString() => displayName;
    }

    public abstract class TrackAsset : PlayableAsset
    {
        [SerializeField] private List<TimelineClip> m_Clips = new List<TimelineClip>();
        [SerializeField] private List<ScriptableObject> m_Markers = new List<ScriptableObject>();
        [SerializeField] private List<TrackAsset> m_Children = new List<TrackAsset>();
        [SerializeField] private bool m_Muted;
        [SerializeField] private PlayableAsset m_Parent;

        public bool muted
        {
            get { return m_Muted; }
            set { m_Muted = value; }
        }

        public PlayableAsset parent
        {
            get { return m_Parent; }
            internal set { m_Parent = value; }
        }

        public TimelineAsset timelineAsset
        {
            get
            {
                PlayableAsset p = m_Parent;
                while (p is TrackAsset t)
                {
                    p = t.m_Parent;
                }
                return p as TimelineAsset;
            }
        }

        // Clips in time order, as Unity keeps them.
        public IEnumerable<TimelineClip> GetClips() => m_Clips.OrderBy(c => c.start).ToArray();

        internal List<TrackAsset> Children => m_Children;

        public IEnumerable<IMarker> GetMarkers() => m_Markers.Cast<IMarker>().OrderBy(m => m.time).ToArray();

        public override double duration
        {
            get
            {
                double d = 0;
                foreach (TimelineClip c in m_Clips)
                {
                    d = Math.Max(d, c.end);
                }
                foreach (IMarker m in m_Markers)
                {
                    d = Math.Max(d, m.time);
                }
                return d;
            }
        }

        public virtual Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount)
        {
            return Playable.Create(graph, inputCount);
        }

        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
        {
            return Playable.Null;
        }

        // A new clip goes after the track's last clip, as long as its asset's duration (5 s if it has none).
        public TimelineClip CreateClip<T>() where T : PlayableAsset
        {
            return AddClip(ScriptableObject.CreateInstance<T>());
        }

        // A clip of the track's first [TrackClipType]; a track without one takes no clips.
        public TimelineClip CreateDefaultClip()
        {
            TrackClipTypeAttribute clipType = (TrackClipTypeAttribute)Attribute.GetCustomAttribute(GetType(), typeof(TrackClipTypeAttribute));
            if (clipType == null)
            {
                // A track with no [TrackClipType] throws here, whereas Unity's CreateDefaultClip
                // logs a warning and returns null.
                throw new InvalidOperationException($"{GetType().Name} has no TrackClipType.");
            }
            return AddClip((PlayableAsset)ScriptableObject.CreateInstance(clipType.inspectedType));
        }

        private TimelineClip AddClip(PlayableAsset asset)
        {
            double length = asset.duration;
            TimelineClip clip = new TimelineClip
            {
                parentTrack = this,
                asset = asset,
                displayName = asset.GetType().Name,
                start = duration,
                duration = double.IsInfinity(length) || length <= 0 ? TimelineClip.kDefaultClipDurationInSeconds : length
            };
            m_Clips.Add(clip);
            return clip;
        }

        public T CreateMarker<T>(double time) where T : ScriptableObject, IMarker
        {
            T marker = ScriptableObject.CreateInstance<T>();
            marker.time = time;
            m_Markers.Add(marker);
            return marker;
        }
    }

    // The timeline's own marker track: its markers notify the receivers on the director's GameObject.
    public class MarkerTrack : TrackAsset
    {
    }

    public class TimelineAsset : PlayableAsset
    {
        public enum DurationMode
        {
            BasedOnClips,
            FixedLength
        }

        [SerializeField] private List<TrackAsset> m_Tracks = new List<TrackAsset>();
        [SerializeField] private MarkerTrack m_MarkerTrack;

        public DurationMode durationMode { get; set; }
        public double fixedDuration { get; set; }

        public override double duration
        {
            get
            {
                if (durationMode == DurationMode.FixedLength)
                {
                    return fixedDuration;
                }
                double d = m_MarkerTrack != null ? m_MarkerTrack.duration : 0;
                foreach (TrackAsset t in GetOutputTracks())
                {
                    d = Math.Max(d, t.duration);
                }
                return d;
            }
        }

        public MarkerTrack markerTrack => m_MarkerTrack;

        // Every track, children after their parent (the marker track is not an output).
        public IEnumerable<TrackAsset> GetOutputTracks()
        {
            List<TrackAsset> all = new List<TrackAsset>();
            void Add(IEnumerable<TrackAsset> tracks)
            {
                foreach (TrackAsset t in tracks)
                {
                    all.Add(t);
                    Add(t.Children);
                }
            }
            Add(m_Tracks);
            return all;
        }

        public T CreateTrack<T>(string name) where T : TrackAsset, new()
        {
            T track = ScriptableObject.CreateInstance<T>();
            track.name = name ?? typeof(T).Name;
            track.parent = this;
            m_Tracks.Add(track);
            return track;
        }

        public override Playable CreatePlayable(PlayableGraph graph, GameObject go)
        {
            return TimelinePlayable.Create(graph, this, go);
        }
    }
}
