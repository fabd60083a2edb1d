// Stand-in for FMOD's Unity integration (EventReference, RuntimeManager, RuntimeUtils, StudioEventEmitter):
// instances are made from the stand-in bank; an instance attached to a transform follows its position.
using System;
using FMOD;
using FMOD.Studio;
using FMODUnity.StandIn;
using UnityEngine;

namespace FMODUnity
{
    [Serializable]
    public struct EventReference
    {
        public GUID Guid;
        public string Path;

        public bool IsNull
        {
            get { return Guid.IsNull; }
        }

        public override string ToString()
        {
            return Guid + " (" + Path + ")";
        }
    }

    public static class RuntimeManager
    {
        public static EventInstance CreateInstance(EventReference eventReference)
        {
            return Create(FmodBank.Find(eventReference.Guid, eventReference.Path), eventReference.ToString());
        }

        public static EventInstance CreateInstance(string path)
        {
            return Create(FmodBank.Find(default(GUID), path), path);
        }

        public static void AttachInstanceToGameObject(EventInstance instance, Transform transform, bool nonRigidbodyVelocity = false)
        {
            // Only the position follows the transform here. nonRigidbodyVelocity is ignored and no
            // velocity is set, unlike FMOD's version.
            FmodBank.Run(instance.handle, i => i.attachedTo = transform);
        }

        public static void DetachInstanceFromGameObject(EventInstance instance)
        {
            FmodBank.Run(instance.handle, i => i.attachedTo = null);
        }

        public static Bus GetBus(string path)
        {
            return new Bus { path = path };
        }

        private static EventInstance Create(FmodEvent e, string name)
        {
            // A missing event gives a warning and an invalid instance here, where FMOD's
            // RuntimeManager.CreateInstance throws EventNotFoundException.
            if (e == null)
            {
                UnityEngine.Debug.LogWarning("[FMOD] Event not found: " + name);
                return default(EventInstance);
            }
            return FmodBank.Create(e);
        }
    }

    public static class RuntimeUtils
    {
        public static ATTRIBUTES_3D To3DAttributes(Vector3 pos)
        {
            return new ATTRIBUTES_3D
            {
                position = new VECTOR { x = pos.x, y = pos.y, z = pos.z },
                forward = new VECTOR { z = 1f },
                up = new VECTOR { y = 1f }
            };
        }
    }

    public class StudioEventEmitter : MonoBehaviour
    {
        public EventReference EventReference;
        public bool AllowFadeout = true;
        private EventInstance instance;

        public event Action OnPlay;

        public EventInstance EventInstance
        {
            get { return instance; }
        }

        public void Play()
        {
            if (EventReference.IsNull)
            {
                return;
            }
            bool oneShot = instance.getDescription(out EventDescription d) == RESULT.OK && d.getLength(out int length) == RESULT.OK && length > 0;
            if (oneShot || !instance.isValid())
            {
                instance.release();
                instance = RuntimeManager.CreateInstance(EventReference);
                if (!instance.isValid())
                {
                    return;
                }
            }
            instance.set3DAttributes(RuntimeUtils.To3DAttributes(transform.position));
            RuntimeManager.AttachInstanceToGameObject(instance, transform);
            instance.start();
            OnPlay?.Invoke();
        }

        public void Stop()
        {
            if (!instance.isValid())
            {
                return;
            }
            instance.stop(AllowFadeout ? STOP_MODE.ALLOWFADEOUT : STOP_MODE.IMMEDIATE);
            instance.release();
            if (!AllowFadeout)
            {
                instance.clearHandle();
            }
        }

        private void OnDestroy()
        {
            RuntimeManager.DetachInstanceFromGameObject(instance);
            instance.stop(STOP_MODE.IMMEDIATE);
            instance.release();
        }
    }
}
