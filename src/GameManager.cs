/*
 * Owns the game-wide sub-managers and the shared lookups from a transform to an enemy, entity or
 * trigger. OnEnable initializes the sub-managers and OnDisable releases some of them. Update
 * streams scene sequences in and out around the camera through CheckAndStreamScenes. The MoveScene
 * family writes the save data before handing the switch to SceneTranslationManager.
 * PlayModeSetting switches the player, cursor, time scale and music by mode, and the cursor state
 * is shared between HideMouse, ShowMouse and Update.
 */
using Eflatun.SceneReference;
using Enemy.StateMachine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using VelvaBex.RunTime;
using UnityEngine.SceneManagement;


public class GameManager : Singleton<GameManager>
{
    [FoldoutGroup("아웃게임 매니저", "")]
    public GameSettingManager GameSettingManager = new();
    [FoldoutGroup("UI 매니저", "")]
    public UIManager UIManager = new();
    [FoldoutGroup("씬 트렌지션 매니저", "")]
    public SceneTranslationManager SceneTranslationManager = new();
    [FoldoutGroup("타일맵 매니저", "")]
    public PathFindingManager PathFindingManager = new();
    [FoldoutGroup("다이얼로그 매니저", "")]
    public DialogueManager DialogueManager = new();
    [FoldoutGroup("인풋 매니저", "")]
    public InputManager InputManager = new();
    [FoldoutGroup("풀링 매니저", "")]
    public ObjectPoolingManager ObjectPoolingManager = new();
    [FoldoutGroup("GPU 로프 매니저", "")]
    public GPURopeManager GPURopeManager = new();
    [FoldoutGroup("물리 매니저", "")]
    public SimpleRigidbodyManager SimpleRigidbodyManager = new();
    [FoldoutGroup("에셋 로딩 매니저", "")]
    public AddressableSpriteAtlasManager AddressableSpriteAtlasManager = new();
    public TimeManager TimeManager { get; private set; } = new();
    public DataManager DataManager { get; private set; } = new();
    public CustomCoroutineManager CustomCoroutineManager { get; private set; } = new();
    public EnemyManager EnemyManager { get; private set; } = new();
    public EventBusManager EventBusManager { get; private set; } = new();
    public PlayMode PlayMode { get; private set; } = PlayMode.MenuMode;
    public GameSequenceManager CurrentGameSequenceManager { get; set; }
    public PlayerStateMachine PlayerStateMachine => playerStateMachine;

    [FoldoutGroup("래퍼런스", "[편집 관련]")][SerializeField] private PlayerStateMachine playerStateMachine;
    [FoldoutGroup("래퍼런스", "[편집 관련]")][SerializeField] private GameObject bossUIHolder;
    [FoldoutGroup("래퍼런스", "[편집 관련]")] public Volume GlobalVolume;
    [FoldoutGroup("래퍼런스", "[편집 관련]")][SerializeField] private Texture2D mouseCourse;
    [FoldoutGroup("래퍼런스", "[편집 관련]")][SerializeField] private Grid grid;
    /// <summary>
    /// Multipliers of the camera frustum extents, not world units; CheckAndStreamScenes scales the
    /// visible area by these to size the enemy culling rectangle.
    /// </summary>
    [FoldoutGroup("변수", "[편집 관련]")][SerializeField] private Vector2 enemyCullingSize = new(8f, 8);
    /// <summary>
    /// Multipliers for the tilemap streaming rectangle. This is larger than the enemy one, so scene
    /// roots load before their enemies come into range.
    /// </summary>
    [FoldoutGroup("변수", "[편집 관련]")][SerializeField] private Vector2 tileMapCullingSize = new(10f, 10);
    [FoldoutGroup("래퍼런스", "[편집 관련]")][SerializeField] private List<GameObject> GameModeObjects = new();
    [FoldoutGroup("변수", "[디버그 관련]")][SerializeField] private bool isDebugMode;
    [FoldoutGroup("타임어택 UI", "")] public TimeAttackTimerUI timerUI;
    
