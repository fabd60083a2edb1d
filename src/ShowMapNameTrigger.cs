/*
 * When something enters the trigger, waits until the game manager has a data manager, saves
 * mapName as the save trigger name, then after waitingTime seconds shows the map name and plays
 * the "ShowMapName" UI sound through the pooled FMOD player.
 */
using System.Collections;
using UnityEngine;

public class ShowMapNameTrigger : Trigger
{
    [SerializeField] private string mapName;
    [SerializeField] private float waitingTime = 1f;
    protected override void OnEnter(Collider2D collider2D)
    {
        base.OnEnter(collider2D);
        StartCoroutine(ShowMapNameRoutine());
    }

    private IEnumerator ShowMapNameRoutine()
    {
        // get save manager
        while (Singleton<GameManager>.Instance.DataManager == null)
        {
            yield return null;
        }
        Singleton<GameManager>.Instance.DataManager.OutGameData.SaveTriggerName = mapName;
        Singleton<GameManager>.Instance.DataManager.SaveOutGameData();
        // WaitForSeconds runs on scaled time, so this wait lasts longer while the time scale is
        // lowered and does not end while it is 0.
        yield return new WaitForSeconds(waitingTime);
        Singleton<GameManager>.Instance.DataManager.OutGameData.ShowMapName();
        
        FMODUnity.EventReference soundReference;
        Singleton<FmodSfxPool>.Instance.SoundProfile.UI.TryGetValue("ShowMapName", out soundReference);
        Singleton<FmodSfxPool>.Instance.Borrow(soundReference, transform).start();

    }
}
