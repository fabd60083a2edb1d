// Stand-in for UnityEngine.AnimationClip and RuntimeAnimatorController: clips hold their timing; a controller
// holds the states and transitions that the start describes (see AnimatorGraph.cs).
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
    /// <summary>
    /// Clips carry only a name, length, frame rate and loop flag; the controller keeps the state
    /// and transition lists that Animator reads, and animationClips lists each state's clip once.
    /// </summary>
    public class AnimationClip : Object
    {
        public AnimationClip()
        {
        }

        public AnimationClip(string name, float length, float frameRate = 12f, bool isLooping = false)
        {
            this.name = name;
            this.length = length;
            this.frameRate = frameRate;
            this.isLooping = isLooping;
        }

        /// <summary>
        /// Settable here, unlike Unity, where AnimationClip.length is read-only.
        /// </summary>
        public float length { get; set; }
        public float frameRate { get; set; } = 12f;
        public bool isLooping { get; set; }
    }

    public class RuntimeAnimatorController : Object
    {
        internal readonly List<AnimatorStateDef> states = new List<AnimatorStateDef>();
        internal readonly List<AnimatorTransitionDef> transitions = new List<AnimatorTransitionDef>();
        internal AnimatorStateDef defaultState;

        public AnimationClip[] animationClips
        {
            get
            {
                List<AnimationClip> clips = new List<AnimationClip>();
                foreach (AnimatorStateDef s in states)
                {
                    if (s.Clip != null && !clips.Contains(s.Clip))
                    {
                        clips.Add(s.Clip);
                    }
                }
                return clips.ToArray();
            }
        }

        // Builder used by the start. The first state added is the default one until SetDefault names another.
        public AnimatorStateDef AddState(string stateName, AnimationClip clip, float speed = 1f)
        {
            AnimatorStateDef s = new AnimatorStateDef(stateName, clip, speed);
            states.Add(s);
            if (defaultState == null)
            {
                defaultState = s;
            }
            return s;
        }

        public AnimatorStateDef AddState(string stateName, string clipName, float length, float frameRate = 12f, bool loop = false)
        {
            return AddState(stateName, new AnimationClip(clipName ?? stateName, length, frameRate, loop));
        }

        public void SetDefault(string stateName)
        {
            defaultState = FindState(stateName);
        }

        // from == null: a transition from any state.
        public AnimatorTransitionDef AddTransition(string from, string to)
        {
            AnimatorTransitionDef t = new AnimatorTransitionDef(from, to);
            transitions.Add(t);
            return t;
        }

        public AnimatorTransitionDef AddAnyStateTransition(string to)
        {
            return AddTransition(null, to);
        }

        internal AnimatorStateDef FindState(string stateName)
        {
            foreach (AnimatorStateDef s in states)
            {
                if (s.Name == stateName)
                {
                    return s;
                }
            }
            return null;
        }

        internal AnimatorStateDef FindState(int hash)
        {
            foreach (AnimatorStateDef s in states)
            {
                if (s.ShortNameHash == hash || s.FullPathHash == hash)
                {
                    return s;
                }
            }
            return null;
        }
    }
}
