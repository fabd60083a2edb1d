/*
 * A behaviour tree asset. It finds each node's children by the node's kind, walks the tree depth
 * first from any node, and can make a runtime copy whose node list is rebuilt from that walk. A
 * copy is bound to one blackboard and reset as a whole.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

[CreateAssetMenu]
public class BehaviourTree : ScriptableObject
{
    /// <summary>
    /// The FormerlySerializedAs attributes let assets that saved the root under either listed name
    /// still load it into this field.
    /// </summary>
    [FormerlySerializedAs("btRootNodeNodeBt")][FormerlySerializedAs("rootNodeBt")] public RootNode rootNodeNode;
    public BehaviourTree()
    {
    }

    public NodeBT.BTNodeState treeState = NodeBT.BTNodeState.Running;
    public List<NodeBT> nodes = new();
    public Blackboard blackBoard;

    /// <summary>
    /// The kind checks are not exclusive, so a node matching several of them collects children from
    /// each. A composite, however, returns its own children list itself and drops whatever was
    /// collected before it, so a caller that changes that list changes the node.
    /// </summary>
    public List<NodeBT> GetChildren(NodeBT parent)
    {
        List<NodeBT> childrenList = new();


        if (parent is DecoratorNodeBt decoratorNodeBt && decoratorNodeBt.child != null)
        {
            childrenList.Add(decoratorNodeBt.child);
        }

        if(parent is RootNode rootNode && rootNode.child != null)
        {
            childrenList.Add(rootNode.child);
        }

        if (parent is BranchNode branchNode)
        {
            // Branch children come in the dictionary's value order, and the default branch is
            // added last.
            childrenList.AddRange(branchNode.branches.Values);
            if (branchNode.defaultBranch != null)
            {
                childrenList.Add(branchNode.defaultBranch);
            }
        }


        if (parent is CompositeNodeBt compositeNodeBt)
        {
            return compositeNodeBt.children;
        }

        return childrenList;
    }

    /// <summary>
    /// A pre-order, depth-first walk: the visitor sees a node before any of its children. A node
    /// that is null, or a destroyed Unity object, ends that path.
    /// </summary>
    public void Traverse(NodeBT _nodeBt, Action<NodeBT> visiter)
    {
        if (_nodeBt)
        {
            visiter.Invoke(_nodeBt);
            var children = GetChildren(_nodeBt);
            children.ForEach((n) => Traverse(n, visiter));
        }
    }

    /// <summary>
    /// Instantiate copies the asset, and the root is then cloned through NodeBT.Clone. The nodes
    /// list is rebuilt from a walk of the cloned root, so it holds exactly the nodes that can be
    /// reached from that root.
    /// </summary>
    public BehaviourTree Clone()
    {
        var tree = Instantiate(this);
        tree.rootNodeNode = tree.rootNodeNode.Clone() as RootNode;
        tree.nodes = new List<NodeBT>();
        Traverse(tree.rootNodeNode, (n) =>
        {
            tree.nodes.Add(n);
        });

        return tree;
    }

    /// <summary>
    /// Sets the tree's blackboard, then hands the same blackboard to every node that can be reached
    /// from the root.
    /// </summary>
    public void Bind(Blackboard blackboard)
    {
        blackBoard = blackboard;
        Traverse(rootNodeNode, node =>
        {
            node.Blackboard = blackboard;
        });
    }

    /// <summary>
    /// The root is stopped first, then every node in the list.
    /// </summary>
    public void ResetAll()
    {
        rootNodeNode.Stop();

        foreach (var node in nodes)
        {
            node.Stop();
        }
    }
}
