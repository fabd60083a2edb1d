using UnityEngine;
using UnityEngine.UIElements;

public class BehaviourTreeRunner : MonoBehaviour
{
    public BehaviourTree tree;
    public Blackboard blackboard;

    /// <summary>
    /// A debug document; its BTLogView, when it has one, shows what the running tree's nodes log.
    /// </summary>
    [SerializeField] private UIDocument logDocument;

    /// <summary>
    /// Order matters: the shared asset is cloned, the clone reset, then bound, then the root is set
    /// running before the update coroutine starts.
    /// </summary>
    private void Start()
    {
        tree = tree.Clone();
        tree.ResetAll();
        tree.Bind(blackboard);
        BTLogView logView = logDocument != null ? logDocument.rootVisualElement.Q<BTLogView>() : null;
        if (logView != null)
        {
            tree.Traverse(tree.rootNodeNode, node => node.OnLogPosted += logView.UpdateSelection);
        }
        tree.rootNodeNode.State = NodeBT.BTNodeState.Running;
        // The runner is registered with the game's coroutine manager before any coroutine is
        // started on it.
        Singleton<GameManager>.Instance.CustomCoroutineManager.Add(blackboard.Runner);
        blackboard.Runner.StartCoroutine(tree.rootNodeNode.UpdateBT());
    }

    /// <summary>
    /// Stops all coroutines before unregistering, so nothing keeps running on a runner the manager
    /// no longer holds.
    /// </summary>
    private void OnDisable()
    {
        tree.ResetAll();
        blackboard.Runner.StopAllCoroutines();
        Singleton<GameManager>.Instance.CustomCoroutineManager.Remove(blackboard.Runner);
    }

}
