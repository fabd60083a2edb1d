/*
 * Plays a looping steam sound on this object's transform once a player exists, and fades it out
 * when the player dies. Each enable starts a coroutine that waits one fixed-update step and then
 * until GameManager has a PlayerStateMachine. It then subscribes OnDead to the player's death
 * event and plays "SteamLoop" through FmodSfxPool as a stoppable sound.
 */
using System.Collections;
using UnityEngine;

public class SteamSoundPlayer : MonoBehaviour
{
    private void OnEnable()
    {
        StartCoroutine(PlaySound());
    }
    
    private IEnumerator PlaySound()
    {
        yield return new WaitForFixedUpdate();
        yield return new WaitUntil(() => Singleton<GameManager>.Instance.PlayerStateMachine != null);
        
        Singleton<GameManager>.Instance.PlayerStateMachine.Entity.onDead.AddListener(OnDead);
        
        Singleton<FmodSfxPool>.Instance.PlaySound("SteamLoop", transform, Singleton<FmodSfxPool>.Instance.SoundProfile.Object, true);
    }

    private void OnDead(DamageInfo arg0)
    {
        Singleton<FmodSfxPool>.Instance.ReturnStoppableSound(transform, FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
    }

    private void OnDisable()
    {
        // When the player exists on disable, the listener is removed so OnDead does not
        // fire for an inactive steam object.
        if (Singleton<GameManager>.Instance.PlayerStateMachine != null)
            Singleton<GameManager>.Instance.PlayerStateMachine.Entity.onDead.RemoveListener(OnDead);
    }
}