    public Camera MainCamera;
    /// <summary>
    /// CheckAndStreamScenes clears and refills this on every call, so it only holds enemies found
    /// in culling range by the last pass, including any added through AddEnemy in between.
    /// </summary>
    private Dictionary<Transform, EnemyStateMachine> enemyStateMachines = new();
    /// <summary>
    /// Keyed by transform so GetEntity can resolve a collider's transform, or its parent's, to an
    /// entity. Filled and emptied as sequences activate and deactivate.
    /// </summary>
    private Dictionary<Transform, InGameEntity> entities = new();
    private Dictionary<Transform, Trigger> triggers = new();
    private Rect tilemapCullingRect;
    private Rect enemyCullingRect;


    private void OnEnable()
    {
        // Each sub-manager is initialized in a fixed order, and several are given this
        // GameManager. Sprite atlas setup is the only coroutine here, so it may finish after
        // OnEnable returns.
        PathFindingManager.Initialize(this);
        EnemyManager.Initialize(this);
        GameSettingManager.Initialize();
        UIManager.Initialize(this);
        InputManager.Initialize(this);
        ObjectPoolingManager.Initialize(transform);
        DialogueManager.Initialize(this);
        GPURopeManager.Initialize();
        SimpleRigidbodyManager.Initialize(this);
        StartCoroutine(AddressableSpriteAtlasManager.Initialize());

        // The cursor hotspot is the texture centre; for a 32x32 texture it is (16, 16).
        var center = new Vector2(mouseCourse.width / 2f, mouseCourse.height / 2f);
        Cursor.SetCursor(mouseCourse, center, CursorMode.Auto);
        Cursor.lockState = CursorLockMode.Confined;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        DialogueManager.Release(this);
        InputManager?.UnregisterAll();
        GPURopeManager.Release();
        AddressableSpriteAtlasManager.Release();
    }

    public IEnumerator InitGameManager(GameSequenceManager gameSequenceManager)
    {
        // The scene name is recorded before the first scene is initialized, so it is already set
        // for whatever reads OutGameData during that load.
        DataManager.OutGameData.CurrentSceneName = gameSequenceManager.CurrentSceneRoot.SceneName;
        yield return SceneTranslationManager.InitializeFirstScene(gameSequenceManager);
    }

    public void FirstGameStarted(int savedFileIndex, bool isStoryMode)
    {
        // The chosen slot is loaded, stamped with the mode, start trigger and date, and saved.
        // MainMenu2MoveScene then loads the same slot again and reads the saved CurrentSceneName.
        DataManager.LoadOutGameData(savedFileIndex);
        DataManager.OutGameData.IsStoryMode = isStoryMode;
        DataManager.OutGameData.SaveTriggerName = "UI_SkyLand";
        DataManager.OutGameData.DataFileTime = DateTime.Now.ToString("yyyy-MM-dd");
        DataManager.SaveOutGameData();

        MainMenu2MoveScene(savedFileIndex);
        PlayerStateMachine.OnFirstGameStarted();
    }
    
    public void PlayModeSetting(PlayMode playMode)
    {
        PlayMode = playMode;
        // In-game UI is shown only in GameMode; every other mode hides it.
        if (PlayMode == PlayMode.GameMode) UIManager.SetActivateInGameUI(true);
        else UIManager.SetActivateInGameUI(false);

        switch (playMode)
        {
            case PlayMode.GameMode:
                PlayerStateMachine.gameObject.SetActive(true);
                ShowMouse();
                foreach (var obj in GameModeObjects) obj.SetActive(true);
                // Only GameMode restores the time scale to 1, so leaving PauseMode for any other
                // mode keeps time stopped.
                TimeManager.SetTimeScale(1);
                break;
            case PlayMode.CutSceneMode:
                HideMouse();
                PlayerStateMachine.gameObject.SetActive(false);
                foreach (var obj in GameModeObjects) obj.SetActive(false);
                break;
            case PlayMode.MenuMode:
                playerStateMachine.gameObject.SetActive(false);
                BGMManager.Instance.ResetAmbience();
                BGMManager.Instance.ResetReverb();
                BGMManager.Instance.BGMProfile.bgmInfo.TryGetValue("MainMenu", out var bgmEvent);
                BGMManager.Instance.ChangeBGMEvent(bgmEvent);
                break;
            case PlayMode.InGameCutSceneMode:
                HideMouse();
                break;
            case PlayMode.PauseMode:
                TimeManager.SetTimeScale(0);
                break;
        }
    }

