// Stand-in for Timeline's runtime graph: the root playable of a played TimelineAsset, with one mixer per track
// (the track's CreateTrackMixer) and the clips' playables as the mixer's inputs. Each frame it gives the clips
// their local time and weight (1 inside the clip, blended over overlaps), plays and pauses them as they start
// and end, and sends the markers passed to the receivers on the track's bound object.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Playables;

namespace UnityEngine.Timeline
{
    public class TimelinePlayable : PlayableBehaviour
    {
        private sealed class RuntimeClip
        {
            public TimelineClip Clip;
            public PlayableNode Node;
            public PlayableNode Mixer;
            public int Port;
        }

        private readonly List<RuntimeClip> clips = new List<RuntimeClip>();
        private readonly List<(IMarker marker, TrackAsset track, PlayableNode mixer)> markers = new List<(IMarker, TrackAsset, PlayableNode)>();
        private TimelineAsset timeline;
        private PlayableNode root;

        internal static ScriptPlayable<TimelinePlayable> Create(PlayableGraph graph, TimelineAsset timeline, GameObject go)
        {
            ScriptPlayable<TimelinePlayable> playable = ScriptPlayable<TimelinePlayable>.Create(graph);
            TimelinePlayable self = playable.GetBehaviour();
            self.timeline = timeline;
            self.root = playable.node;
            self.root.Driven = true;
            foreach (TrackAsset track in timeline.GetOutputTracks())
            {
                if (track.muted || (track.parent is TrackAsset parentTrack && parentTrack.muted))
                {
                    continue;
                }
                TimelineClip[] trackClips = track.GetClips().ToArray();
                Playable mixer = track.CreateTrackMixer(graph, go, trackClips.Length);
                if (mixer.node == null)
                {
                    mixer = Playable.Create(graph, trackClips.Length);
                }
                mixer.node.Driven = true;
                mixer.node.Track = track;
                self.root.Connect(self.root.Inputs.Count, mixer.node, 1f);
                for (int i = 0; i < trackClips.Length; i++)
                {
                    TimelineClip clip = trackClips[i];
                    clip.blendInDuration = 0;
                    clip.blendOutDuration = 0;
                    for (int j = 0; j < i; j++)
                    {
                        double overlap = trackClips[j].end - clip.start;
                        if (overlap > 0)
                        {
                            clip.blendInDuration = Math.Max(clip.blendInDuration, overlap);
                            trackClips[j].blendOutDuration = Math.Max(trackClips[j].blendOutDuration, overlap);
                        }
                    }
                    Playable p = clip.asset is IPlayableAsset asset ? asset.CreatePlayable(graph, go) : Playable.Null;
                    if (p.node == null)
                    {
                        p = Playable.Create(graph);
                    }
                    p.node.Driven = true;
                    p.node.State = PlayState.Paused;
                    p.node.Duration = clip.duration;
                    mixer.node.Connect(i, p.node, 0f);
                    self.clips.Add(new RuntimeClip { Clip = clip, Node = p.node, Mixer = mixer.node, Port = i });
                }
                foreach (IMarker m in track.GetMarkers())
                {
                    self.markers.Add((m, track, mixer.node));
                }
            }
            if (timeline.markerTrack != null)
            {
                foreach (IMarker m in timeline.markerTrack.GetMarkers())
                {
                    self.markers.Add((m, timeline.markerTrack, self.root));
                }
            }
            return playable;
        }

        /// <summary>
        /// The weight ramps linearly through blends and eases here, whereas Unity evaluates the
        /// clip's mix-in and mix-out curves, which have an ease-in-out shape by default.
        /// </summary>
        private static float Weight(TimelineClip c, double t)
        {
            double w = 1;
            double blendIn = c.blendInDuration > 0 ? c.blendInDuration : c.easeInDuration;
            double blendOut = c.blendOutDuration > 0 ? c.blendOutDuration : c.easeOutDuration;
            if (blendIn > 0 && t < c.start + blendIn)
            {
                w *= (t - c.start) / blendIn;
            }
            if (blendOut > 0 && t > c.end - blendOut)
            {
                w *= (c.end - t) / blendOut;
            }
            return (float)Math.Max(0, Math.Min(1, w));
        }

        // A clip runs from its start up to its end; one reaching the timeline's end stays on while time is held there.
        public override void PrepareFrame(Playable playable, FrameData info)
        {
            double t = root.Time;
            double end = timeline.duration;
            List<RuntimeClip> starting = new List<RuntimeClip>();
            foreach (RuntimeClip rc in clips)
            {
                TimelineClip c = rc.Clip;
                bool active = t >= c.start && (t < c.end || (t >= end && c.end >= end));
                float weight = active ? Weight(c, Math.Min(t, c.end)) : 0f;
                rc.Mixer.Time = t;
                rc.Mixer.Duration = end;
                rc.Mixer.Weights[rc.Port] = weight;
                rc.Node.Time = (Math.Min(t, c.end) - c.start) * c.timeScale + c.clipIn;
                rc.Node.Duration = c.duration;
                if (!active && rc.Node.State == PlayState.Playing)
                {
                    rc.Node.SetState(PlayState.Paused, Info(info, rc, 0f));
                }
                else if (active && rc.Node.State == PlayState.Paused)
                {
                    starting.Add(rc);
                }
            }
            foreach (RuntimeClip rc in starting)
            {
                if (rc.Node.Valid)
                {
                    rc.Node.SetState(PlayState.Playing, Info(info, rc, rc.Mixer.Weights[rc.Port]));
                }
            }
        }

        private static FrameData Info(FrameData info, RuntimeClip rc, float weight)
        {
            info.effectiveW = weight;
            return info;
        }

        // Markers with a time in (from, to], or [from, to] when includeFrom, to the receivers of their track's
        // bound object (the director's own GameObject for the timeline's marker track).
        internal void Notify(PlayableDirector director, double from, double to, bool includeFrom)
        {
            foreach ((IMarker marker, TrackAsset track, PlayableNode mixer) in markers.OrderBy(m => m.marker.time).ToArray())
            {
                double mt = marker.time;
                if (!(marker is INotification notification) || mt > to || mt < from || (mt == from && !includeFrom))
                {
                    continue;
                }
                object binding = track is MarkerTrack ? director.gameObject : director.GetGenericBinding(track);
                GameObject target = binding as GameObject ?? (binding as Component)?.gameObject;
                if (target == null || !root.Valid)
                {
                    continue;
                }
                foreach (Component c in target.GetComponents<Component>())
                {
                    if (c is INotificationReceiver receiver && root.Valid)
                    {
                        GraphData.Call(() => receiver.OnNotify(new Playable(mixer), notification, binding));
                    }
                }
            }
        }
    }
}
