/*
 * Abstract base for behaviour-tree action nodes, adding nothing to NodeBT.
 */
using UnityEngine;

public abstract class ActionNodeBt : NodeBT
{
    protected ActionNodeBt() { }
}
