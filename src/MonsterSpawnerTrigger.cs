/*
 * Starts a monster spawner when the player enters this trigger. The wait uses real time, so it
 * ignores the time scale. After spawnTerm seconds it calls the spawner, marks itself activated and
 * deactivates its object. The activated flag is saved and loaded under a key prefixed with this
 * object's ID.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(BoxCollider2D))]
public class MonsterSpawnerTrigger : Trigger
{
    [SerializeField] 
    private SpawnManager monsterSpawner;

    [SerializeField] 
    private float spawnTerm;
    
    private bool isActivated;
    void Start()
    {
        // When the spawner reports IsOnField at start, the trigger turns itself off and never
        // waits for the player.
        if (monsterSpawner.IsOnField)
        {
            gameObject.SetActive(false);
        }
    }

    protected override void OnPlayerEnter(PlayerStateMachine player)
    {
        base.OnPlayerEnter(player);

        if (!isActivated)
        {
            StartSpawn();
        }
    }

    void StartSpawn()
    {
        StartCoroutine(Spawn());
    }
    
    IEnumerator Spawn()
    {
        yield return new WaitForSecondsRealtime(spawnTerm);
        
        monsterSpawner.StartSpawn();
        isActivated = true;
        transform.gameObject.SetActive(false);
    }

    public override void LoadData(Dictionary<string, object> data)
    {
        if (data.TryGetValue(SaveKey("isActivated"), out var activeData))
        {
            isActivated = (bool)activeData;
        }
    }

    public override Dictionary<string, object> SaveData()
    {
        Dictionary<string, object> data = new Dictionary<string, object>();
        
        data.Add(SaveKey("isActivated"), isActivated);
        
        return data;
    }

    /// <summary>
    /// Example: an ID of "A1" gives the key "A1_isActivated".
    /// </summary>
    string SaveKey(string key) => $"{ID}_{key}";
}
