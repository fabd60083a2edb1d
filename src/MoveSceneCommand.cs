/*
 * Executing asks the GameManager singleton to move to the scene described by the serialized
 * SceneReferenceData; the generic argument is unused.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "MoveSceneChangeCommand", menuName = "Timeline/Timeline/Commands/MoveSceneChangeCommand", order = 1)]
public class MoveSceneCommand : Command
{
    [SerializeField] private SceneReferenceData sceneReferenceData;
    
    public override void Execute<T>(T type)
    {
        Singleton<GameManager>.Instance.MoveScene(sceneReferenceData);
    }
}
