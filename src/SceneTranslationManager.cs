using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

/// <summary>
/// Moves the game between scenes. The persistent scene that holds GameManager stays loaded; a move
/// unloads every other scene, loads the next one additively and makes it the active scene, then
/// registers the GameSequenceManagers found in it, picks the current one, registers its objects for
/// saving, sets the play mode from its SceneRoot and hands over to the listeners, which place the
/// player at the spawn point. IsLoadingScene stays true from the first event to the last, and a move
/// asked for while another runs is dropped.
/// Events, in order: OnBeforeSceneTransition (before the fade in), OnBeforeSceneChanged (screen
/// dark, old scene still loaded), OnAfterSceneChanged (new scene loaded and set up),
/// OnAfterSceneTransition (after the fade out, loading over).
/// </summary>
[Serializable]
public class SceneTranslationManager
{
    public SceneTranslationUI SceneTranslationUI;

    public UnityEvent<SceneRoot> OnBeforeSceneTransition = new UnityEvent<SceneRoot>();
    public UnityEvent<SceneRoot> OnBeforeSceneChanged = new UnityEvent<SceneRoot>();
    public UnityEvent<SceneRoot> OnAfterSceneChanged = new UnityEvent<SceneRoot>();
    public UnityEvent<SceneRoot> OnAfterSceneTransition = new UnityEvent<SceneRoot>();

    public bool IsLoadingScene { get; private set; }

    public SceneRoot CurrentSceneRoot { get; private set; }

    /// <summary>
    /// The sequences of the loaded scene, by their SceneRoot.
    /// </summary>
    public Dictionary<SceneRoot, GameSequenceManager> GameSequenceDictionary { get; } = new Dictionary<SceneRoot, GameSequenceManager>();

    /// <summary>
    /// Takes over a scene that was loaded before GameManager existed: its sequences are registered
    /// with the given one as current, and the screen fades out of the dark.
    /// </summary>
    public IEnumerator InitializeFirstScene(GameSequenceManager gameSequenceManager)
    {
        IsLoadingScene = true;

        RegisterSequences(gameSequenceManager.gameObject.scene, gameSequenceManager);
        SetUpLoadedScene(false);

        yield return Fade(false);

        IsLoadingScene = false;
        InvokeWithRoot(OnAfterSceneTransition);
    }

    /// <summary>
    /// A move with the screen fade. isLoad means the move loads saved progress: every sequence is
    /// activated and the saved in-game data is handed to the registered objects.
    /// </summary>
    public IEnumerator SwitchScene(string sceneName, bool isLoad)
    {
        yield return MoveScene(sceneName, isLoad, true);
    }

    public IEnumerator NonTransitionSwitchScene(string sceneName)
    {
        yield return MoveScene(sceneName, false, false);
    }

    /// <summary>
    /// Loads the scene of the given root again and restores the saved progress. The player stays,
    /// since it belongs to the persistent scene.
    /// </summary>
    public IEnumerator RestartScene(SceneRoot sceneRoot)
    {
        var root = sceneRoot != null ? sceneRoot : CurrentSceneRoot;
        if (root == null)
        {
            Debug.LogError("[SceneTranslationManager] No scene to restart.");
            yield break;
        }

        // The death screen shows the death count before the reload and fades out after it.
        var deathUI = SceneTranslationUI != null ? SceneTranslationUI.deathUI : null;
        if (deathUI != null)
        {
            yield return deathUI.PlayerDeadRoutineIntro();
        }

        var loadStart = Time.realtimeSinceStartup;
        yield return MoveScene(root.SceneName, true, true);
        if (deathUI != null)
        {
            yield return deathUI.PlayerDeadRoutineOutro(Time.realtimeSinceStartup - loadStart);
        }
    }

    private IEnumerator MoveScene(string sceneName, bool isLoad, bool withFade)
    {
        if (IsLoadingScene)
        {
            Debug.LogWarning($"[SceneTranslationManager] A scene is already loading; the move to '{sceneName}' is dropped.");
            yield break;
        }

        IsLoadingScene = true;
        OnBeforeSceneTransition.Invoke(CurrentSceneRoot);
        if (withFade)
        {
            yield return Fade(true);
        }

        OnBeforeSceneChanged.Invoke(CurrentSceneRoot);
        yield return UnloadContentScenes();

        // The new scene's sequences are registered as soon as it is loaded, before any of its objects
        // starts, so they already see its root as the current one while loading goes on.
        UnityAction<Scene, LoadSceneMode> onSceneLoaded = (scene, mode) =>
        {
            if (scene.name != sceneName && scene.path != sceneName)
            {
                return;
            }

            SceneManager.SetActiveScene(scene);
            RegisterSequences(scene, null);
        };
        SceneManager.sceneLoaded += onSceneLoaded;
        var loadOperation = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
        if (loadOperation != null)
        {
            while (!loadOperation.isDone)
            {
                yield return null;
            }

            SceneManager.sceneLoaded -= onSceneLoaded;
            SetUpLoadedScene(isLoad);
        }
        else
        {
            SceneManager.sceneLoaded -= onSceneLoaded;
            Debug.LogError($"[SceneTranslationManager] Scene '{sceneName}' could not be loaded.");
        }

        if (withFade)
        {
            yield return Fade(false);
        }

        IsLoadingScene = false;
        InvokeWithRoot(OnAfterSceneTransition);
    }

