// Stand-in for Unity's player loop: the points of a frame at which the stand-in packages do their own work
// (input, physics, animators, tweens, directors, cameras...). The core's frame loop finds every static method
// marked [LoopHook] in this assembly and calls it at its phase, lower Order first.
using System;

namespace UnityEngine.StandIn
{
    public enum LoopPhase
    {
        /// <summary>A fresh world starts (a new run or a new test): drop all static state.</summary>
        Reset,
        /// <summary>Start of a frame, after Time is advanced and before any script runs: input, async loads, completions.</summary>
        EarlyUpdate,
        /// <summary>Each fixed step, after the scripts' FixedUpdate: physics simulation and its callbacks.</summary>
        FixedUpdate,
        /// <summary>After the scripts' Update and the coroutines resumed by it: tweens, timers.</summary>
        Update,
        /// <summary>Between Update and LateUpdate: animators and directors advance.</summary>
        PreLateUpdate,
        /// <summary>After the scripts' LateUpdate: camera brains.</summary>
        LateUpdate,
        /// <summary>End of the frame, before destroyed objects are removed.</summary>
        EndOfFrame
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class LoopHookAttribute : Attribute
    {
        public LoopPhase Phase { get; }
        public int Order { get; set; }

        public LoopHookAttribute(LoopPhase phase)
        {
            Phase = phase;
        }
    }
}
