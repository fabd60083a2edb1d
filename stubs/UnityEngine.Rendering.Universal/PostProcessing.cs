// Stand-in for the URP post-processing overrides the game drives (UnityEngine.Rendering.Universal): they hold
// their parameters only.
using UnityEngine.Rendering;

namespace UnityEngine.Rendering.Universal
{
    public sealed class ChromaticAberration : VolumeComponent
    {
        public ClampedFloatParameter intensity = new ClampedFloatParameter(0f, 0f, 1f);
    }
}
