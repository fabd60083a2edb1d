/*
 * Each field turns a parameter name into the integer ID that the Animator's setter and trigger
 * calls accept, so callers never hash a string per call. The fields are static readonly and are
 * filled when the class is first used, so they cannot serve as constants or switch case labels.
 */
using UnityEngine;

namespace VelvaBex.Elite.Animation
{
    /// <summary>
    /// Animator parameter IDs of the elite boss, hashed once; each name must match
    /// the parameter in the controller exactly.
    /// </summary>
    public static class GetAnimationParameter
    {
        /// <summary>
        /// StringToHash depends only on the string, so Idle and Hit here equal the same-named IDs
        /// in VelvaBex.Enemy.Animation. Both classes share one name, so a file importing both
        /// namespaces must qualify it.
        /// </summary>
        public static readonly int Idle = Animator.StringToHash("Idle");
        public static readonly int Hit = Animator.StringToHash("Hit");
        public static readonly int Flip = Animator.StringToHash("Flip");
        public static readonly int Reload = Animator.StringToHash("Reload");
        public static readonly int TeleportReady = Animator.StringToHash("TeleportReady");
        public static readonly int TeleportEnd = Animator.StringToHash("TeleportEnd");
        public static readonly int AirShot = Animator.StringToHash("AirShot");
        public static readonly int SideShot = Animator.StringToHash("SideShot");
        public static readonly int HoleShot = Animator.StringToHash("HoleShot");
        public static readonly int AimShot = Animator.StringToHash("AimShot");
        public static readonly int GroundShot = Animator.StringToHash("GroundShot");
        public static readonly int ShotReady = Animator.StringToHash("ShotReady");
        public static readonly int ShotConfirm = Animator.StringToHash("ShotConfirm");
        public static readonly int Shot = Animator.StringToHash("Shot");
        public static readonly int ShotPost = Animator.StringToHash("ShotPost");
        public static readonly int StunStart = Animator.StringToHash("StunStart");
        public static readonly int Stun = Animator.StringToHash("Stun");
        public static readonly int StunEnd = Animator.StringToHash("StunEnd");
    }
}
