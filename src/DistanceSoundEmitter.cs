/*
 * FMOD event emitter that lowers a Distance_Volume parameter as the player moves away, refreshing
 * it on play and on every physics step.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class DistanceSoundEmitter : FMODUnity.StudioEventEmitter
{
    private const string DistanceParam = "Distance_Volume";
    public float maxDistance;

    private void Awake()
    {
        AllowFadeout = false;
        OnPlay += SetDistance;
        SetDistance();
    }

    private void FixedUpdate()
    {
        SetDistance();
    }
    private void SetDistance()
    {
        float distanceVolume;
        // Stops when the event instance cannot report this parameter.
        if (EventInstance.getParameterByName(DistanceParam,out var paramValue) != FMOD.RESULT.OK) return;  

        // With maxDistance 20 and the player 5 away, the ratio is 0.25 and the volume 0.75; beyond
        // 20 the ratio clamps to 1, giving 0.
        float distanceRatio = Mathf.Clamp01(Vector3.Distance(GameManager.Instance.PlayerStateMachine.transform.position, this.transform.position) / maxDistance); 
        distanceVolume = 1f - distanceRatio; 
                                                         
        EventInstance.setParameterByName(DistanceParam, distanceVolume);
    }


}
