// Stand-in for the render pipeline's volume framework (UnityEngine.Rendering): volumes hold a profile and
// weight; a profile holds its override components; parameters hold a value and whether it overrides.
// Nothing is rendered, so no blending of volumes is worked out.
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    public class Volume : Behaviour
    {
        private VolumeProfile instanceProfile;

        public VolumeProfile sharedProfile { get; set; }
        public float weight { get; set; } = 1f;

        public VolumeProfile profile
        {
            // Returns sharedProfile itself when unset; the render pipeline makes and keeps a copy
            // on first read.
            get { return instanceProfile ?? sharedProfile; }
            set { instanceProfile = value; }
        }
    }

    public class VolumeProfile : ScriptableObject
    {
        public List<VolumeComponent> components = new List<VolumeComponent>();

        public bool TryGet<T>(out T component) where T : VolumeComponent
        {
            foreach (VolumeComponent c in components)
            {
                if (c is T t)
                {
                    component = t;
                    return true;
                }
            }
            component = null;
            return false;
        }

        public T Add<T>(bool overrides = false) where T : VolumeComponent
        {
            // Ignores overrides; the render pipeline applies it to every parameter and throws when
            // the type is already present.
            T component = CreateInstance<T>();
            component.active = true;
            components.Add(component);
            return component;
        }
    }

    public class VolumeComponent : ScriptableObject
    {
        public bool active = true;
    }

    public abstract class VolumeParameter
    {
        public bool overrideState;
    }

    public class VolumeParameter<T> : VolumeParameter
    {
        public T value;

        public VolumeParameter(T value, bool overrideState = false)
        {
            this.value = value;
            this.overrideState = overrideState;
        }

        public void Override(T x)
        {
            overrideState = true;
            value = x;
        }
    }

    public class ClampedFloatParameter : VolumeParameter<float>
    {
        public float min;
        public float max;

        public ClampedFloatParameter(float value, float min, float max, bool overrideState = false) : base(value, overrideState)
        {
            this.min = min;
            this.max = max;
        }
    }
}
