using VelvaBex.SerializableDictionary;
using UnityEngine;

public abstract class BranchNode : NodeBT
{
    public NodeBT defaultBranch;

    public SerializableDictionary<string, NodeBT> branches = new SerializableDictionary<string, NodeBT>();

    /// <summary>
    /// The copy is cleared of branch links on purpose; whoever clones the tree has to connect the
    /// cloned children again.
    /// </summary>
    public override NodeBT Clone()
    {
        BranchNode branchNode = Instantiate(this);
        branchNode.branches.Clear();
        branchNode.defaultBranch = null;
        return branchNode;
    }

    /// <summary>
    /// Stops every branch, including the default branch, but does not run this node's own base
    /// Stop.
    /// </summary>
    public override void Stop()
    {
        foreach (NodeBT branch in branches.Values)
        {
            branch.Stop();
        }
        defaultBranch?.Stop();
    }
}
