// Stand-in for FMOD Studio's loaded banks and its update: the start registers each event (path, GUID, length,
// parameter names); instances get handles and keep their playback state, parameters, user data and callback.
// Each frame (unscaled time) STARTING becomes PLAYING, an event with a length stops by itself at its end (length
// 0 loops until stopped), a fade-out stop ends, queued callbacks fire, and released stopped instances go away.
using System;
using System.Collections.Generic;
using FMOD;
using FMOD.Studio;
using UnityEngine;
using UnityEngine.StandIn;

namespace FMODUnity.StandIn
{
    public static class FmodBank
    {
        private static readonly Dictionary<IntPtr, FmodEvent> events = new Dictionary<IntPtr, FmodEvent>();
        private static readonly Dictionary<IntPtr, FmodInstance> instances = new Dictionary<IntPtr, FmodInstance>();
        internal static readonly Dictionary<string, float> busVolumes = new Dictionary<string, float>();
        private static long nextHandle = 1;

        // Registers an event of the bank (replacing one of the same path); lengthSeconds 0 means it loops until
        // stopped. Kept across a world reset, like the core's scene registry.
        public static EventReference Register(string path, Guid guid, float lengthSeconds, params string[] parameterNames)
        {
            foreach (FmodEvent old in new List<FmodEvent>(events.Values))
            {
                if (old.path == path)
                {
                    events.Remove(old.handle);
                }
            }
            FmodEvent e = new FmodEvent { path = path, guid = new GUID(guid), length = lengthSeconds, handle = NewHandle() };
            e.parameters = new PARAMETER_DESCRIPTION[parameterNames.Length];
            for (int i = 0; i < parameterNames.Length; i++)
            {
                e.parameters[i] = new PARAMETER_DESCRIPTION
                {
                    name = parameterNames[i],
                    id = new PARAMETER_ID { data1 = (uint)e.handle, data2 = (uint)i }
                };
            }
            events[e.handle] = e;
            return new EventReference { Guid = e.guid, Path = path };
        }

        public static void Clear()
        {
            events.Clear();
        }

        // How many instances of the event are starting or playing now.
        public static int PlayingCount(string path)
        {
            int count = 0;
            foreach (FmodInstance i in instances.Values)
            {
                if (i.ev.path == path && (i.state == PLAYBACK_STATE.STARTING || i.state == PLAYBACK_STATE.PLAYING))
                {
                    count++;
                }
            }
            return count;
        }

        // The event's instances that still exist (not released and stopped yet), oldest first.
        public static List<EventInstance> Instances(string path)
        {
            List<EventInstance> found = new List<EventInstance>();
            foreach (FmodInstance i in instances.Values)
            {
                if (i.ev.path == path)
                {
                    found.Add(new EventInstance(i.handle));
                }
            }
            return found;
        }

        internal static FmodEvent Find(GUID guid, string path)
        {
            foreach (FmodEvent e in events.Values)
            {
                if (guid.IsNull ? e.path == path : e.guid == guid)
                {
                    return e;
                }
            }
            return null;
        }

        internal static EventInstance Create(FmodEvent e)
        {
            FmodInstance i = new FmodInstance { ev = e, handle = NewHandle(), values = new float[e.parameters.Length] };
            instances[i.handle] = i;
            return new EventInstance(i.handle);
        }

        internal static FmodEvent Event(IntPtr handle)
        {
            return events.TryGetValue(handle, out FmodEvent e) ? e : null;
        }

        internal static FmodInstance Instance(IntPtr handle)
        {
            return instances.TryGetValue(handle, out FmodInstance i) ? i : null;
        }

        internal static RESULT Run(IntPtr handle, Action<FmodInstance> action)
        {
            FmodInstance i = Instance(handle);
            if (i == null)
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            action(i);
            return RESULT.OK;
        }

        private static IntPtr NewHandle()
        {
            return new IntPtr(nextHandle++);
        }

        [LoopHook(LoopPhase.Reset)]
        private static void Reset()
        {
            instances.Clear();
            busVolumes.Clear();
        }

