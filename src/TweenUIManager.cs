/*
 * Moves two groups of TweenUI elements together: each call sends the same index to every element
 * in its group, with a 0.3 s duration.
 */
using UnityEngine;

public class TweenUIManager : MonoBehaviour
{
    private void OnEnable()
    {

    }

    [SerializeField]
    private TweenUI[] tweenUIs;
    [SerializeField] 
    private TweenUI[] ScreenCutUIs;
    public void MoveSkillUI(int index)
    {
        for (int i = 0; i < tweenUIs.Length; i++)
        {
            tweenUIs[i].TweenMove(index, 0.3f);
        }
    }

    public void MoveScreenCutUIs(int index)
    {
        for (int i = 0; i < ScreenCutUIs.Length; i++)
        {
            ScreenCutUIs[i].TweenMove(index, 0.3f);
        }
    }
}
