// Stand-in for UnityEngine.Playables: playable graphs of nodes with inputs, weights, local time, speed and
// play state; ScriptPlayable<T> carrying a PlayableBehaviour whose callbacks (graph start/stop, play/pause,
// prepare/process frame) the graph makes as it starts, evaluates, pauses and is destroyed.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct PropertyName : IEquatable<PropertyName>
    {
        private readonly string id;

        public PropertyName(string name)
        {
            id = name ?? "";
        }

        public bool Equals(PropertyName other) => (id ?? "") == (other.id ?? "");
        public override bool Equals(object o) => o is PropertyName other && Equals(other);
        public override int GetHashCode() => (id ?? "").GetHashCode();
        public override string ToString() => id ?? "";
    }

    /// <summary>
    /// Unity's interface declares GetReferenceValue, SetReferenceValue and ClearReferenceValue, so
    /// implementers such as PlayableDirector resolve exposed references. This stub declares no
    /// members, so nothing can be resolved through it.
    /// </summary>
    public interface IExposedPropertyTable
    {
    }
}

namespace UnityEngine.Playables
{
    public enum PlayState
    {
        Paused,
        Playing
    }

    public enum DirectorWrapMode
    {
        Hold,
        Loop,
        None
    }

    public enum DirectorUpdateMode
    {
        DSPClock,
        GameTime,
        UnscaledGameTime,
        Manual
    }

    /// <summary>
    /// Unity's FrameData also exposes members such as frameId, weight, seekOccurred, timeLooped and
    /// timeHeld. This stub keeps only these five, and callers setting them directly leave the rest
    /// at their defaults.
    /// </summary>
    public struct FrameData
    {
        public enum EvaluationType
        {
            Evaluate,
            Playback
        }

        internal float delta;
        internal float effectiveW;
        internal float speed;
        internal EvaluationType type;
        internal PlayState playState;

        public float deltaTime => delta;
        public float effectiveWeight => effectiveW;
        public float effectiveSpeed => speed;
        public EvaluationType evaluationType => type;
        public PlayState effectivePlayState => playState;
    }

    public interface IPlayableBehaviour
    {
        void OnGraphStart(Playable playable);
        void OnGraphStop(Playable playable);
        void OnPlayableCreate(Playable playable);
        void OnPlayableDestroy(Playable playable);
        void OnBehaviourPlay(Playable playable, FrameData info);
        void OnBehaviourPause(Playable playable, FrameData info);
        void PrepareFrame(Playable playable, FrameData info);
        void ProcessFrame(Playable playable, FrameData info, object playerData);
    }

    [Serializable]
    public abstract class PlayableBehaviour : IPlayableBehaviour, ICloneable
    {
        public virtual void OnGraphStart(Playable playable)
        {
        }

        public virtual void OnGraphStop(Playable playable)
        {
        }

        public virtual void OnPlayableCreate(Playable playable)
        {
        }

        public virtual void OnPlayableDestroy(Playable playable)
        {
        }

        public virtual void OnBehaviourPlay(Playable playable, FrameData info)
        {
        }

        public virtual void OnBehaviourPause(Playable playable, FrameData info)
        {
        }

        public virtual void PrepareFrame(Playable playable, FrameData info)
        {
        }

        public virtual void ProcessFrame(Playable playable, FrameData info, object playerData)
        {
        }

        public virtual object Clone()
        {
            return MemberwiseClone();
        }
    }

    public interface IPlayableAsset
    {
        Playable CreatePlayable(PlayableGraph graph, GameObject owner);
    }

    public abstract class PlayableAsset : ScriptableObject, IPlayableAsset
    {
        public abstract Playable CreatePlayable(PlayableGraph graph, GameObject owner);

        public virtual double duration => double.PositiveInfinity;
    }

    public interface INotification
    {
        PropertyName id { get; }
    }

    public interface INotificationReceiver
    {
        void OnNotify(Playable origin, INotification notification, object context);
    }

