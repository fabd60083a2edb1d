/*
 * Caches Animator parameter IDs for the player's animations. Each field hashes a parameter name
 * once, when the class is first initialized, so callers can pass the int to Animator setters and
 * getters instead of hashing a string on every call. An ID only takes effect if its string matches
 * a parameter in the Animator Controller exactly.
 */
using UnityEngine;

namespace VelvaBex.Player.Animation
{
    /// <summary>
    /// Static and read-only, so every caller shares the same hashes and none can reassign them; the
    /// class holds no other state.
    /// </summary>
    public static class GetAnimationParameter
    {
        public static readonly int MoveReady = Animator.StringToHash("MoveReady");
        public static readonly int MoveBraking = Animator.StringToHash("MoveBraking");
        public static readonly int Idle = Animator.StringToHash("Idle");
        public static readonly int MoveX = Animator.StringToHash("MoveX");
        public static readonly int Jump = Animator.StringToHash("Jump");
        /// <summary>
        /// Land and IsLand below hash different strings, so they are separate parameters, and
        /// setting one leaves the other unchanged.
        /// </summary>
        public static readonly int Land = Animator.StringToHash("Land");
        public static readonly int Attack = Animator.StringToHash("Attack");
        public static readonly int JumpAttack = Animator.StringToHash("JumpAttack");
        /// <summary>
        /// AttackIndex is stored as a plain int ID like the rest; the hash does not record whether
        /// the parameter is an int, bool, float or trigger, which the controller decides.
        /// </summary>
        public static readonly int AttackIndex = Animator.StringToHash("AttackIndex");
        public static readonly int Climb = Animator.StringToHash("Climb");
        public static readonly int ClimbUp = Animator.StringToHash("ClimbUp");
        public static readonly int ClimbDown = Animator.StringToHash("ClimbDown");
        public static readonly int ShurikenDash = Animator.StringToHash("ShurikenDash");
        public static readonly int Dash = Animator.StringToHash("Dash");
        public static readonly int AttackDash = Animator.StringToHash("AttackDash");
        public static readonly int Spawn = Animator.StringToHash("Spawn");
        public static readonly int Throw = Animator.StringToHash("Throw");
        public static readonly int ThrowDirection = Animator.StringToHash("ThrowDirection");
        public static readonly int Sit = Animator.StringToHash("Sit");
        public static readonly int SitFinish = Animator.StringToHash("SitFinish");
        public static readonly int Hit = Animator.StringToHash("Hit");
        public static readonly int Dead = Animator.StringToHash("Dead");
        public static readonly int Falling = Animator.StringToHash("Falling");
        public static readonly int AirJump = Animator.StringToHash("AirJump");
        public static readonly int IsLand = Animator.StringToHash("IsLand");
        public static readonly int IsRun = Animator.StringToHash("IsRun");
        /// <summary>
        /// RunThrowDirection is a separate parameter from ThrowDirection, and writing one does not
        /// update the other.
        /// </summary>
        public static readonly int RunThrowDirection = Animator.StringToHash("RunThrowDirection");
        public static readonly int DashToIdle = Animator.StringToHash("DashToIdle");
        public static readonly int DashAttackPostIdle = Animator.StringToHash("DashAttackPostIdle");
        public static readonly int DashAttackPostFalling = Animator.StringToHash("DashAttackPostFalling");
        public static readonly int DashAttackReady = Animator.StringToHash("DashAttackReady");
        public static readonly int DashToRun = Animator.StringToHash("DashToRun");
        public static readonly int Estus = Animator.StringToHash("Estus");
        public static readonly int WallThrow = Animator.StringToHash("WallThrow");
        public static readonly int CeilingThrow = Animator.StringToHash("CeilingThrow");
        public static readonly int ClimbCeiling = Animator.StringToHash("ClimbCeiling");
        public static readonly int StrongAttack = Animator.StringToHash("StrongAttack");
        public static readonly int ClimbCorner = Animator.StringToHash("ClimbCorner");
        public static readonly int CombatIdle = Animator.StringToHash("CombatIdle");
        public static readonly int CombatIdleToIdle = Animator.StringToHash("CombatIdleToIdle");
        public static readonly int CombatIdleIntro = Animator.StringToHash("CombatIdleIntro");
        /// <summary>
        /// To add a parameter, add a field with the exact, case-sensitive name used in the
        /// controller; a misspelled name still hashes to a valid int but matches no parameter.
        /// </summary>
        public static readonly int GetReward = Animator.StringToHash("GetReward");
    }
}
