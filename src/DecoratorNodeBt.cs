using UnityEngine;

public abstract class DecoratorNodeBt : NodeBT
{
    [HideInInspector]
    public NodeBT child;

    /// <summary>
    /// The clone holds a clone of the child.
    /// </summary>
    public override NodeBT Clone()
    {
        DecoratorNodeBt node = Instantiate(this);
        node.child = child.Clone();
        return node;
    }

    public override void Stop()
    {
        base.Stop();
        // Sets the child's state directly instead of calling child.Stop, so the child's OnStop
        // does not run here.
        child.State = BTNodeState.Stop;
    }
}