    // One playable of a graph.
    internal sealed class PlayableNode
    {
        internal GraphData Graph;
        internal IPlayableBehaviour Behaviour;
        internal readonly List<PlayableNode> Inputs = new List<PlayableNode>();
        internal readonly List<float> Weights = new List<float>();
        internal PlayableNode Output;
        internal double Time;
        internal double Duration = double.MaxValue;
        internal double Speed = 1;
        internal PlayState State = PlayState.Playing;
        // Set by a timeline, which gives the node its time each frame instead of letting it advance.
        internal bool Driven;
        // The track whose binding is the player data of this node and the nodes under it.
        internal Object Track;
        internal bool Destroyed;

        internal bool Valid => !Destroyed && !Graph.Destroyed;

        internal void SetInputCount(int count)
        {
            while (Inputs.Count < count)
            {
                Inputs.Add(null);
                Weights.Add(0f);
            }
            while (Inputs.Count > count)
            {
                Disconnect(Inputs.Count - 1);
                Inputs.RemoveAt(Inputs.Count - 1);
                Weights.RemoveAt(Weights.Count - 1);
            }
        }

        internal void Connect(int port, PlayableNode source, float weight)
        {
            SetInputCount(Math.Max(Inputs.Count, port + 1));
            Disconnect(port);
            source.Output?.Inputs.Remove(source);
            Inputs[port] = source;
            Weights[port] = weight;
            source.Output = this;
        }

        internal void Disconnect(int port)
        {
            if (Inputs[port] != null)
            {
                Inputs[port].Output = null;
                Inputs[port] = null;
            }
        }

        // Playing/paused; the behaviour hears of it when its graph is playing.
        internal void SetState(PlayState state, FrameData info)
        {
            if (State == state)
            {
                return;
            }
            State = state;
            info.playState = state;
            if (Graph.Playing)
            {
                if (state == PlayState.Playing)
                {
                    GraphData.Call(() => Behaviour?.OnBehaviourPlay(new Playable(this), info));
                }
                else
                {
                    GraphData.Call(() => Behaviour?.OnBehaviourPause(new Playable(this), info));
                }
            }
        }

        internal float EffectiveWeight()
        {
            float w = 1f;
            for (PlayableNode n = this; n.Output != null; n = n.Output)
            {
                w *= n.Output.Weights[n.Output.Inputs.IndexOf(n)];
            }
            return w;
        }
    }

    internal sealed class GraphData
    {
        internal string Name;
        internal IExposedPropertyTable Resolver;
        internal Func<Object, object> Bindings;
        internal readonly List<PlayableNode> Nodes = new List<PlayableNode>();
        internal bool Started;
        internal bool Playing;
        internal bool Destroyed;

