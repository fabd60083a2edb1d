using VelvaBex.SerializableDictionary;
using UnityEngine;

[CreateAssetMenu(fileName = "EffectScriptableObject", menuName = "Effect/EffectScriptableObject", order = 4)]
// 이펙트 Prefab 스크립터블 오브젝트 입니다. 필요한 경우 추가해서 사용하시면 됩니다.
public class EffectProfil : ScriptableObject
{
    public SerializableDictionary<string, GameObject> Dic_Effect
        = new SerializableDictionary<string, GameObject>();
}
