/*
 * Tweens this element's RectTransform to the indexed position in the assigned path, optionally
 * running a callback when the tween completes.
 */
using DG.Tweening;
using UnityEngine;

public class TweenUI : MonoBehaviour
{
    public TweenUIPath path;
    private RectTransform rect;
    
    private void Awake()
    {
        rect = GetComponent<RectTransform>();
    }
    public void TweenMove(int index, float time)
    {
        // Passing true snaps the moving position to whole-number values.
        rect.DOMove(path.Paths[index], time, true);
    }
    public void TweenMove(int index, float time, DG.Tweening.TweenCallback callBack)
    {
        rect.DOMove(path.Paths[index], time, true).OnComplete(callBack);
    }
}
