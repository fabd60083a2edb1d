using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;
using VelvaBex.SerializableDictionary;

[CreateAssetMenu(fileName = "TileMapPathData", menuName = "Manager/TileMapPathData", order = 4)]
[System.Serializable]
public class TileMapPathData : ScriptableObject 
{
    public Rect TileMapBound; // 타일맵 경계

    // 바닥 타일맵지형 Up 노드 정보를 저장하기 위한 딕셔너리
    public SerializableDictionary<Vector3Int, TileMapType> GroundTileMapArea = new();
    
    public List<Vector3Int> TileMapCornerPositions = new(); // 바닥 타일맵 꼭짓점 위치 정보를 저장하기 위한 리스트

    // 바닥 타일맵 벡터 정보 저장위한 변수
    public int MinXPos = int.MaxValue;
    public int MaxXPos = int.MinValue;
    public int MinYPos = int.MaxValue;
    public int MaxYPos = int.MinValue;
}
