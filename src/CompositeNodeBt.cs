using System.Collections.Generic;

/// <summary>
/// A behaviour-tree node with any number of children.
/// </summary>
public abstract class CompositeNodeBt : NodeBT
{
    public List<NodeBT> children = new List<NodeBT>();

    /// <summary>
    /// The clone holds clones of the children.
    /// </summary>
    public override NodeBT Clone()
    {
        CompositeNodeBt node = Instantiate(this);
        node.children = children.ConvertAll(child => child.Clone());
        return node;
    }
}
