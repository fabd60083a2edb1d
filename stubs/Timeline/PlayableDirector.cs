// Stand-in for UnityEngine.Playables.PlayableDirector: plays a PlayableAsset (a TimelineAsset) through a
// playable graph built on Play/RebuildGraph, advanced each frame in game or unscaled time, held, looped or
// stopped at its end; its track bindings and played/paused/stopped events.
using System;
using System.Collections.Generic;
using UnityEngine.StandIn;
using UnityEngine.Timeline;

namespace UnityEngine.Playables
{
    public class PlayableDirector : Behaviour, IExposedPropertyTable
    {
        [SerializeField] private PlayableAsset m_PlayableAsset;
        [SerializeField] private bool m_PlayOnAwake = true;
        [SerializeField] private DirectorWrapMode m_WrapMode = DirectorWrapMode.Hold;
        [SerializeField] private DirectorUpdateMode m_TimeUpdateMode = DirectorUpdateMode.GameTime;
        [SerializeField] private double m_InitialTime;
        [SerializeField] private Dictionary<Object, Object> bindings = new Dictionary<Object, Object>();

        [NonSerialized] private GraphData graph;
        [NonSerialized] private PlayableNode root;
        [NonSerialized] private PlayableAsset graphAsset;
        [NonSerialized] private PlayState playState = PlayState.Paused;
        [NonSerialized] private double currentTime;
        [NonSerialized] private bool fromStart;

        [field: NonSerialized] public event Action<PlayableDirector> played;
        [field: NonSerialized] public event Action<PlayableDirector> paused;
        [field: NonSerialized] public event Action<PlayableDirector> stopped;

        public PlayableAsset playableAsset
        {
            get { return m_PlayableAsset; }
            set
            {
                if (m_PlayableAsset != value && graph != null)
                {
                    Stop();
                }
                m_PlayableAsset = value;
            }
        }

        public bool playOnAwake
        {
            get { return m_PlayOnAwake; }
            set { m_PlayOnAwake = value; }
        }

        public DirectorWrapMode extrapolationMode
        {
            get { return m_WrapMode; }
            set { m_WrapMode = value; }
        }

        public PlayState state => playState;

        public double duration => m_PlayableAsset != null ? m_PlayableAsset.duration : 0;

        public double time
        {
            get { return currentTime; }
            set
            {
                currentTime = value;
            }
        }

        public PlayableGraph playableGraph => new PlayableGraph(graph);

        public Object GetGenericBinding(Object key)
        {
            return key != null && bindings.TryGetValue(key, out Object value) ? value : null;
        }

        public void SetGenericBinding(Object key, Object value)
        {
            bindings[key] = value;
        }

        private void Awake()
        {
            if (m_PlayOnAwake && m_PlayableAsset != null)
            {
                Play();
            }
        }

        private void OnDestroy()
        {
            DestroyGraph();
        }

        public void Play(PlayableAsset asset)
        {
            playableAsset = asset;
            Play();
        }

        public void Play(PlayableAsset asset, DirectorWrapMode mode)
        {
            extrapolationMode = mode;
            Play(asset);
        }

        // Builds the graph if there is none (or it was built for another asset), starts it or resumes it.
        public void Play()
        {
            if (m_PlayableAsset == null)
            {
                return;
            }
            if (graph == null || graphAsset != m_PlayableAsset)
            {
                DestroyGraph();
                BuildGraph();
            }
            if (playState == PlayState.Playing)
            {
                return;
            }
            playState = PlayState.Playing;
            graph.Play();
            played?.Invoke(this);
        }

        public void Resume()
        {
            if (graph != null)
            {
                Play();
            }
        }

        public void Pause()
        {
            if (playState != PlayState.Playing)
            {
                return;
            }
            playState = PlayState.Paused;
            graph?.Pause();
            paused?.Invoke(this);
        }

