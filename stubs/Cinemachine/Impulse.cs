// Stand-in for Cinemachine impulses: sources record the impulses they generate with the impulse manager
// (position, velocity, time) where tests can read them; no camera shake is applied.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;

namespace Cinemachine
{
    [Serializable]
    public class CinemachineImpulseDefinition
    {
        public float m_ImpulseDuration = 0.2f;
    }

    public class CinemachineImpulseSource : MonoBehaviour
    {
        public CinemachineImpulseDefinition m_ImpulseDefinition = new CinemachineImpulseDefinition();
        public Vector3 m_DefaultVelocity = Vector3.down;

        public void GenerateImpulseAt(Vector3 position, Vector3 velocity)
        {
            CinemachineImpulseManager.Instance.Record(this, position, velocity);
        }

        public void GenerateImpulse(float force)
        {
            GenerateImpulseAt(transform.position, m_DefaultVelocity * force);
        }
    }

    public class CinemachineImpulseManager
    {
        public class ImpulseEvent
        {
            public CinemachineImpulseSource Source;
            public Vector3 Position;
            public Vector3 Velocity;
            public float StartTime;
            public float Duration;
        }

        private static CinemachineImpulseManager instance;

        public static CinemachineImpulseManager Instance => instance ?? (instance = new CinemachineImpulseManager());

        // Every impulse since the world started, and those since the last Clear.
        public readonly List<ImpulseEvent> Generated = new List<ImpulseEvent>();
        public readonly List<ImpulseEvent> Active = new List<ImpulseEvent>();

        internal void Record(CinemachineImpulseSource source, Vector3 position, Vector3 velocity)
        {
            ImpulseEvent e = new ImpulseEvent
            {
                Source = source,
                Position = position,
                Velocity = velocity,
                StartTime = Time.time,
                Duration = source.m_ImpulseDefinition.m_ImpulseDuration
            };
            Generated.Add(e);
            // Entries stay in Active past their Duration until Clear, while Cinemachine drops
            // expired impulses.
            Active.Add(e);
        }

        public void Clear()
        {
            Active.Clear();
        }

        [LoopHook(LoopPhase.Reset)]
        private static void ResetImpulses()
        {
            instance = null;
        }
    }
}
