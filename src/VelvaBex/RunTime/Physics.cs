using UnityEngine;

namespace VelvaBex.RunTime
{
    /// <summary>
    /// Movement maths shared by the bodies.
    /// </summary>
    public static class Physics
    {
        /// <summary>
        /// The x velocity at curve time t (0 to 1) between from and to: the curve's value at t is
        /// the share of the way from from to to.
        /// </summary>
        public static float EvaluateVelocityXWithCurve(float from, float to, float t, AnimationCurve curve)
        {
            return Mathf.LerpUnclamped(from, to, curve.Evaluate(t));
        }
    }
}
