/*
 * The top of the tree: it runs its child and waits a frame, again and again, until the blackboard
 * reports the boss as dead, and then succeeds.
 */
using System.Collections;
using UnityEngine;

public class RootNode : NodeBT
{
    public NodeBT child;

    public RootNode()
    {
        description = "삭제 금지";
    }

    protected override void OnStart()
    {
    }

    protected override void OnStop()
    {
        child.Stop();
    }

    protected override void OnSuccess()
    {
    }

    protected override IEnumerator OnUpdate()
    {
        while (!Blackboard.IsDead)
        {
            yield return child.UpdateBT();

            yield return MyWaitForUpdate.Get();
        }

        Success();
    }
    public override NodeBT Clone()
    {
        RootNode node = Instantiate(this);
        // The clone owns a clone of the child, so running it leaves the asset's child unchanged.
        node.child = child.Clone();
        return node;
    }
}
