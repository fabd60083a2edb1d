// Stand-in for FMOD Studio's handles (EventInstance, EventDescription, Bus) and their enums and structs:
// every call goes to the stand-in bank (FmodBank), which keeps the instances' state; no sound is made.
using System;
using FMODUnity.StandIn;

namespace FMOD.Studio
{
    public enum PLAYBACK_STATE
    {
        PLAYING,
        SUSTAINING,
        STOPPED,
        STARTING,
        STOPPING
    }

    public enum STOP_MODE
    {
        ALLOWFADEOUT,
        IMMEDIATE
    }

    [Flags]
    public enum EVENT_CALLBACK_TYPE : uint
    {
        CREATED = 0x00000001,
        DESTROYED = 0x00000002,
        STARTING = 0x00000004,
        STARTED = 0x00000008,
        RESTARTED = 0x00000010,
        STOPPED = 0x00000020,
        START_FAILED = 0x00000040,
        ALL = 0xFFFFFFFF
    }

    public delegate RESULT EVENT_CALLBACK(EVENT_CALLBACK_TYPE type, IntPtr _event, IntPtr parameters);

    public struct PARAMETER_ID
    {
        public uint data1;
        public uint data2;
    }

    public struct PARAMETER_DESCRIPTION
    {
        public string name;
        public PARAMETER_ID id;
    }

    public struct EventInstance
    {
        public IntPtr handle;

        public EventInstance(IntPtr ptr)
        {
            handle = ptr;
        }

        public void clearHandle()
        {
            handle = IntPtr.Zero;
        }

        public bool isValid()
        {
            return FmodBank.Instance(handle) != null;
        }

        public RESULT start()
        {
            return FmodBank.Run(handle, i => i.Start());
        }

        public RESULT stop(STOP_MODE mode)
        {
            return FmodBank.Run(handle, i => i.Stop(mode));
        }

        public RESULT release()
        {
            return FmodBank.Run(handle, i => i.released = true);
        }

        public RESULT getPlaybackState(out PLAYBACK_STATE state)
        {
            FmodInstance i = FmodBank.Instance(handle);
            state = i != null ? i.state : PLAYBACK_STATE.STOPPED;
            return i != null ? RESULT.OK : RESULT.ERR_INVALID_HANDLE;
        }

        public RESULT setPaused(bool paused)
        {
            return FmodBank.Run(handle, i => i.paused = paused);
        }

        public RESULT setVolume(float volume)
        {
            return FmodBank.Run(handle, i => i.volume = volume);
        }

        public RESULT getPaused(out bool paused)
        {
            FmodInstance i = FmodBank.Instance(handle);
            paused = i != null && i.paused;
            return i != null ? RESULT.OK : RESULT.ERR_INVALID_HANDLE;
        }

        /// <summary>
        /// The ignoreseekspeed argument is not used in this stub, whereas FMOD Studio uses it to
        /// set the value without the parameter's seek speed.
        /// </summary>
        public RESULT setParameterByName(string name, float value, bool ignoreseekspeed = false)
        {
            FmodInstance i = FmodBank.Instance(handle);
            return i == null ? RESULT.ERR_INVALID_HANDLE : i.SetParameter(i.ev.Find(name), value);
        }

        public RESULT setParameterByID(PARAMETER_ID id, float value, bool ignoreseekspeed = false)
        {
            FmodInstance i = FmodBank.Instance(handle);
            return i == null ? RESULT.ERR_INVALID_HANDLE : i.SetParameter(i.ev.Find(id), value);
        }

        public RESULT getParameterByName(string name, out float value)
        {
            return getParameterByName(name, out value, out _);
        }

        public RESULT getParameterByName(string name, out float value, out float finalvalue)
        {
            value = finalvalue = 0f;
            FmodInstance i = FmodBank.Instance(handle);
            if (i == null)
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            int index = i.ev.Find(name);
            if (index < 0)
            {
                return RESULT.ERR_EVENT_NOTFOUND;
            }
            // In this stub finalvalue is the same as value, while FMOD Studio gives there the
            // value after automation and modulation.
            value = finalvalue = i.values[index];
            return RESULT.OK;
        }

