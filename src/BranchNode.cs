using VelvaBex.SerializableDictionary;
using UnityEngine;

public abstract class BranchNode : NodeBT
{
    public NodeBT defaultBranch;

    public SerializableDictionary<string, NodeBT> branches = new SerializableDictionary<string, NodeBT>();

    /// <summary>
    /// The copy holds clones of every branch, so running it leaves this node's branches as they are.
    /// </summary>
    public override NodeBT Clone()
    {
        BranchNode branchNode = Instantiate(this);
        branchNode.branches.Clear();
        foreach (var branch in branches)
        {
            branchNode.branches.Add(branch.Key, branch.Value.Clone());
        }
        branchNode.defaultBranch = defaultBranch?.Clone();
        return branchNode;
    }

    /// <summary>
    /// Stops every branch, including the default branch, then this node.
    /// </summary>
    public override void Stop()
    {
        foreach (NodeBT branch in branches.Values)
        {
            branch.Stop();
        }
        defaultBranch?.Stop();
        base.Stop();
    }
}
