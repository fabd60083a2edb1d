/*
 * Blends global post-processing toward a new profile when the player enters. Start caches the
 * VolumeManager; OnEnter switches the profile, swaps the two volume weights, then fades them over
 * changeTime seconds.
 */
using Unity.Entities;
using UnityEngine;
using UnityEngine.Rendering;

public class VolumeTrigger : Trigger
{
    [Header("블랜딩 되는 총 시간(초)")]
    public float changeTime = 1f;
    
    [Header("변경될 프로필")] 
    public VolumeProfile profile;

    private VolumeManager volumeManager;
    
    private void Start()
    {
        volumeManager = Singleton<VolumeManager>.Instance;
    }
    
    protected override void OnEnter(Collider2D other)
    {
        if (other.gameObject.layer != VelvaBex.LayerMask.GetLayer.Player)
            return;

        if (profile == null)
            return;
        
        // An entry that happens before Start has run finds volumeManager null and is ignored.
        if (volumeManager == null)
            return;
        
        if (volumeManager.GlobalVolume.profile == profile)
            return;
        
        volumeManager.SwitchGlobalVolume(profile);
        Volume globalVolume = volumeManager.GlobalVolume;
        Volume secondVolume = volumeManager.SecondVolume;
        
        float secondWeight = volumeManager.SecondVolume.weight;
        float globalWeight = volumeManager.GlobalVolume.weight;
        
        // Each volume starts the blend from the other's former weight: for example, global 0.999
        // and second 0 become 0 and 0.999, then fade back to 0.999 and 0.
        globalVolume.weight = secondWeight;
        secondVolume.weight = globalWeight;
        
        volumeManager.SetWeight(volumeManager.GlobalVolume, 0.999f, changeTime);
        volumeManager.SetWeight(volumeManager.SecondVolume, 0f, changeTime);
    }
}
