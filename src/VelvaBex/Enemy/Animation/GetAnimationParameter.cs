/*
 * An ID carries no parameter type. The controller decides whether a name is a trigger, bool, float
 * or int, and the Animator call made with the ID must match that type. The IDs are computed when
 * the class is first touched and do not change afterwards.
 */
using UnityEngine;

namespace VelvaBex.Enemy.Animation
{
    /// <summary>
    /// Animator parameter IDs of the common enemies, hashed once; each name must match
    /// the parameter in the controller exactly.
    /// </summary>
    public static class GetAnimationParameter
    {
        /// <summary>
        /// The hash is never checked against the controller. If a parameter is renamed in the
        /// controller and its string here is left unchanged, the ID points at no parameter.
        /// </summary>
        public static readonly int Idle = Animator.StringToHash("Idle");
        public static readonly int MoveX = Animator.StringToHash("MoveX");
        public static readonly int RunReady = Animator.StringToHash("RunReady");
        public static readonly int Chase = Animator.StringToHash("Chase");
        public static readonly int Alarm = Animator.StringToHash("Alarm");
        public static readonly int AttackReady = Animator.StringToHash("AttackReady");
        public static readonly int AttackConfirm = Animator.StringToHash("AttackConfirm");
        public static readonly int Attack = Animator.StringToHash("Attack");
        public static readonly int AttackPost = Animator.StringToHash("AttackPost");
        public static readonly int AttackCancel = Animator.StringToHash("AttackCancel");
        public static readonly int Index = Animator.StringToHash("Index");
        public static readonly int BackStep = Animator.StringToHash("BackStep");
        public static readonly int Defence = Animator.StringToHash("Defence");
        public static readonly int Damaged = Animator.StringToHash("Damaged");
        public static readonly int Hit = Animator.StringToHash("Hit");
        public static readonly int FlipStart = Animator.StringToHash("FlipStart");
        public static readonly int FlipEnd = Animator.StringToHash("FlipEnd");
        public static readonly int Angle = Animator.StringToHash("Angle");
        public static readonly int Dead = Animator.StringToHash("Dead");
        public static readonly int ReTarget = Animator.StringToHash("ReTarget");
    }
}
