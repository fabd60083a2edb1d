/*
 * Timeline marker that carries a Command asset. Every instance reports the same fixed notification
 * id, so the id alone does not tell one signal from another.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

[System.Serializable]
public class InGameCommandSignal : Marker, INotification
{
    // 커맨드를 받는 시그널
    
    public PropertyName id => new PropertyName("InGameBindingCommandSignal");

    [Tooltip("실행할 커맨드 ScriptableObject를 여기에 할당합니다.")]
    public Command Command;
}
