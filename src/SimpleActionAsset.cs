using UnityEngine;

/// <summary>
/// An action kept as an asset, for runners outside the tutorial.
/// </summary>
[CreateAssetMenu(fileName = "SimpleActionAsset", menuName = "Tutorial/Simple Action Asset")]
public class SimpleActionAsset : ScriptableObject
{
    [SerializeField] private ActionType type;
    [SerializeField, TextArea] private string jsonArgs;

    public ActionAsset ToActionAsset()
    {
        return new ActionAsset
        {
            Type = type,
            JsonArgs = jsonArgs
        };
    }
}
