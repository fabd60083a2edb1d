/*
 * Calls MovePlatform on the referenced platform each time the Observer base notifies it under the
 * default mask.
 */
using Sirenix.OdinInspector;
using UnityEngine;

public class PlatformControllerObserver : Observer
{
    [FoldoutGroup("변수", ""), SerializeField]
    public PlatformController platformController;

    public override int ObserverMask => (int)ObserverType.Default;

    protected override void OnNotify()
    {
        base.OnNotify();

        platformController.MovePlatform();
    }
}
