// Stand-in for UnityEngine.Animator: plays the states of a RuntimeAnimatorController built by the start. States
// advance with the frame loop (after Update), parameters and triggers fire the controller's transitions
// instantly. One layer (0).
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine.StandIn;

namespace UnityEngine
{
    /// <summary>
    /// Each Animator joins a static list when constructed, and UpdateAll ticks that list in the
    /// PreLateUpdate phase. A tick first applies any state queued by Play, then advances stateTime
    /// by delta time × speed × the state's speed, then checks transitions. Parameters live in one
    /// map from hash to float, with bools stored as 1 or 0, and triggers are kept until a
    /// transition uses them. Calls made while the GameObject is inactive or an asset are ignored.
    /// </summary>
    public enum AnimatorUpdateMode
    {
        Normal,
        AnimatePhysics,
        UnscaledTime
    }

    public struct AnimatorStateInfo
    {
        private readonly int fullPath;
        private readonly int shortName;
        private readonly float normalized;
        private readonly float stateLength;
        private readonly float stateSpeed;

        internal AnimatorStateInfo(AnimatorStateDef state, float normalized)
        {
            fullPath = state.FullPathHash;
            shortName = state.ShortNameHash;
            this.normalized = normalized;
            stateSpeed = state.Speed;
            stateLength = state.Speed != 0f ? state.Length / Mathf.Abs(state.Speed) : state.Length;
        }

        public int shortNameHash => shortName;
        public float normalizedTime => normalized;
        public float length => stateLength;
        public float speed => stateSpeed;

        public bool IsName(string name)
        {
            int hash = Animator.StringToHash(name);
            return hash == fullPath || hash == shortName;
        }
    }

    public struct AnimatorClipInfo
    {
        private readonly AnimationClip animationClip;

        internal AnimatorClipInfo(AnimationClip clip)
        {
            animationClip = clip;
        }

        public AnimationClip clip => animationClip;
    }

    public class Animator : Behaviour
    {
        private static readonly List<Animator> live = new List<Animator>();
        private static readonly Dictionary<string, int> hashes = new Dictionary<string, int>();
        private static uint[] crcTable;

        private RuntimeAnimatorController controller;
        [NonSerialized] private AnimatorStateDef state;
        [NonSerialized] private float stateTime;
        [NonSerialized] private AnimatorStateDef pendingState;
        [NonSerialized] private float pendingNormalizedTime;
        [NonSerialized] private readonly Dictionary<int, float> values = new Dictionary<int, float>();
        [NonSerialized] private readonly List<int> triggers = new List<int>();
        [NonSerialized] private bool needsRebind = true;

