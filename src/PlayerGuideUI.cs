/*
 * A UI Subject that passes observer notifications to its base implementation unchanged.
 */
using UnityEngine;

public class PlayerGuideUI : Subject
{
    [SerializeField] Animator anim;

    public override void NotifyObservers(ObserverType observerType)
    {
        base.NotifyObservers(observerType);
    }
}
