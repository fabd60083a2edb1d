using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

/// <summary>
/// 키 설정 리셋 기능
/// 새로운 Input System과 호환
/// </summary>
public class ResetKeySettings : MonoSubject
{
    /// <summary>
    /// Every RebindActionUI subscribed to this subject resets its own binding; the reset bindings are
    /// saved, as a rebind's are.
    /// </summary>
    public void ResetKeySetting()
    {
        NotifyObservers(ObserverType.ResetKeySettings);
        Singleton<GameManager>.Instance.InputManager.SaveAllBindings();
    }

    /// <summary>
    /// Subscribers only redraw; no binding changes.
    /// </summary>
    public void UpdateKeySetting()
    {
        NotifyObservers(ObserverType.UpdateKeySettings);
    }

    private HashSet<InputBinding> inputBindings = new HashSet<InputBinding>();
    public HashSet<InputBinding> InputBindings => inputBindings;
}
