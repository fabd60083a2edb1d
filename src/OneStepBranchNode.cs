/*
 * A branch node that runs the branch named by the blackboard's BranchTrigger and consumes the
 * trigger, or the default branch when no trigger matches. It drives the selected branch every
 * frame until that branch leaves Running, then chooses again while this node is still Running.
 * With no match and no default branch, the node pauses itself and returns.
 */
using System.Collections;

public class OneStepBranchNode : BranchNode
{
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
        Blackboard blackboard = Blackboard;

        // The loop continues only while something else keeps this node Running; with a default
        // branch it keeps choosing a branch again.
        while (State == BTNodeState.Running)
        {
            string branchTrigger = blackboard.BranchTrigger;

            NodeBT selectedBranch;

            if (!string.IsNullOrEmpty(branchTrigger) && branches.ContainsKey(branchTrigger))
            {
                // The trigger is cleared once it is used, so each trigger selects a branch only
                // once.
                selectedBranch = branches[branchTrigger];
                blackboard.ClearBranchTrigger();
            }
            else
            {
                if (defaultBranch == null)
                {
                    // Leaves the update here so this node stays in the Pause state.
                    Pause();
                    yield break;
                }
                selectedBranch = defaultBranch;
            }

            PrintLog("Selected Branch: " + selectedBranch.Label);

            while (true)
            {
                yield return selectedBranch.UpdateBT();

                if (selectedBranch.State != BTNodeState.Running)
                {
                    branchTrigger = blackboard.BranchTrigger;

                    if (selectedBranch.State != BTNodeState.Pause)
                    {
                        break;
                    }

                    // Pause is called on a branch already in Pause, which runs its OnPause again;
                    // for a SequencerNodeBt that moves its index one child further.
                    selectedBranch.Pause();
                    break;
                }

                yield return MyWaitForUpdate.Get();
            }
        }

        Success();
    }
}