    public void ReStartGame()
    {
        // A restart is ignored while a scene is loading.
        if (SceneTranslationManager.IsLoadingScene) return;

        TimeManager.ClearTimeObjects();
        DataManager.ClearPersistenceData();
        // The persistence list is reset to the player alone, so only the player's state carries
        // over the restart.
        DataManager.AddPersistenceData(playerStateMachine.Entity);
        // The player is reparented under this object before the scene root restarts, which keeps
        // it out of the hierarchy that is reloaded.
        PlayerStateMachine.transform.SetParent(transform);
        StartCoroutine(SceneTranslationManager.RestartScene(CurrentGameSequenceManager.CurrentSceneRoot));
    }

    public void ResetGameSetting()
    {
        // With isLoading true, every sequence counts as in range, so all of them are activated
        // before the in-game data is loaded.
        CheckAndStreamScenes(isLoading: true);
        DataManager.LoadInGameData();
    }

    private void Update()
    {
        // Each frame the hidden, locked cursor is enforced again while HideMouse is in effect, in
        // case something else changed it.
        if (shouldHideMouse)
        {
            if (Cursor.visible || Cursor.lockState != CursorLockMode.Locked)
            {
                Cursor.visible = false;
                Cursor.lockState = CursorLockMode.Locked;
            }
        }
        
        // Streaming is skipped while a scene loads, when no sequences are registered, and outside
        // GameMode and InGameCutSceneMode.
        if (SceneTranslationManager.IsLoadingScene || SceneTranslationManager.GameSequenceDictionary.Count == 0) return;
        if (PlayMode != PlayMode.GameMode && PlayMode != PlayMode.InGameCutSceneMode) return;
        
        CheckAndStreamScenes();
    }

    public void UpdateStreamScenes() => CheckAndStreamScenes();

    private void FixedUpdate()
    {
        GPURopeManager.FixedUpdate();
        SimpleRigidbodyManager.FixedUpdate();
    }

    public bool IsGameMode() => PlayMode == PlayMode.GameMode && !SceneTranslationManager.IsLoadingScene;

    private void OnRenderObject()
    {
    }

    private void LateUpdate()
    {
        CustomCoroutineManager.Update();
        GPURopeManager.Render();
    }
    

