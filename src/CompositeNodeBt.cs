using System.Collections.Generic;

/// <summary>
/// A behaviour-tree node with any number of children.
/// </summary>
public abstract class CompositeNodeBt : NodeBT
{
    public List<NodeBT> children = new List<NodeBT>();
}