        public RESULT set3DAttributes(ATTRIBUTES_3D attributes)
        {
            return FmodBank.Run(handle, i => i.attributes = attributes);
        }

        public RESULT setTimelinePosition(int position)
        {
            return FmodBank.Run(handle, i => i.position = position / 1000f);
        }

        public RESULT setUserData(IntPtr userdata)
        {
            return FmodBank.Run(handle, i => i.userData = userdata);
        }

        public RESULT getUserData(out IntPtr userdata)
        {
            FmodInstance i = FmodBank.Instance(handle);
            userdata = i != null ? i.userData : IntPtr.Zero;
            return i != null ? RESULT.OK : RESULT.ERR_INVALID_HANDLE;
        }

        public RESULT setCallback(EVENT_CALLBACK callback, EVENT_CALLBACK_TYPE callbackmask = EVENT_CALLBACK_TYPE.ALL)
        {
            return FmodBank.Run(handle, i =>
            {
                i.callback = callback;
                i.callbackMask = callbackmask;
            });
        }

        public RESULT getDescription(out EventDescription description)
        {
            FmodInstance i = FmodBank.Instance(handle);
            description = new EventDescription(i != null ? i.ev.handle : IntPtr.Zero);
            return i != null ? RESULT.OK : RESULT.ERR_INVALID_HANDLE;
        }
    }

    public struct EventDescription
    {
        public IntPtr handle;

        public EventDescription(IntPtr ptr)
        {
            handle = ptr;
        }

        public RESULT getID(out GUID id)
        {
            FmodEvent e = FmodBank.Event(handle);
            id = e != null ? e.guid : default(GUID);
            return e != null ? RESULT.OK : RESULT.ERR_INVALID_HANDLE;
        }

        public RESULT getLength(out int length)
        {
            FmodEvent e = FmodBank.Event(handle);
            length = e != null ? (int)Math.Round(e.length * 1000f) : 0;
            return e != null ? RESULT.OK : RESULT.ERR_INVALID_HANDLE;
        }

        /// <summary>
        /// Gives the fixed range 1 to 20 for any event in this stub, unlike FMOD Studio, which
        /// gives the min and max distance set for the event.
        /// </summary>
        public RESULT getMinMaxDistance(out float min, out float max)
        {
            FmodEvent e = FmodBank.Event(handle);
            min = e != null ? 1f : 0f;
            max = e != null ? 20f : 0f;
            return e != null ? RESULT.OK : RESULT.ERR_INVALID_HANDLE;
        }

        public RESULT getParameterDescriptionCount(out int count)
        {
            FmodEvent e = FmodBank.Event(handle);
            count = e != null ? e.parameters.Length : 0;
            return e != null ? RESULT.OK : RESULT.ERR_INVALID_HANDLE;
        }

        public RESULT getParameterDescriptionByIndex(int index, out PARAMETER_DESCRIPTION parameter)
        {
            FmodEvent e = FmodBank.Event(handle);
            parameter = default(PARAMETER_DESCRIPTION);
            if (e == null)
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            if (index < 0 || index >= e.parameters.Length)
            {
                return RESULT.ERR_INVALID_PARAM;
            }
            parameter = e.parameters[index];
            return RESULT.OK;
        }

        public RESULT getParameterDescriptionByName(string name, out PARAMETER_DESCRIPTION parameter)
        {
            FmodEvent e = FmodBank.Event(handle);
            parameter = default(PARAMETER_DESCRIPTION);
            if (e == null)
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            int index = e.Find(name);
            if (index < 0)
            {
                return RESULT.ERR_EVENT_NOTFOUND;
            }
            parameter = e.parameters[index];
            return RESULT.OK;
        }
    }

    public struct Bus
    {
        internal string path;

        public RESULT setVolume(float volume)
        {
            if (path == null)
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            FmodBank.busVolumes[path] = volume;
            return RESULT.OK;
        }

        // A bus never set plays at full volume.
        public RESULT getVolume(out float volume)
        {
            volume = 1f;
            if (path == null)
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            if (FmodBank.busVolumes.TryGetValue(path, out float set))
            {
                volume = set;
            }
            return RESULT.OK;
        }
    }
}
