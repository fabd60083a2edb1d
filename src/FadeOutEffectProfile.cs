/*
 * Asset, created from the Effect menu, that maps string keys to GameObjects for fade-out effects.
 */
using VelvaBex.SerializableDictionary;
using UnityEngine;

[CreateAssetMenu(fileName = "FadeOutEffectProfile", menuName = "Effect/FadeOutEffectProfile", order = 0)]
public class FadeOutEffectProfile : ScriptableObject
{
    public SerializableDictionary<string, GameObject> FadeoutAlphas = new SerializableDictionary<string, GameObject>();
}