        // Destroys the graph (pause, graph stop and destroy callbacks), raises stopped, and goes back to the
        // initial time.
        public void Stop()
        {
            if (graph == null)
            {
                playState = PlayState.Paused;
                return;
            }
            playState = PlayState.Paused;
            DestroyGraph();
            stopped?.Invoke(this);
            if (graph == null && playState == PlayState.Paused)
            {
                currentTime = m_InitialTime;
            }
        }

        public void RebuildGraph()
        {
            DestroyGraph();
            if (m_PlayableAsset == null)
            {
                return;
            }
            BuildGraph();
            if (playState == PlayState.Playing)
            {
                graph.Play();
            }
        }

        private void BuildGraph()
        {
            PlayableGraph g = PlayableGraph.Create(name);
            g.data.Resolver = this;
            g.data.Bindings = GetGenericBinding;
            graph = g.data;
            graphAsset = m_PlayableAsset;
            root = m_PlayableAsset.CreatePlayable(g, gameObject).node;
            fromStart = true;
        }

        private void DestroyGraph()
        {
            GraphData old = graph;
            graph = null;
            root = null;
            graphAsset = null;
            old?.Destroy();
        }

        private void EvaluateGraph(float deltaTime, FrameData.EvaluationType type)
        {
            if (root != null)
            {
                root.Time = currentTime;
                root.Duration = duration;
            }
            graph.Evaluate(new FrameData { delta = deltaTime, type = type });
        }

        // One frame of playback: time moves by deltaTime times the root's speed, wraps at the end as the
        // extrapolation mode says, the graph is evaluated, the markers passed are sent; None stops at the end.
        private void Tick(float deltaTime)
        {
            GraphData ticked = graph;
            double speed = root != null ? root.Speed : 1;
            double from = currentTime;
            double end = duration;
            double to = from + deltaTime * speed;
            bool includeFrom = fromStart;
            bool ended = false;
            List<(double, double, bool)> passed = new List<(double, double, bool)>();
            if (to >= end)
            {
                switch (m_WrapMode)
                {
                    case DirectorWrapMode.Loop:
                        if (end > 0)
                        {
                            passed.Add((from, end, includeFrom));
                            to %= end;
                            from = 0;
                            includeFrom = true;
                        }
                        else
                        {
                            to = 0;
                        }
                        break;
                    case DirectorWrapMode.Hold:
                        to = end;
                        break;
                    default:
                        to = end;
                        ended = true;
                        break;
                }
            }
            passed.Add((from, to, includeFrom));
            currentTime = to;
            EvaluateGraph(deltaTime, FrameData.EvaluationType.Playback);
            fromStart = false;
            if (root != null && root.Behaviour is TimelinePlayable timeline)
            {
                foreach ((double a, double b, bool inclusive) in passed)
                {
                    if (graph == ticked && playState == PlayState.Playing)
                    {
                        timeline.Notify(this, a, b, inclusive);
                    }
                }
            }
            if (ended && graph == ticked && playState == PlayState.Playing)
            {
                Stop();
            }
        }

        [LoopHook(LoopPhase.PreLateUpdate)]
        private static void UpdateDirectors()
        {
            foreach (PlayableDirector d in UnityEngine.StandIn.World.ActiveComponents<PlayableDirector>())
            {
                if (d.playState != PlayState.Playing || d.graph == null || d.isDestroyed || !d.isActiveAndEnabled)
                {
                    continue;
                }
                switch (d.m_TimeUpdateMode)
                {
                    case DirectorUpdateMode.GameTime:
                        d.Tick(Time.deltaTime);
                        break;
                    // DSPClock is advanced here by unscaled frame time, while Unity steps it by
                    // the audio system's DSP clock. Manual matches no case, so such a director
                    // never advances, and unlike Unity's director this stub has no Evaluate method
                    // to step it by hand.
                    case DirectorUpdateMode.UnscaledGameTime:
                    case DirectorUpdateMode.DSPClock:
                        d.Tick(Time.unscaledDeltaTime);
                        break;
                }
            }
        }
    }
}