        public Animator()
        {
            live.Add(this);
        }

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return controller; }
            set
            {
                controller = value;
                EnterState(value != null ? value.defaultState : null, 0f);
                pendingState = null;
            }
        }

        public float speed { get; set; } = 1f;
        public AnimatorUpdateMode updateMode { get; set; }

        public static int StringToHash(string name)
        {
            if (name == null)
            {
                return 0;
            }
            if (hashes.TryGetValue(name, out int cached))
            {
                return cached;
            }
            if (crcTable == null)
            {
                crcTable = new uint[256];
                for (uint n = 0; n < 256; n++)
                {
                    uint c = n;
                    for (int k = 0; k < 8; k++)
                    {
                        c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                    }
                    crcTable[n] = c;
                }
            }
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in Encoding.UTF8.GetBytes(name))
            {
                crc = crcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
            }
            int hash = (int)(crc ^ 0xFFFFFFFFu);
            hashes[name] = hash;
            return hash;
        }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            Play(StringToHash(stateName), layer, normalizedTime);
        }

        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            if (!Sync() || controller == null)
            {
                return;
            }
            AnimatorStateDef target = controller.FindState(stateNameHash);
            if (target == null)
            {
                Debug.LogWarning("Animator.GotoState: State could not be found (" + name + ")");
                return;
            }
            pendingState = target;
            pendingNormalizedTime = normalizedTime;
        }

        public void SetTrigger(string name) => SetTrigger(StringToHash(name));

        public void SetTrigger(int id)
        {
            if (Sync() && !triggers.Contains(id))
            {
                triggers.Add(id);
            }
        }

        public void ResetTrigger(int id)
        {
            triggers.Remove(id);
        }

        public void SetBool(int id, bool value) => SetValue(id, value ? 1f : 0f);
        public void SetFloat(int id, float value) => SetValue(id, value);
        public void SetInteger(int id, int value) => SetValue(id, value);

        /// <summary>
        /// Always false here, since state changes are instant; Unity reports true while a
        /// transition blends.
        /// </summary>
        public bool IsInTransition(int layerIndex)
        {
            return false;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            Sync();
            return state != null ? new AnimatorStateInfo(state, NormalizedTime) : default(AnimatorStateInfo);
        }

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            Sync();
            if (state == null || state.Clip == null)
            {
                return new AnimatorClipInfo[0];
            }
            return new[] { new AnimatorClipInfo(state.Clip) };
        }

        private float NormalizedTime
        {
            get
            {
                float len = state.Length;
                return len > 0f ? stateTime / len : (stateTime > 0f ? 1f : 0f);
            }
        }

        private void SetValue(int id, float value)
        {
            if (Sync())
            {
                values[id] = value;
            }
        }

        private float Value(int id)
        {
            return values.TryGetValue(id, out float v) ? v : 0f;
        }

        // A GameObject that is switched off and on again starts over from the default state with cleared parameters;
        // switching only the component off pauses it.
        private bool Sync()
        {
            if (!IsAlive(this) || gameObject == null || gameObject.isAsset || !gameObject.activeInHierarchy)
            {
                return false;
            }
            if (needsRebind)
            {
                needsRebind = false;
                values.Clear();
                triggers.Clear();
                pendingState = null;
                EnterState(controller != null ? controller.defaultState : null, 0f);
            }
            return true;
        }

        private void OnDisable()
        {
            if (gameObject == null || !gameObject.activeInHierarchy)
            {
                needsRebind = true;
            }
        }

        private void EnterState(AnimatorStateDef next, float normalizedTime)
        {
            if (next != null && state == next && float.IsNegativeInfinity(normalizedTime))
            {
                return;
            }
            state = next;
            float n = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
            stateTime = next != null ? n * next.Length : 0f;
        }

        private void Tick()
        {
            if (!Sync() || !enabled || controller == null)
            {
                return;
            }
            if (pendingState != null)
            {
                EnterState(pendingState, pendingNormalizedTime);
                pendingState = null;
            }
            if (state == null)
            {
                return;
            }
            // AnimatePhysics counts as Normal here, and the animator still ticks after Update;
            // Unity steps such an animator with the physics loop.
            float dt = updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
            stateTime = Mathf.Max(0f, stateTime + dt * speed * state.Speed);
            if (IsAlive(this) && state != null)
            {
                CheckTransitions();
            }
        }

        private void CheckTransitions()
        {
            foreach (AnimatorTransitionDef t in controller.transitions)
            {
                if (t.From == null && TryTransition(t))
                {
                    return;
                }
            }
            foreach (AnimatorTransitionDef t in controller.transitions)
            {
                if (t.From != null && t.From == state.Name && TryTransition(t))
                {
                    return;
                }
            }
        }

        private bool TryTransition(AnimatorTransitionDef t)
        {
            AnimatorStateDef target = controller.FindState(t.To);
            if (target == null || (!t.HasExitTime && t.Conditions.Count == 0))
            {
                return false;
            }
            if (t.HasExitTime && NormalizedTime < t.ExitTime)
            {
                return false;
            }
            bool usesTrigger = false;
            foreach (AnimatorTransitionDef.Condition c in t.Conditions)
            {
                float v = Value(c.Parameter);
                bool set = triggers.Contains(c.Parameter);
                bool ok;
                switch (c.Mode)
                {
                    case AnimatorConditionMode.If: ok = set || v != 0f; usesTrigger |= set; break;
                    case AnimatorConditionMode.IfNot: ok = !set && v == 0f; break;
                    case AnimatorConditionMode.Greater: ok = v > c.Threshold; break;
                    case AnimatorConditionMode.Less: ok = v < c.Threshold; break;
                    case AnimatorConditionMode.Equals: ok = v == c.Threshold; break;
                    default: ok = v != c.Threshold; break;
                }
                if (!ok)
                {
                    return false;
                }
            }
            // An any-state transition back into the current state fires here only when it may
            // transition to self and a set trigger met one of its If conditions; Unity re-enters
            // whenever the conditions hold, so there a bool condition restarts the state every
            // frame.
            if (t.From == null && target == state && !(t.CanTransitionToSelf && usesTrigger))
            {
                return false;
            }
            foreach (AnimatorTransitionDef.Condition c in t.Conditions)
            {
                if (c.Mode == AnimatorConditionMode.If)
                {
                    triggers.Remove(c.Parameter);
                }
            }
            EnterState(target, 0f);
            return true;
        }

        [LoopHook(LoopPhase.PreLateUpdate)]
        internal static void UpdateAll()
        {
            live.RemoveAll(a => !IsAlive(a));
            foreach (Animator a in live.ToArray())
            {
                a.Tick();
            }
        }

        [LoopHook(LoopPhase.Reset)]
        internal static void ResetAll()
        {
            live.Clear();
        }
    }
}
