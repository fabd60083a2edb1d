/*
 * Respawns listed enemies at fixed positions after they die. Start hooks each listed enemy's death
 * event and the scene-change cleanup. CheckDieEnemy removes a dead enemy from the sequence manager
 * and persistence data and starts RespawnEnemy. RespawnEnemy waits waitTime real seconds,
 * instantiates the prefab matching the enemy's class, registers the new enemy the same way, and
 * fades it in over alphaTime while holding it Idle. Respawned objects are tracked so they can be
 * destroyed before the scene changes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using VelvaBex.SerializableDictionary;
using Enemy.StateMachine;

public class RepeatingMonsterSpawner : MonoBehaviour
{
        
		
	public float waitTime = 2f;
	public float alphaTime = 1f;
	 [SerializeField]
	 private Sprite hpBar;
	[SerializeField]
	private SerializableDictionary<EnemyType, GameObject> enemyPrefabDictionary = new SerializableDictionary<EnemyType, GameObject>();

	public List<EnemyData> enemyDataList = new List<EnemyData>();
	
	private List<GameObject> enemiesForCleanUp = new List<GameObject>();    

    private enum EnemyType
    {
        BombMan, BowMan, SwordMan, GunMan, SpikeMan, RifleMan
    }

    private void Start()
	{
		Singleton<GameManager>.Instance.SceneTranslationManager.OnBeforeSceneChanged.AddListener(OnBeforeSceneChanged);

        foreach (var enemyData in enemyDataList)
        {
			enemyData.stateMachine.Entity.onDeadCallback.AddListener(CheckDieEnemy);
            // Each enemy is marked as repeating and unloaded, the same flags RespawnEnemy sets on
            // its clones.
            enemyData.stateMachine.IsRepeated = true;
            enemyData.stateMachine.Entity.IsLoaded = false;
        }
    }

    private void OnBeforeSceneChanged(SceneRoot arg0)
    {
        foreach (var enemyObj in enemiesForCleanUp)
        {
            // Only clones made by RespawnEnemy are listed here; enemies placed in the scene are
            // not destroyed by this handler.
            Destroy(enemyObj);
        }
        enemiesForCleanUp.Clear();
    }

    private void CheckDieEnemy(EnemyInGameEntity inGameEntity)
    {
		for (int i = 0; i < enemyDataList.Count; i++)
		{
	    EnemyData enemyData = enemyDataList[i];
	    
    	    if (enemyData.stateMachine.Entity == inGameEntity)
    	    {
    	    	Singleton<GameManager>.Instance.CurrentGameSequenceManager.EnemyStateMachines.Remove(inGameEntity);
    	    	Singleton<GameManager>.Instance.DataManager.RemovePersistenceData(inGameEntity);
				inGameEntity.onDeadCallback.RemoveListener(CheckDieEnemy);
				StartCoroutine(RespawnEnemy(enemyData));	    		
				// The entry is dropped now and a new one is added by RespawnEnemy after the wait,
				// so for waitTime seconds the list holds nothing for that enemy.
				enemyDataList.Remove(enemyData);
    	    }
	    
		}
    }
    
	private IEnumerator RespawnEnemy(EnemyData _enemy)
	{
		yield return new WaitForSecondsRealtime(waitTime);
		
	// The prefab is chosen by the dead enemy's class through GetEnemyType, not by its stored
	// prefab field.
	enemyPrefabDictionary.TryGetValue(GetEnemyType(_enemy.stateMachine), out GameObject _prefab);
	
		GameObject obj = Instantiate(_prefab, _enemy.respawnPosition, Quaternion.identity);
    	enemiesForCleanUp.Add(obj);
    	
	obj.TryGetComponent<EnemyStateMachine>(out EnemyStateMachine stateMachine);
  
	enemyDataList.Add(new EnemyData
{
    prefab = _prefab,
    stateMachine = stateMachine,
    respawnPosition = _enemy.respawnPosition
});
	//     데이터 스크립트가 그대로 유지되어야 하기때문에 저장됬던 스크립트에 재할당.
    stateMachine.IsRepeated = true;
    stateMachine.Entity.IsLoaded = false;
   	stateMachine.Entity.onDeadCallback.AddListener(CheckDieEnemy);
    Singleton<GameManager>.Instance.CurrentGameSequenceManager.EnemyStateMachines.Add(stateMachine.Entity);
    
	if (stateMachine is Enemy.EnemyBowMan)
	{
    	Enemy.EnemyBowMan bowman = stateMachine.GetComponent<Enemy.EnemyBowMan>();
    	// Bow men are faded through the SpriteRenderer on their GFXObject; every other type uses
    	// the state machine's GFX.
    	SpriteRenderer render = bowman.GFXObject.GetComponent<SpriteRenderer>();
   
    	float timer = 0f;
    	render.color = new Color(1f, 1f, 1f, 0f);
    	while (timer < alphaTime)
    	{
        	
			// Idle is forced on every frame of the fade, so the clone stays Idle until the fade
			// ends; the fade uses scaled time, unlike the realtime wait before it.
			stateMachine.ChangeState(EnemyStateType.Idle);
        	render.color = new Color(1f, 1f, 1f, timer / alphaTime);

        	timer += Time.deltaTime;
        	yield return null;
		}
    	render.color = new Color(1f, 1f, 1f, 1f);
	}
	else
	{
    	
		float timer = 0f;
    	stateMachine.GFX.color = new Color(1f, 1f, 1f, 0f);
    	while (timer < alphaTime)
    	{
    		stateMachine.ChangeState(EnemyStateType.Idle);
        	stateMachine.GFX.color = new Color(1f, 1f, 1f, timer / alphaTime);
        	timer += Time.deltaTime;
        	yield return null;
    	}
    	stateMachine.GFX.color = Color.white;
	}



	}
	
	private EnemyType GetEnemyType(EnemyStateMachine _stateMachine)
	{
		// The switch has no default arm, so a state machine of any other type throws
		// SwitchExpressionException.
		return _stateMachine switch
		{
			Enemy.EnemyBowMan _ => EnemyType.BowMan,
			Enemy.EnemyBombMan _ => EnemyType.BombMan,
			Enemy.EnemySpikeMan _ => EnemyType.SpikeMan,
			Enemy.EnemyGunMan _ => EnemyType.GunMan,
			Enemy.EnemySwordMan _ => EnemyType.SwordMan,
			Enemy.EnemyRifleMan _ => EnemyType.RifleMan
		};
	}
}