    /// <summary>
    /// Builds two camera-centred rectangles and activates each sequence whose tilemap bound
    /// overlaps the larger one. It hands the current sequence over when the player crosses into
    /// another bound, and deactivates sequences that are out of range and have no visible enemies.
    /// The enemy registry is rebuilt from each sequence's culling result.
    /// </summary>
    private void CheckAndStreamScenes(bool isLoading = false)
    {
        // Nothing streams while the main camera is inactive, and the cached rectangles keep their
        // old values.
        if (!MainCamera.gameObject.activeInHierarchy) return;
        var camera = MainCamera;
        // The camera is taken to sit at negative z looking towards z = 0, so the distance to that
        // plane is -z.
        var distance = -camera.transform.position.z;
        // Example: z = -10, fov 60 gives 10 * tan(30°) ≈ 5.77; at 16:9 aspect the width term is ≈
        // 10.26. With a tilemap size of (10, 10), the streaming rectangle is about 102.6 by 57.7,
        // centred on the camera.
        var frustumHeight = distance * Mathf.Tan(0.5f * camera.fieldOfView * Mathf.Deg2Rad);
        var frustumWidth = frustumHeight * camera.aspect;
        var center = camera.transform.position + camera.transform.forward * distance;
        var tilemapCullingWidth = tileMapCullingSize.x * frustumWidth;
        var tilemapCullingHeight = tileMapCullingSize.y * frustumHeight;
        var enemyCullingWidth = enemyCullingSize.x * frustumWidth;
        var enemyCullingHeight = enemyCullingSize.y * frustumHeight;
        tilemapCullingRect = new Rect(center.x - tilemapCullingWidth * 0.5f, center.y - tilemapCullingHeight * 0.5f, tilemapCullingWidth, tilemapCullingHeight);
        enemyCullingRect = new Rect(center.x - enemyCullingWidth * 0.5f, center.y - enemyCullingHeight * 0.5f, enemyCullingWidth, enemyCullingHeight);
        enemyStateMachines.Clear();
        
        foreach (var sequence in SceneTranslationManager.GameSequenceDictionary)
        {
            var isInside = sequence.Value.CurrentSceneRoot.SceneReferenceData.TileMapPathData.TileMapBound
                .IsOverlapping(tilemapCullingRect) || isLoading;
            if (isInside)
            {
                // The current sequence changes only when the player's collision centre is inside
                // this sequence's bound and outside the current one. In an overlap region the
                // existing current sequence is kept.
                if (sequence.Value.CurrentSceneRoot.SceneReferenceData.TileMapPathData.TileMapBound
                        .IsPointInside(playerStateMachine.Collision2D.GetCenter())
                    && !CurrentGameSequenceManager.CurrentSceneRoot.SceneReferenceData.TileMapPathData.TileMapBound
                        .IsPointInside(playerStateMachine.Collision2D.GetCenter()))
                    CurrentGameSequenceManager = sequence.Value;

                if (!sequence.Value.CurrentSceneRoot.IsActivate) sequence.Value.OnNewGameSequenceReplace();
            }

            var enemies = sequence.Value.CheckEnemyCulling(enemyCullingRect);
            // A sequence is deactivated only when it is out of range, still active, and none of
            // its enemies are inside the enemy rectangle.
            if (!isInside && sequence.Value.CurrentSceneRoot.IsActivate && enemies.Count == 0)
                sequence.Value.OnBeforeGameSequenceReplace();

            foreach (var enemy in enemies)
            {
                // Guards against the same transform being reported by more than one sequence.
                if (!enemyStateMachines.ContainsKey(enemy.transform))
                {
                    enemyStateMachines.Add(enemy.transform, enemy);
                }
            }
        }
    }


    public void MainMenuScene()
    {
        // Subscribers run before the main menu scene switch starts.
        OnBackToMainMenu?.Invoke();
        MoveScene(GameSettingManager.MainMenuScene);
    }

    public void MainMenu2MoveScene(int index)
    {
        DataManager.LoadOutGameData(index);
        // A slot with no saved scene name starts at the configured first game scene.
        if (String.IsNullOrEmpty(DataManager.OutGameData.CurrentSceneName))
        {
            MoveScene(GameSettingManager.FirstGameScene, isLoad: true);
        }
        else
        {
            MoveScene(DataManager.OutGameData.CurrentSceneName, isLoad: true);
        }
    }

    public void MoveScene2NextStage(SceneReferenceData sceneReferenceData, bool isLoad=false) => MoveScene2NextStage(sceneReferenceData.SceneReference.Name, isLoad);
    public void MoveScene2NextStage(string sceneName, bool isLoad=false)
    {
        // The previous scene and spawn point are kept, and the spawn point is zeroed for the new
        // scene. The data is saved before the switch starts.
        DataManager.OutGameData.BeforeSceneName = DataManager.OutGameData.CurrentSceneName;
        DataManager.OutGameData.BeforeSpawnPoint = DataManager.OutGameData.SpawnPoint;
        DataManager.OutGameData.CurrentSceneName = sceneName;
        DataManager.OutGameData.SpawnPoint = Vector3.zero;
        DataManager.SaveOutGameData();


        MoveScene(sceneName, false, isLoad);
    }

