// Stands in for the animator controllers made in Unity's editor: one state per animation the game fires by
// trigger, entered from any state when its trigger is set, each with a placeholder clip of its length: the
// player's and the common sword man's.
using UnityEngine;
using UnityEngine.StandIn;

namespace Start.Assets
{
    public static class Controllers
    {
        // Trigger, clip length in seconds, loops.
        private static readonly (string, float, bool)[] PlayerStates =
        {
            ("Idle", 1f, true), ("MoveReady", 0.25f, false), ("MoveBraking", 0.25f, false), ("Jump", 0.3f, false),
            ("Land", 0.2f, false), ("Attack", 0.4f, false), ("JumpAttack", 0.4f, false), ("Climb", 0.5f, true),
            ("ClimbUp", 0.5f, true), ("ClimbDown", 0.5f, true), ("ShurikenDash", 0.3f, false), ("Dash", 0.3f, false),
            ("AttackDash", 0.3f, false), ("Spawn", 0.5f, false), ("Throw", 0.3f, false), ("Sit", 0.5f, true),
            ("SitFinish", 0.3f, false), ("Dead", 1f, false), ("Falling", 0.5f, true), ("AirJump", 0.3f, false),
            ("DashToIdle", 0.2f, false), ("DashAttackPostIdle", 0.2f, false), ("DashAttackPostFalling", 0.2f, false),
            ("DashAttackReady", 0.2f, false), ("DashToRun", 0.2f, false), ("Estus", 1f, false), ("WallThrow", 0.3f, false),
            ("CeilingThrow", 0.3f, false), ("ClimbCeiling", 0.5f, true), ("StrongAttack", 0.6f, false),
            ("ClimbCorner", 0.3f, false), ("CombatIdle", 1f, true), ("CombatIdleToIdle", 0.3f, false),
            ("CombatIdleIntro", 0.3f, false), ("GetReward", 1f, false), ("MoveX", 0.6f, true)
        };

        // The common sword man: the states its patterns fire (idle, chase, the attack steps, back step, hit, death).
        private static readonly (string, float, bool)[] SwordManStates =
        {
            ("Idle", 1f, true), ("RunReady", 0.2f, false), ("Chase", 0.6f, true), ("AttackReady", 0.4f, false),
            ("AttackConfirm", 0.2f, false), ("Attack", 0.5f, false), ("AttackPost", 0.3f, false), ("BackStep", 0.4f, false),
            ("Hit", 0.3f, false), ("Dead", 0.5f, false)
        };

        public static RuntimeAnimatorController Player()
        {
            return Build("Player", PlayerStates);
        }

        public static RuntimeAnimatorController SwordMan()
        {
            return Build("SwordMan", SwordManStates);
        }

        internal static RuntimeAnimatorController Build(string name, (string, float, bool)[] states)
        {
            RuntimeAnimatorController controller = new RuntimeAnimatorController();
            controller.name = name;
            // Each state is named as the game's animations are ("Animation_Player_GetReward"), entered by its trigger.
            foreach ((string state, float length, bool loop) in states)
            {
                controller.AddState("Animation_" + name + "_" + state, name + "_" + state, length, 12f, loop);
                AnimatorTransitionDef t = controller.AddAnyStateTransition("Animation_" + name + "_" + state).When(state);
                t.CanTransitionToSelf = false;
            }
            controller.SetDefault("Animation_" + name + "_Idle");
            return controller;
        }
    }
}
