/*
 * Holds the authored objects of one scene sequence and switches them on and off when GameManager
 * streams the sequence in or out. Activation and deactivation run as one shared, replaceable
 * coroutine that touches at most ten objects per frame across all lists. CheckEnemyCulling
 * activates and deactivates enemies against a rectangle and returns the in-range ones in a reused
 * list. Start bootstraps the persistent game scene when a scene is played without a GameManager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameSequenceManager : MonoBehaviour
{
    [FoldoutGroup("씬 루트 정보", "[인게임 정보]")][SerializeField] private SceneRoot currentSceneRoot;
    [FoldoutGroup("씬 루트 정보", "[인게임 정보]")][SerializeField] private TileMapPathManager tileMapPathManager;
    [FoldoutGroup("씬 오브젝트 정보", "[인게임 정보]")][SerializeField] private List<EnemyInGameEntity> enemyStateMachines = new List<EnemyInGameEntity>();
    [FoldoutGroup("씬 오브젝트 정보", "[인게임 정보]")][SerializeField] private List<Trigger> triggers;
    [FoldoutGroup("씬 오브젝트 정보", "[인게임 정보]")][SerializeField] private List<Door> doors;
    [FoldoutGroup("씬 오브젝트 정보", "[인게임 정보]")][SerializeField] private List<InGameEntity> entities;
    [FoldoutGroup("씬 오브젝트 정보", "[인게임 정보]")][SerializeField] private List<SpawnManager> spawnManagers;
    [FoldoutGroup("씬 오브젝트 정보", "[인게임 정보]")][SerializeField] private List<SaveAndLoadMonoBehavior> saveAndLoadMonoBehaviors;
    [FoldoutGroup("씬 오브젝트 정보", "[인게임 정보]")][SerializeField] private List<PlatformController> platformControllers;

    public SceneRoot CurrentSceneRoot => currentSceneRoot;
    public TileMapPathManager TileMapPathManager => tileMapPathManager;
    public List<EnemyInGameEntity> EnemyStateMachines => enemyStateMachines;
    
    /// <summary>
    /// Returned by CheckEnemyCulling and cleared on every call, so callers must use or copy the
    /// result before the next call.
    /// </summary>
    private List<Enemy.StateMachine.EnemyStateMachine> _cachedEnemyList = new();

    private System.Collections.IEnumerator Start()
    {
        if (GameManager.Instance == null)
        {
            // When no GameManager exists, the persistent scene is loaded additively. The code
            // waits for the load and for any scene transition, then initializes the GameManager
            // with this sequence.
            var persistableGameScene = Eflatun.SceneReference.SceneReference
                .FromScenePath("Assets/Scenes/Programming/PersistableGameScene.unity");
            
            var initScene = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(persistableGameScene.BuildIndex,
                UnityEngine.SceneManagement.LoadSceneMode.Additive);
            
            while (!initScene.isDone) yield return null;
            while (GameManager.Instance.SceneTranslationManager.IsLoadingScene) yield return null;
            yield return GameManager.Instance.InitGameManager(this);
        }

        if (currentSceneRoot != null && currentSceneRoot.PlayMode == PlayMode.MenuMode)
        {
            // Waits for the end of the frame before forcing UI controls on for a menu scene.
            yield return new UnityEngine.WaitForEndOfFrame();
            EnableMenuUIInput();
        }
    }

    private void EnableMenuUIInput()
    {
        var uiInputManager = UnityEngine.Object.FindObjectOfType<UIInputManager>();
        if (uiInputManager != null)
        {
            uiInputManager.ForceEnableUIControls();
        }
    }

    /// <summary>
    /// Registers every authored list with the DataManager. MoveScene clears that list, so this has
    /// to be called again for each new scene.
    /// </summary>
    public void AddDataPersistence()
    {
        foreach (var trigger in triggers) GameManager.Instance.DataManager.AddPersistenceData(trigger);
        foreach (var door in doors) GameManager.Instance.DataManager.AddPersistenceData(door);
        foreach (var entity in entities) GameManager.Instance.DataManager.AddPersistenceData(entity);
        foreach (var entity in enemyStateMachines) GameManager.Instance.DataManager.AddPersistenceData(entity);
        foreach (var spawnManager in spawnManagers) GameManager.Instance.DataManager.AddPersistenceData(spawnManager);
        foreach (var save in saveAndLoadMonoBehaviors) GameManager.Instance.DataManager.AddPersistenceData(save);
        foreach (var platform in platformControllers) GameManager.Instance.DataManager.AddPersistenceData(platform);
    }

    public void OnNewGameSequenceReplace()
    {
        TileMapPathManager.gameObject.SetActive(true);
        CurrentSceneRoot.SetActive(true);
        
        // Activation and deactivation share one coroutine field, so a new request cancels the
        // other one partway through.
        if (_activationCoroutine != null)
        {
            StopCoroutine(_activationCoroutine);
        }
        _activationCoroutine = StartCoroutine(ProcessActivation());
    }

    private Coroutine _activationCoroutine;

    private IEnumerator ProcessActivation()
    {
        int count = 0;
        // The count is not reset between lists, so the budget spans all of them. Example: with 12
        // triggers and 3 doors, it yields after the 10th trigger, and the last 2 triggers and 3
        // doors follow in the next frame.
        int frameBudgetCount = 10; // 한 프레임에 처리할 최대 수 (조절 가능)

        foreach (var trigger in triggers)
        {
            GameManager.Instance.AddTrigger(trigger);
            // Triggers are enabled only when IsFirstActivated is set, but every trigger is
            // registered with GameManager.
            if (trigger.IsFirstActivated) trigger.gameObject.SetActive(true);
            else trigger.gameObject.SetActive(false);

            if (++count >= frameBudgetCount)
            {
                count = 0;
                yield return MyWaitForUpdate.Get();
            }
        }

        foreach (var door in doors)
        {
            door.gameObject.SetActive(true);
            if (++count >= frameBudgetCount)
            {
                count = 0;
                yield return MyWaitForUpdate.Get();
            }
        }

        foreach (var entity in entities)
        {
            GameManager.Instance.AddEntity(entity);
            // Entities are registered regardless, but enabled only when Spawnable.
            if (!entity.Spawnable) entity.gameObject.SetActive(false);
            else entity.gameObject.SetActive(true);

            if (++count >= frameBudgetCount)
            {
                count = 0;
                yield return MyWaitForUpdate.Get();
            }
        }

        foreach (var spawnManager in spawnManagers)
        {
            spawnManager.gameObject.SetActive(true);
            
            if (++count >= frameBudgetCount)
            {
                count = 0;
                yield return MyWaitForUpdate.Get();
            }
        }

        // Cleared at the end so the next request does not stop a finished coroutine.
        _activationCoroutine = null;
    }

    public void OnBeforeGameSequenceReplace()
    {
        TileMapPathManager.gameObject.SetActive(false);
        CurrentSceneRoot.SetActive(false);

        if (_activationCoroutine != null)
        {
            StopCoroutine(_activationCoroutine);
        }
        _activationCoroutine = StartCoroutine(ProcessDeactivation());
    }

    private IEnumerator ProcessDeactivation()
    {
        int count = 0;
        int frameBudgetCount = 10;

        foreach (var trigger in triggers)
        {
            trigger.gameObject.SetActive(false);
            GameManager.Instance.RemoveTrigger(trigger);

            if (++count >= frameBudgetCount)
            {
                count = 0;
                yield return MyWaitForUpdate.Get();
            }
        }

        foreach (var door in doors)
        {
            door.gameObject.SetActive(false);
            
            if (++count >= frameBudgetCount)
            {
                count = 0;
                yield return MyWaitForUpdate.Get();
            }
        }

        foreach (var entity in entities)
        {
            // Destroyed entities are not deactivated, but they are still passed to RemoveEntity,
            // which ignores null.
            if (entity != null) entity.gameObject.SetActive(false);
            GameManager.Instance.RemoveEntity(entity);
            
            if (++count >= frameBudgetCount)
            {
                count = 0;
                yield return MyWaitForUpdate.Get();
            }
        }

        foreach (var spawnManager in spawnManagers)
        {
            spawnManager.gameObject.SetActive(false);
            
            if (++count >= frameBudgetCount)
            {
                count = 0;
                yield return MyWaitForUpdate.Get();
            }
        }

        _activationCoroutine = null;
    }

    public List<Enemy.StateMachine.EnemyStateMachine> CheckEnemyCulling(Rect rect)
    {
        _cachedEnemyList.Clear();

        foreach (var enemy in EnemyStateMachines)
        {
            // Dead, unspawned, or state-machine-less enemies are skipped and left in whatever
            // active state they already have.
            if (enemy.IsDead || enemy.EnemyStateMachine is null || !enemy.EnemyStateMachine.IsSpawned) continue;

            bool isInside = rect.Contains(enemy.transform.position);
            bool isActive = enemy.gameObject.activeSelf;

            if (isInside) 
            {
                if (!isActive)
                {
                    // Initialize runs before the object is reactivated, so the enemy starts fresh
                    // each time it re-enters range.
                    enemy.EnemyStateMachine.Initialize();
                    enemy.gameObject.SetActive(true);
                }
                _cachedEnemyList.Add(enemy.EnemyStateMachine);
            }
            else
            {
                if (isActive)
                {
                    // Enemies outside the rectangle are deactivated but stay in the list for later
                    // passes.
                    enemy.gameObject.SetActive(false);
                }
            }
        }
        
        return _cachedEnemyList;
    }
}
