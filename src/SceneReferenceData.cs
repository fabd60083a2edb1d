using Eflatun.SceneReference;
using UnityEngine;

/// <summary>
/// Names one sequence of the game: the scene that holds it and the tile map data of its area.
/// </summary>
[CreateAssetMenu(fileName = "SceneReferenceData", menuName = "Manager/SceneReferenceData", order = 3)]
public class SceneReferenceData : ScriptableObject
{
    public SceneReference SceneReference;

    public TileMapPathData TileMapPathData;
}