        // Behaviour callbacks are logged when they throw, as Unity does, and the graph goes on.
        internal static void Call(Action callback)
        {
            try
            {
                callback();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        internal PlayableNode[] Live()
        {
            return Nodes.FindAll(n => !n.Destroyed).ToArray();
        }

        internal FrameData InfoFor(PlayableNode node)
        {
            return new FrameData { effectiveW = node.EffectiveWeight(), speed = (float)node.Speed, playState = Playing ? PlayState.Playing : PlayState.Paused };
        }

        internal void Play()
        {
            if (Playing || Destroyed)
            {
                return;
            }
            Playing = true;
            if (!Started)
            {
                Started = true;
                foreach (PlayableNode n in Live())
                {
                    Call(() => n.Behaviour?.OnGraphStart(new Playable(n)));
                }
            }
            foreach (PlayableNode n in Live())
            {
                if (Playing && n.State == PlayState.Playing && !n.Destroyed)
                {
                    FrameData info = InfoFor(n);
                    Call(() => n.Behaviour?.OnBehaviourPlay(new Playable(n), info));
                }
            }
        }

        internal void Pause()
        {
            if (!Playing)
            {
                return;
            }
            Playing = false;
            foreach (PlayableNode n in Live())
            {
                if (n.State == PlayState.Playing && !n.Destroyed)
                {
                    FrameData info = InfoFor(n);
                    Call(() => n.Behaviour?.OnBehaviourPause(new Playable(n), info));
                }
            }
        }

        internal void Stop()
        {
            Pause();
            if (Started)
            {
                Started = false;
                foreach (PlayableNode n in Live())
                {
                    Call(() => n.Behaviour?.OnGraphStop(new Playable(n)));
                }
            }
        }

        internal void Destroy()
        {
            if (Destroyed)
            {
                return;
            }
            Stop();
            foreach (PlayableNode n in Live())
            {
                Call(() => n.Behaviour?.OnPlayableDestroy(new Playable(n)));
                n.Destroyed = true;
            }
            Destroyed = true;
        }

        // One evaluation: PrepareFrame down from each root, then ProcessFrame up from the leaves, through
        // playing nodes only; nodes not driven by a timeline advance by deltaTime times their speed.
        internal void Evaluate(FrameData frame)
        {
            // Every live node with no output is evaluated here as a root, and its player data
            // starts as null. Unity evaluates a graph through its PlayableOutputs, so a playable
            // not reachable from an output gets no PrepareFrame or ProcessFrame there, while here
            // it does.
            foreach (PlayableNode root in Live())
            {
                if (root.Output == null)
                {
                    Prepare(root, frame, 1f, 1f);
                }
            }
            foreach (PlayableNode root in Live())
            {
                if (root.Output == null)
                {
                    Process(root, frame, 1f, 1f, null);
                }
            }
        }

        private void Prepare(PlayableNode node, FrameData frame, float effectiveWeight, float parentSpeed)
        {
            if (!node.Valid || node.State != PlayState.Playing)
            {
                return;
            }
            float speed = parentSpeed * (float)node.Speed;
            if (!node.Driven)
            {
                node.Time += frame.delta * speed;
            }
            FrameData info = Frame(frame, effectiveWeight, speed);
            Call(() => node.Behaviour?.PrepareFrame(new Playable(node), info));
            for (int i = 0; i < node.Inputs.Count; i++)
            {
                if (node.Inputs[i] != null)
                {
                    Prepare(node.Inputs[i], frame, effectiveWeight * node.Weights[i], speed);
                }
            }
        }

        private void Process(PlayableNode node, FrameData frame, float effectiveWeight, float parentSpeed, object playerData)
        {
            if (!node.Valid || node.State != PlayState.Playing)
            {
                return;
            }
            if (node.Track != null && Bindings != null)
            {
                playerData = Bindings(node.Track);
            }
            float speed = parentSpeed * (float)node.Speed;
            for (int i = 0; i < node.Inputs.Count; i++)
            {
                if (node.Inputs[i] != null)
                {
                    Process(node.Inputs[i], frame, effectiveWeight * node.Weights[i], speed, playerData);
                }
            }
            if (node.Valid)
            {
                FrameData info = Frame(frame, effectiveWeight, speed);
                Call(() => node.Behaviour?.ProcessFrame(new Playable(node), info, playerData));
            }
        }

        private static FrameData Frame(FrameData frame, float effectiveWeight, float speed)
        {
            frame.effectiveW = effectiveWeight;
            frame.speed = speed;
            frame.playState = PlayState.Playing;
            return frame;
        }
    }

    public struct PlayableHandle : IEquatable<PlayableHandle>
    {
        internal readonly PlayableNode node;

        internal PlayableHandle(PlayableNode node)
        {
            this.node = node;
        }

        public Type GetPlayableType() => node?.Behaviour != null ? typeof(ScriptPlayable<>).MakeGenericType(node.Behaviour.GetType()) : typeof(Playable);

        public bool Equals(PlayableHandle other) => ReferenceEquals(node, other.node);
        public override bool Equals(object o) => o is PlayableHandle other && Equals(other);
        public override int GetHashCode() => node != null ? node.GetHashCode() : 0;
    }

    public interface IPlayable
    {
        PlayableHandle GetHandle();
    }

    public struct Playable : IPlayable, IEquatable<Playable>
    {
        internal readonly PlayableNode node;

        internal Playable(PlayableNode node)
        {
            this.node = node;
        }

        public static Playable Null => default(Playable);

        public static Playable Create(PlayableGraph graph, int inputCount = 0)
        {
            return new Playable(graph.AddNode(null, inputCount));
        }

        public PlayableHandle GetHandle() => new PlayableHandle(node);

        public bool Equals(Playable other) => ReferenceEquals(node, other.node);
        public override bool Equals(object o) => o is Playable other && Equals(other);
        public override int GetHashCode() => node != null ? node.GetHashCode() : 0;
    }

    public struct ScriptPlayable<T> : IPlayable, IEquatable<ScriptPlayable<T>> where T : class, IPlayableBehaviour, new()
    {
        internal readonly PlayableNode node;

        internal ScriptPlayable(PlayableNode node)
        {
            this.node = node;
        }

        public static ScriptPlayable<T> Create(PlayableGraph graph, int inputCount = 0)
        {
            return Create(graph, null, inputCount);
        }

        // With a template, the behaviour is a copy of it (its fields copied), as each clip gets its own.
        public static ScriptPlayable<T> Create(PlayableGraph graph, T template, int inputCount = 0)
        {
            T behaviour = template == null ? new T() : template is ICloneable c ? (T)c.Clone() : (T)typeof(object).GetMethod("MemberwiseClone", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(template, null);
            PlayableNode node = graph.AddNode(behaviour, inputCount);
            GraphData.Call(() => behaviour.OnPlayableCreate(new Playable(node)));
            return new ScriptPlayable<T>(node);
        }

        public T GetBehaviour() => node?.Behaviour as T;

        public PlayableHandle GetHandle() => new PlayableHandle(node);

        public static implicit operator Playable(ScriptPlayable<T> playable) => new Playable(playable.node);

        public static explicit operator ScriptPlayable<T>(Playable playable)
        {
            if (playable.node != null && playable.node.Valid && !(playable.node.Behaviour is T))
            {
                throw new InvalidCastException($"Can't cast a {playable.GetHandle().GetPlayableType().Name} to ScriptPlayable<{typeof(T).Name}>.");
            }
            return new ScriptPlayable<T>(playable.node);
        }

        public bool Equals(ScriptPlayable<T> other) => ReferenceEquals(node, other.node);
        public override bool Equals(object o) => o is ScriptPlayable<T> other && Equals(other);
        public override int GetHashCode() => node != null ? node.GetHashCode() : 0;
    }

    public static class PlayableExtensions
    {
        private static PlayableNode Node<U>(U playable) where U : struct, IPlayable
        {
            PlayableNode node = playable.GetHandle().node;
            if (node == null || !node.Valid)
            {
                throw new InvalidOperationException("This playable is not valid.");
            }
            return node;
        }

        public static PlayableGraph GetGraph<U>(this U playable) where U : struct, IPlayable => new PlayableGraph(Node(playable).Graph);

        public static void Play<U>(this U playable) where U : struct, IPlayable
        {
            PlayableNode node = Node(playable);
            node.SetState(PlayState.Playing, node.Graph.InfoFor(node));
        }

        public static void SetSpeed<U>(this U playable, double value) where U : struct, IPlayable => Node(playable).Speed = value;

        public static double GetDuration<U>(this U playable) where U : struct, IPlayable => Node(playable).Duration;

        public static double GetTime<U>(this U playable) where U : struct, IPlayable => Node(playable).Time;

        public static int GetInputCount<U>(this U playable) where U : struct, IPlayable => Node(playable).Inputs.Count;

        public static Playable GetInput<U>(this U playable, int inputPort) where U : struct, IPlayable => new Playable(Node(playable).Inputs[inputPort]);

        public static float GetInputWeight<U>(this U playable, int inputIndex) where U : struct, IPlayable => Node(playable).Weights[inputIndex];
    }

    public struct PlayableGraph
    {
        internal readonly GraphData data;

        internal PlayableGraph(GraphData data)
        {
            this.data = data;
        }

        public static PlayableGraph Create(string name) => new PlayableGraph(new GraphData { Name = name });

        internal PlayableNode AddNode(IPlayableBehaviour behaviour, int inputCount)
        {
            if (!IsValid())
            {
                throw new InvalidOperationException("The PlayableGraph is not valid.");
            }
            PlayableNode node = new PlayableNode { Graph = data, Behaviour = behaviour };
            node.SetInputCount(inputCount);
            data.Nodes.Add(node);
            return node;
        }

        public bool IsValid() => data != null && !data.Destroyed;

        public IExposedPropertyTable GetResolver() => data?.Resolver;

        public Playable GetRootPlayable(int index) => new Playable(Array.FindAll(data.Live(), n => n.Output == null)[index]);

        /// <summary>
        /// This only marks the graph as playing and makes the start and play callbacks; it
        /// schedules no per-frame evaluation. In Unity, a played graph is evaluated every frame in
        /// its time update mode.
        /// </summary>
        public void Play() => data.Play();

        public void Destroy() => data?.Destroy();
    }
}
