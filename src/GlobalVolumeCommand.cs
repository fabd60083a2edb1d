/*
 * Executing switches the global volume to the assigned VolumeProfile through the VolumeManager
 * singleton.
 */
using UnityEngine;
using UnityEngine.Rendering;

[CreateAssetMenu]
public class GlobalVolumeCommand : Command
{
    public VolumeProfile volume;
    public override void Execute<T>(T type)
    {
        Singleton<VolumeManager>.Instance.SwitchGlobalVolume(volume);
    }
}
