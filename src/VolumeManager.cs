using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Rendering;

/// <summary>
/// The post-processing volumes of the game. Two global volumes take turns: GlobalVolume shows the
/// current profile and SecondVolume the one before it, so a switch can blend from one to the other.
/// SlowTimeVolume and grayscaleMaterial are the multiple-throw effect; brightness goes to the
/// screen brightness material.
/// </summary>
public class VolumeManager : Singleton<VolumeManager>
{
    private static readonly int BrightnessID = Shader.PropertyToID("_Brightness");

    public Volume GlobalVolume;
    public Volume SecondVolume;
    public Volume SlowTimeVolume;
    public Material grayscaleMaterial;

    [SerializeField] private Material brightnessMaterial;

    private readonly Dictionary<Volume, Tween> weightTweens = new Dictionary<Volume, Tween>();

    /// <summary>
    /// The two global volumes swap roles: the new profile goes to GlobalVolume at full weight and the
    /// previous one stays on SecondVolume at no weight. A blend in progress on either is stopped.
    /// </summary>
    public void SwitchGlobalVolume(VolumeProfile profile)
    {
        if (SecondVolume == null)
        {
            GlobalVolume.profile = profile;
            return;
        }

        (GlobalVolume, SecondVolume) = (SecondVolume, GlobalVolume);
        KillWeightTween(GlobalVolume);
        KillWeightTween(SecondVolume);

        GlobalVolume.profile = profile;
        GlobalVolume.weight = 1f;
        SecondVolume.weight = 0f;
    }

    /// <summary>
    /// Blends the volume's weight to target over the given seconds of scaled time, replacing any
    /// blend already running on it.
    /// </summary>
    public void SetWeight(Volume volume, float target, float seconds)
    {
        KillWeightTween(volume);
        weightTweens[volume] = DOTween.To(() => volume.weight, x => volume.weight = x, target, seconds);
    }

    public void SetBrightness(float brightness)
    {
        if (brightnessMaterial == null)
        {
            return;
        }

        brightnessMaterial.SetFloat(BrightnessID, brightness);
    }

    private void KillWeightTween(Volume volume)
    {
        if (weightTweens.TryGetValue(volume, out var tween))
        {
            tween.Kill();
            weightTweens.Remove(volume);
        }
    }
}
