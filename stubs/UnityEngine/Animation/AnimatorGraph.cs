// Stand-in for the animator controller asset made in Unity's editor: the states and transition rules that the
// start gives a RuntimeAnimatorController (clip, speed; conditions on parameters and exit times).
using System.Collections.Generic;

namespace UnityEngine.StandIn
{
    public enum AnimatorConditionMode
    {
        If,
        IfNot,
        Greater,
        Less,
        Equals,
        NotEqual
    }

    public sealed class AnimatorStateDef
    {
        public readonly string Name;
        public readonly AnimationClip Clip;
        public readonly float Speed;
        internal readonly int ShortNameHash;
        internal readonly int FullPathHash;

        internal AnimatorStateDef(string name, AnimationClip clip, float speed)
        {
            Name = name;
            Clip = clip;
            Speed = speed;
            ShortNameHash = Animator.StringToHash(name);
            FullPathHash = Animator.StringToHash("Base Layer." + name);
        }

        internal float Length
        {
            get { return Clip != null ? Clip.length : 0f; }
        }
    }

    public sealed class AnimatorTransitionDef
    {
        internal struct Condition
        {
            public int Parameter;
            public AnimatorConditionMode Mode;
            public float Threshold;
        }

        public readonly string From;
        public readonly string To;
        public bool HasExitTime;
        public float ExitTime = 1f;
        // A transition from any state never restarts the current state unless a trigger fires it.
        public bool CanTransitionToSelf = true;
        internal readonly List<Condition> Conditions = new List<Condition>();

        internal AnimatorTransitionDef(string from, string to)
        {
            From = from;
            To = to;
        }

        public AnimatorTransitionDef When(string parameter, AnimatorConditionMode mode = AnimatorConditionMode.If, float threshold = 0f)
        {
            Conditions.Add(new Condition { Parameter = Animator.StringToHash(parameter), Mode = mode, Threshold = threshold });
            return this;
        }
    }
}
