using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sits on the root object of a sequence and says how the game runs there: its play mode, where the
/// player spawns and which scene data it belongs to. SetActive shows or hides the sequence's own
/// objects while the sequence streams in and out; a root starts out not activated, so the first
/// streaming pass that reaches it activates it.
/// </summary>
public class SceneRoot : MonoBehaviour
{
    [SerializeField] private SceneReferenceData sceneReferenceData;
    [SerializeField] private PlayMode playMode = PlayMode.GameMode;
    [SerializeField] private Transform playerSpawnPoint;
    [SerializeField] private List<GameObject> sequenceObjects = new List<GameObject>();

    /// <summary>
    /// The name of the loaded scene this root belongs to, which is also the name scenes are loaded by.
    /// </summary>
    public string SceneName => gameObject.scene.name;

    public int BuildIndex => gameObject.scene.buildIndex;

    public SceneReferenceData SceneReferenceData => sceneReferenceData;

    public PlayMode PlayMode
    {
        get => playMode;
        set => playMode = value;
    }

    public Transform PlayerSpawnPoint
    {
        get => playerSpawnPoint;
        set => playerSpawnPoint = value;
    }

    public bool IsActivate { get; private set; }

    public void SetActive(bool isActive)
    {
        IsActivate = isActive;
        foreach (var sequenceObject in sequenceObjects)
        {
            if (sequenceObject != null)
            {
                sequenceObject.SetActive(isActive);
            }
        }
    }
}
