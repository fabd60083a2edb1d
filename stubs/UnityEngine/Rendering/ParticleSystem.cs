// Stand-in for UnityEngine.ParticleSystem: no particles are simulated or drawn, but a system keeps its clock:
// it plays when its object becomes active (playOnAwake), a non-looping one stops after its duration plus the
// particles' lifetime, and its stop action then runs (OnParticleSystemStopped is sent for Callback).
using System;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public enum ParticleSystemStopAction
    {
        None,
        Disable,
        Destroy,
        Callback
    }

    public class ParticleSystem : Component
    {
        public struct MinMaxCurve
        {
            public float constant;

            public MinMaxCurve(float constant)
            {
                this.constant = constant;
            }

            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        public struct MinMaxGradient
        {
            public Color color;

            public MinMaxGradient(Color color)
            {
                this.color = color;
            }

            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }

        public struct MainModule
        {
            private readonly ParticleSystem ps;

            internal MainModule(ParticleSystem ps)
            {
                this.ps = ps;
            }

            public MinMaxGradient startColor { get => ps.startColor; set => ps.startColor = value; }
            public float simulationSpeed { get => ps.simulationSpeed; set => ps.simulationSpeed = value; }
        }

        private static readonly List<ParticleSystem> live = new List<ParticleSystem>();
        [SerializeField] private float duration = 5f;
        [SerializeField] private bool loop = true;
        [SerializeField] private bool playOnAwake = true;
        [SerializeField] private MinMaxCurve startLifetime = 5f;
        [SerializeField] private MinMaxGradient startColor = Color.white;
        [SerializeField] private float simulationSpeed = 1f;
        [SerializeField] private bool useUnscaledTime;
        [SerializeField] private ParticleSystemStopAction stopAction;
        [NonSerialized] private bool emitting;
        [NonSerialized] private float time;
        [NonSerialized] private float stopTimer = -1f;

        public ParticleSystem()
        {
            live.Add(this);
        }

        public MainModule main => new MainModule(this);
        public float startRotation { get; set; }
        [field: NonSerialized] public bool isPlaying { get; private set; }

        /// <summary>
        /// Only this system starts; Unity's Play also starts child systems by default.
        /// </summary>
        public void Play()
        {
            isPlaying = true;
            emitting = true;
            time = 0f;
            stopTimer = -1f;
        }

        private void OnEnable()
        {
            if (playOnAwake)
            {
                Play();
            }
        }

        private void OnDisable()
        {
            isPlaying = false;
        }

        private void Tick()
        {
            if (!isPlaying || gameObject.isAsset || !gameObject.activeInHierarchy)
            {
                return;
            }
            float dt = (useUnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime) * simulationSpeed;
            time += dt;
            if (emitting && !loop && time >= duration)
            {
                emitting = false;
                stopTimer = time - duration;
            }
            else if (stopTimer >= 0f)
            {
                stopTimer += dt;
            }
            // No particles are tracked, so the system ends once a full constant start lifetime has
            // passed after emission stopped; Unity ends it when its last living particle dies.
            if (!emitting && stopTimer >= startLifetime.constant)
            {
                isPlaying = false;
                stopTimer = -1f;
                switch (stopAction)
                {
                    case ParticleSystemStopAction.Disable: gameObject.SetActive(false); break;
                    case ParticleSystemStopAction.Destroy: Destroy(gameObject); break;
                    case ParticleSystemStopAction.Callback: AnimationMessages.Send(gameObject, "OnParticleSystemStopped"); break;
                }
            }
        }

        [LoopHook(LoopPhase.PreLateUpdate)]
        internal static void UpdateAll()
        {
            live.RemoveAll(p => !IsAlive(p));
            foreach (ParticleSystem p in live.ToArray())
            {
                if (IsAlive(p))
                {
                    p.Tick();
                }
            }
        }

        [LoopHook(LoopPhase.Reset)]
        internal static void ResetAll()
        {
            live.Clear();
        }
    }
}
