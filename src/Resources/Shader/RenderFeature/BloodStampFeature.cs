/*
 * Declares an empty class with no fields, methods or behavior.
 */
namespace Resources.Shader.RenderFeature
{
    public class BloodStampFeature
    {
        
    }
}