    /// <summary>
    /// Unloads every loaded scene but the one that holds GameManager. A player that was parented
    /// into a content scene is first taken back under GameManager, so it is not unloaded with it.
    /// </summary>
    private IEnumerator UnloadContentScenes()
    {
        var gameManager = Singleton<GameManager>.Instance;
        var persistentScene = gameManager.gameObject.scene;

        var player = gameManager.PlayerStateMachine;
        if (player != null && player.gameObject.scene != persistentScene)
        {
            player.transform.SetParent(gameManager.transform);
        }

        var contentScenes = new List<Scene>();
        for (int i = 0; i < SceneManager.sceneCount; i++)
        {
            var scene = SceneManager.GetSceneAt(i);
            if (scene != persistentScene && scene.isLoaded)
            {
                contentScenes.Add(scene);
            }
        }

        SceneManager.SetActiveScene(persistentScene);
        GameSequenceDictionary.Clear();

        foreach (var scene in contentScenes)
        {
            var unloadOperation = SceneManager.UnloadSceneAsync(scene);
            if (unloadOperation == null)
            {
                continue;
            }

            while (!unloadOperation.isDone)
            {
                yield return null;
            }
        }
    }

    /// <summary>
    /// Registers the scene's sequences and makes one of them current: the given one, or else the one
    /// whose tile bound holds the saved spawn point, or else the first with a spawn point.
    /// </summary>
    private void RegisterSequences(Scene scene, GameSequenceManager current)
    {
        GameSequenceDictionary.Clear();

        var sequences = new List<GameSequenceManager>();
        foreach (var rootObject in scene.GetRootGameObjects())
        {
            sequences.AddRange(rootObject.GetComponentsInChildren<GameSequenceManager>(true));
        }

        foreach (var sequence in sequences)
        {
            if (sequence.CurrentSceneRoot == null)
            {
                Debug.LogWarning($"[SceneTranslationManager] {sequence.name} has no SceneRoot and is not registered.");
                continue;
            }

            GameSequenceDictionary[sequence.CurrentSceneRoot] = sequence;
        }

        if (current == null)
        {
            current = ChooseCurrentSequence(sequences);
        }

        CurrentSceneRoot = current != null ? current.CurrentSceneRoot : null;
        Singleton<GameManager>.Instance.CurrentGameSequenceManager = current;
    }

    private GameSequenceManager ChooseCurrentSequence(List<GameSequenceManager> sequences)
    {
        var savedSpawnPoint = Singleton<GameManager>.Instance.DataManager.OutGameData.SpawnPoint;
        if (savedSpawnPoint != Vector3.zero)
        {
            foreach (var sequence in sequences)
            {
                var pathData = sequence.CurrentSceneRoot != null && sequence.CurrentSceneRoot.SceneReferenceData != null
                    ? sequence.CurrentSceneRoot.SceneReferenceData.TileMapPathData
                    : null;
                if (pathData != null && pathData.TileMapBound.Contains((Vector2)savedSpawnPoint))
                {
                    return sequence;
                }
            }
        }

        foreach (var sequence in sequences)
        {
            if (sequence.CurrentSceneRoot != null && sequence.CurrentSceneRoot.PlayerSpawnPoint != null)
            {
                return sequence;
            }
        }

        return sequences.Count > 0 ? sequences[0] : null;
    }

    /// <summary>
    /// Registers the sequences' objects for saving, sets the play mode of the current root, lets the
    /// listeners place the player, and on a load activates every sequence and loads the saved data.
    /// </summary>
    private void SetUpLoadedScene(bool isLoad)
    {
        var gameManager = Singleton<GameManager>.Instance;
        foreach (var sequence in GameSequenceDictionary.Values)
        {
            sequence.AddDataPersistence();
        }

        if (CurrentSceneRoot == null)
        {
            return;
        }

        gameManager.PlayModeSetting(CurrentSceneRoot.PlayMode);
        OnAfterSceneChanged.Invoke(CurrentSceneRoot);

        if (isLoad)
        {
            gameManager.ResetGameSetting();
        }
    }

    private IEnumerator Fade(bool isShow)
    {
        if (SceneTranslationUI == null)
        {
            yield break;
        }

        yield return SceneTranslationUI.SetTranslation(isShow).WaitForCompletion();
    }

    /// <summary>
    /// The after-events are raised only with a root, since their listeners read it.
    /// </summary>
    private void InvokeWithRoot(UnityEvent<SceneRoot> sceneEvent)
    {
        if (CurrentSceneRoot != null)
        {
            sceneEvent.Invoke(CurrentSceneRoot);
        }
    }
}
