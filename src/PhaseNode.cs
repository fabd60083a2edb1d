/*
 * A composite node that runs the child matching the blackboard's phase and returns when that child
 * stops running or when the phase points to another child. Example: phase 1 selects child 0, and
 * phase 5 with three children selects child 2. The node succeeds when it ends, unless it has been
 * paused.
 */
using System.Collections;
using UnityEngine;

public class PhaseNode : CompositeNodeBt
{
    protected int currentBranchIndex { get; private set; }

    protected override void OnStart()
    {

    }

    protected override void OnStop()
    {
    }

    protected override void OnSuccess()
    {
    }

    protected override IEnumerator OnUpdate()
    {
        // Requires a phase of at least 1 and at least one child.
        currentBranchIndex = Mathf.Min(Blackboard.Phase, children.Count) - 1;

        NodeBT phaseNode = children[currentBranchIndex];

        PrintLog("Selected Branch: " + phaseNode.Label);

        while (State == BTNodeState.Running)
        {
            yield return phaseNode.UpdateBT();


            if (phaseNode.State != BTNodeState.Running)
            {
                if (phaseNode.State != BTNodeState.Pause)
                {
                    break;
                }

                phaseNode.Pause();
                break;
            }

            // The loop ends once the phase calls for another child.
            if (currentBranchIndex != Mathf.Min(Blackboard.Phase, children.Count) - 1)
            {
                break;
            }

            yield return MyWaitForUpdate.Get();
        }

        // A paused node stays paused so it can be resumed.
        if (State != BTNodeState.Pause)
        {
            Success();
        }
    }
}
