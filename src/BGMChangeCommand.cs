/*
 * A timeline command asset that, when executed, sends its three serialized name-to-value parameter
 * maps and one FMOD event reference to the BGMManager singleton: ambient parameters first, then
 * the BGM event with its parameters, then reverb. The generic argument is ignored.
 */
using FMODUnity;
using VelvaBex.SerializableDictionary;
using UnityEngine;

[CreateAssetMenu(fileName = "BGMChangeCommand", menuName = "ScriptableObj/Timeline/Commands/BGMChangeCommand", order = 1)]
public class BGMChangeCommand : Command
{
    [SerializeField] private SerializableDictionary<string, float> ambient = new();
    [SerializeField] private SerializableDictionary<string, float> reverb = new();
    [SerializeField] private SerializableDictionary<string, float> bgm = new();

    [SerializeField] private EventReference bgmEvent;

    public override void Execute<T>(T type)
    {
        Singleton<BGMManager>.Instance.ChangeAmbientParameter(ambient);
        Singleton<BGMManager>.Instance.ChangeBGMEvent(bgmEvent, bgm);
        Singleton<BGMManager>.Instance.ChangeReverbParameter(reverb);
    }
}