    public void MoveSceneStage()
    {
        DataManager.OutGameData.BeforeSceneName = DataManager.OutGameData.CurrentSceneName;
        DataManager.OutGameData.BeforeSpawnPoint = DataManager.OutGameData.SpawnPoint;
        // Moves to the saved stage scene and spawn point, keeping the previous ones the same way
        // MoveScene2NextStage does.
        DataManager.OutGameData.CurrentSceneName = DataManager.OutGameData.StageName;
        DataManager.OutGameData.SpawnPoint = DataManager.OutGameData.StageSpawnPoint;
        DataManager.SaveOutGameData();
    
        MoveScene(DataManager.OutGameData.StageName, isLoad: true);
    }

    public event Action OnBackToMainMenu;
    public void MoveScene(SceneReferenceData sceneReferenceData, bool skipTransition = false, bool isLoad=false) => MoveScene(sceneReferenceData.SceneReference.Name, skipTransition,isLoad);
    
    public void MoveScene(string sceneName, bool skipTransition = false, bool isLoad=false)
    {
        // The persistence list is reset to the player's entity, so sequences must register their
        // own data again after the switch.
        DataManager.ClearPersistenceData();
        DataManager.AddPersistenceData(playerStateMachine.Entity);

        if (!skipTransition)
            StartCoroutine(SceneTranslationManager.SwitchScene(sceneName,isLoad));
        else
            StartCoroutine(SceneTranslationManager.NonTransitionSwitchScene(sceneName));
    }

    private bool shouldHideMouse;
    private Coroutine showMouseCoroutine;
    
    public void HideMouse()
    {
        shouldHideMouse = true;
        // Cancels a pending ShowMouseAsync, so a later show cannot undo this hide.
        if (showMouseCoroutine != null)
        {
            StopCoroutine(showMouseCoroutine);
            showMouseCoroutine = null;
        }
        Cursor.visible = false;
        Cursor.lockState = CursorLockMode.Locked;
    }

    public void ShowMouse()
    {
        // Calls made while loading are dropped entirely; shouldHideMouse stays as it was.
        if (SceneTranslationManager.IsLoadingScene) return;
        
        shouldHideMouse = false;
        if (showMouseCoroutine != null)
        {
            StopCoroutine(showMouseCoroutine);
        }
        showMouseCoroutine = StartCoroutine(ShowMouseAsync());
    }

    private IEnumerator ShowMouseAsync()
    {
        while (SceneTranslationManager.IsLoadingScene)
        {
            yield return null;
        }
        
        // After loading ends, the cursor is shown and confined only when mouse and keyboard is the
        // current device; otherwise it is left hidden.
        if (InputManager.CurrentUsedDeviceType == InputDeviceType.MouseKeyboard)
        {
            Cursor.visible = true;
            Cursor.lockState = CursorLockMode.Confined;
        }
    }

    public EnemyStateMachine GetEnemy(Transform transform)
    {
        // Registered enemies that are inactive in the hierarchy are treated as absent.
        if (enemyStateMachines.ContainsKey(transform) && enemyStateMachines[transform].gameObject.activeInHierarchy)
        {
            return enemyStateMachines[transform];
        }

        return null;
    }

    public List<EnemyStateMachine> GetEnemies()
    {
        var enemies = new List<EnemyStateMachine>();
        GetEnemiesNonAlloc(enemies);
        return enemies;
    }
    
    public void GetEnemiesNonAlloc(List<EnemyStateMachine> results)
    {
        // The caller's list is cleared first. Destroyed entries (Unity null) and inactive enemies
        // are skipped.
        results.Clear();
        foreach (var enemy in enemyStateMachines)
        {
            if (enemy.Value == null) continue;
            if (enemy.Value.gameObject.activeInHierarchy)
            {
                results.Add(enemy.Value);
            }
        }
    }

    /// <summary>
    /// Counts every registered entry, including inactive ones that GetEnemies would skip.
    /// </summary>
    public bool EnemyEmpty() => enemyStateMachines.Count == 0;

