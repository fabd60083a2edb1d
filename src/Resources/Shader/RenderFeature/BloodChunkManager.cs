/*
 * Declares an empty class that holds no state and defines no behavior.
 */
using UnityEngine;

namespace Resources.Shader.RenderFeature
{
    public class BloodChunkManager
    {
        
    }
}
