/*
 * Opens a door by playing OpenTimeline on the PlayableDirector once every enemy in the enemies
 * array has died. CloseDoor plays the closing timeline.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

public class Gate : MonoBehaviour
{
    public Enemy.StateMachine.EnemyStateMachine[] enemies;
    public PlayableDirector timeline;
    public TimelineAsset OpenTimeline;
    public TimelineAsset CloseTImeline;
    
    int CallBackIndex;
    private void Start()
    {
        if (enemies.Length > 0)
        {
            for (int i = 0; i < enemies.Length; i++)
            {
                enemies[i].Entity.onDead.AddListener(_ => CallBackDead());
            }
                // The counter starts at the enemy count and each onDead call lowers it by one.
                // With an empty array nothing subscribes, and the door never opens on its own.
                CallBackIndex = enemies.Length;

        }
    }

    private void CallBackDead()
    {
        CallBackIndex--;
        if (CallBackIndex <= 0)
        {
            OpenDoor();
        }
    
    }

    public void OpenDoor()
    {
        timeline.playableAsset = OpenTimeline;
        timeline.Play();
    }
    public void CloseDoor()
    {
        timeline.playableAsset = CloseTImeline;
        timeline.Play();
    }
}