    public InGameEntity GetEntity(Transform transform)
    {
        if (transform == null)
        {
            return null;
        }
        
        // Lookup order is player, then enemies, then registered entities, then the entity
        // registered on the direct parent. Only one parent level is checked.
        if (PlayerStateMachine.transform == transform)
        {
            return PlayerStateMachine.Entity;
        }
        
        if (enemyStateMachines.TryGetValue(transform, out var stateMachines))
        {
            return stateMachines.Entity;
        }
        
        if (entities.TryGetValue(transform, out var entity))
        {
            return entity;
        }
        
        if (transform.parent && entities.TryGetValue(transform.parent, out var parentEntity))
        {
            return parentEntity;
        }

        return null;
    }

    /// <summary>
    /// Returns null when the found entity is not a T.
    /// </summary>
    public T GetEntity<T>(Transform transform) where T : InGameEntity => GetEntity(transform) as T;

    public InGameEntity GetEntity(string ID)
    {
        // A linear scan that checks enemies before entities and the player, so on a duplicate ID
        // the first enemy match wins.
        foreach (var enemyStateMachine in enemyStateMachines.Values)
        {
            if (enemyStateMachine.Entity.ID == ID)
            {
                return enemyStateMachine.Entity;
            }
        }

        foreach (var entity in entities.Values)
        {
            if (entity.ID == ID)
            {
                return entity;
            }
        }

        if (PlayerStateMachine.Entity.ID == ID)
        {
            return PlayerStateMachine.Entity;
        }
        
        return null;
    }

    public void SetActiveBossUI(bool isActive)
    {
        bossUIHolder.gameObject.SetActive(isActive);
    }

    public Trigger GetTrigger(Transform transform)
    {
        if (triggers.ContainsKey(transform))
        {
            return triggers[transform];
        }

        return null;
    }

    public T GetBossUI<T>()
    {
        // Passing true includes components on inactive children, so boss UI can be fetched while
        // its holder is hidden.
        return bossUIHolder.GetComponentInChildren<T>(true);
    }
    
    public void AddTrigger(Trigger trigger)
    {
        // Duplicate registrations of the same transform are ignored.
        if (!triggers.ContainsKey(trigger.transform))
        {
            triggers.Add(trigger.transform, trigger);
        }
    }

    public void AddEntity(InGameEntity inGameEntity)
    {
        if (!entities.ContainsKey(inGameEntity.transform))
        {
            entities.Add(inGameEntity.transform, inGameEntity);
        }
    }

    public void AddEnemy(EnemyStateMachine enemy)
    {
        // Unlike AddTrigger and AddEntity, this uses Add directly, so a transform already present
        // throws ArgumentException.
        enemyStateMachines.Add(enemy.transform, enemy);
    }

    public void RemoveEntity(InGameEntity inGameEntity)
    {
        if (inGameEntity == null)
        {
            return;
        }
        
        if (entities.TryGetValue(inGameEntity.transform, out var value))
        {
            entities.Remove(value.transform);
        }
    }
    
    public float CameraRangeDistance()
    {
        Camera cam = MainCamera;

        // This is the half-height of the view at z = 0. With the example above (≈ 5.77 by ≈
        // 10.26), the result is sqrt(105.3 + 33.3) ≈ 11.77, the distance from the view centre to a
        // corner.
        float distance = -cam.transform.position.z * Mathf.Tan(0.5f * cam.fieldOfView * Mathf.Deg2Rad);
        float horzExtent = distance * cam.aspect;

        return Mathf.Sqrt(horzExtent * horzExtent + distance * distance);
    }

    public void RemoveTrigger(Trigger trigger)
    {
        if (triggers.ContainsKey(trigger.transform))
        {
            triggers.Remove(trigger.transform);
        }
    }

    private void OnApplicationQuit()
    {
        // The cursor lock is released on quit.
        Cursor.lockState = CursorLockMode.None;
    }
}
