/*
 * An attack state that hands Enter, Update, Exit and gizmo drawing to one PlayerAttackPattern
 * instance, which keeps combo data across entries.
 */
using System.Collections;
using UnityEngine;

[System.Serializable]
public class PlayerAttackState : PlayerState
{
    PlayerAttackPattern attackPattern = new PlayerAttackPattern();
    
    public override void Enter()
    {
        base.Enter();
        attackPattern.Enter(StateMachine, this);
    }

    public override IEnumerator Update()
    {
        yield return attackPattern.CheckPattern(StateMachine, this);
    }

    public override void HandleInput()
    {
        base.HandleInput();
        // Each input reopens the buffer for the current swing's InputBuffer seconds, which lets
        // CheckPattern chain the next swing.
        attackPattern.AttackInputBuffer = Time.time + attackPattern.AttackInfo.InputBuffer;
    }

    public override void Exit()
    {
        base.Exit();
        attackPattern.Exit(StateMachine, this);
    }

    public override void OnDrawGizmos()
    {
        base.OnDrawGizmos();
        attackPattern.DrawOnGizmos(StateMachine, this);
    }
}