        [LoopHook(LoopPhase.Update)]
        private static void Update()
        {
            float dt = Time.unscaledDeltaTime;
            foreach (FmodInstance i in new List<FmodInstance>(instances.Values))
            {
                i.Tick(dt);
                if (i.released && i.state == PLAYBACK_STATE.STOPPED)
                {
                    instances.Remove(i.handle);
                    i.Fire(EVENT_CALLBACK_TYPE.DESTROYED);
                }
            }
        }
    }

    internal sealed class FmodEvent
    {
        internal IntPtr handle;
        internal string path;
        internal GUID guid;
        internal float length;
        internal PARAMETER_DESCRIPTION[] parameters;

        internal int Find(string name)
        {
            return Array.FindIndex(parameters, p => string.Equals(p.name, name, StringComparison.OrdinalIgnoreCase));
        }

        internal int Find(PARAMETER_ID id)
        {
            return Array.FindIndex(parameters, p => p.id.data1 == id.data1 && p.id.data2 == id.data2);
        }
    }

    internal sealed class FmodInstance
    {
        internal IntPtr handle;
        internal FmodEvent ev;
        internal PLAYBACK_STATE state = PLAYBACK_STATE.STOPPED;
        internal bool paused;
        internal bool released;
        internal float volume = 1f;
        internal float position;
        internal float[] values;
        internal IntPtr userData;
        internal ATTRIBUTES_3D attributes;
        internal Transform attachedTo;
        internal EVENT_CALLBACK callback;
        internal EVENT_CALLBACK_TYPE callbackMask;
        private EVENT_CALLBACK_TYPE pending;

        internal void Start()
        {
            pending &= ~EVENT_CALLBACK_TYPE.STOPPED;
            pending |= state == PLAYBACK_STATE.STOPPED ? EVENT_CALLBACK_TYPE.STARTING : EVENT_CALLBACK_TYPE.RESTARTED;
            state = PLAYBACK_STATE.STARTING;
            position = 0f;
        }

        internal void Stop(STOP_MODE mode)
        {
            if (state == PLAYBACK_STATE.STOPPED)
            {
                return;
            }
            // A fade-out stop here always ends on the next update, whatever the event's fade. In
            // FMOD Studio the STOPPING state lasts as long as the event's fade-out.
            if (mode == STOP_MODE.ALLOWFADEOUT && state != PLAYBACK_STATE.STOPPING)
            {
                state = PLAYBACK_STATE.STOPPING;
                return;
            }
            state = PLAYBACK_STATE.STOPPED;
            pending |= EVENT_CALLBACK_TYPE.STOPPED;
        }

        internal RESULT SetParameter(int index, float value)
        {
            if (index < 0)
            {
                return RESULT.ERR_EVENT_NOTFOUND;
            }
            // The value is stored as given. FMOD Studio clamps a parameter value to the
            // parameter's range.
            values[index] = value;
            return RESULT.OK;
        }

        internal void Tick(float dt)
        {
            if (attachedTo != null)
            {
                attributes = RuntimeUtils.To3DAttributes(attachedTo.position);
            }
            Deliver(EVENT_CALLBACK_TYPE.STARTING);
            Deliver(EVENT_CALLBACK_TYPE.RESTARTED);
            if (state == PLAYBACK_STATE.STARTING)
            {
                state = PLAYBACK_STATE.PLAYING;
                Fire(EVENT_CALLBACK_TYPE.STARTED);
            }
            else if (state == PLAYBACK_STATE.PLAYING && !paused)
            {
                position += dt;
                if (ev.length > 0f && position >= ev.length)
                {
                    Stop(STOP_MODE.IMMEDIATE);
                }
            }
            else if (state == PLAYBACK_STATE.STOPPING)
            {
                Stop(STOP_MODE.IMMEDIATE);
            }
            Deliver(EVENT_CALLBACK_TYPE.STOPPED);
        }

        private void Deliver(EVENT_CALLBACK_TYPE type)
        {
            if ((pending & type) != 0)
            {
                pending &= ~type;
                Fire(type);
            }
        }

        internal void Fire(EVENT_CALLBACK_TYPE type)
        {
            if (callback == null || (callbackMask & type) == 0)
            {
                return;
            }
            try
            {
                callback(type, handle, IntPtr.Zero);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}
