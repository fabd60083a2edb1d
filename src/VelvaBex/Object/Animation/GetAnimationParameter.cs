using UnityEngine;

namespace VelvaBex.Object.Animation
{
    /// <summary>
    /// Animator parameter IDs of the stage objects, hashed once; each name must match
    /// the parameter in the controller exactly.
    /// </summary>
    public static class GetAnimationParameter
    {
        public static readonly int Open = Animator.StringToHash("Open");
        public static readonly int Close = Animator.StringToHash("Close");
        public static readonly int Interact = Animator.StringToHash("Interact");
        public static readonly int InteractUiOn = Animator.StringToHash("InteractUiOn");
        public static readonly int InteractUiOff = Animator.StringToHash("InteractUiOff");
    }
}
