using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;

/// <summary>
/// Works on the ground tile map of the sequence that holds a position: converts positions to the
/// centre of their tile cell, tells whether a cell is walkable ground (a cell listed in the
/// sequence's TileMapPathData.GroundTileMapArea), and finds walking paths over those cells. Without
/// a tile map a one-unit grid is used; without path data no cell counts as walkable.
/// </summary>
[Serializable]
public class PathFindingManager
{
    private GameManager gameManager;

    public PlayerStateMachine Player => gameManager.PlayerStateMachine;

    public void Initialize(GameManager gameManager)
    {
        this.gameManager = gameManager;
    }

    public Vector3 PlayerGridPos()
    {
        return Player.Collision2D.GetGrondTilePoint();
    }

    /// <summary>
    /// The world centre of the cell holding pos, moved direction cells along x.
    /// </summary>
    public Vector3 TileGridCellToWorldPos(Vector3 pos, int direction = 0)
    {
        var tilemap = GetArea(pos, out _);
        var cell = WorldToCell(tilemap, pos);
        cell.x += direction;
        return CellToWorld(tilemap, cell);
    }

    public bool CheckTileMapArea(Vector3 pos)
    {
        var tilemap = GetArea(pos, out var pathData);
        return pathData != null && pathData.GroundTileMapArea.ContainsKey(WorldToCell(tilemap, pos));
    }

    /// <summary>
    /// The cell centres from start to end over walkable cells, one cell a step sideways or diagonally
    /// up or down, without the start cell unless includeStart. Empty when start and end share a cell
    /// or no path joins them; a straight line to end when either lies off the walkable cells.
    /// </summary>
    public List<Vector3> PathFinding(Vector3 startPos, Vector3 endPos, bool includeStart)
    {
        var path = new List<Vector3>();
        var tilemap = GetArea(startPos, out var pathData);
        var start = WorldToCell(tilemap, startPos);
        var end = WorldToCell(tilemap, endPos);

        if (start == end)
        {
            return path;
        }

        var area = pathData != null ? pathData.GroundTileMapArea : null;
        if (area == null || !area.ContainsKey(start) || !area.ContainsKey(end))
        {
            if (includeStart)
            {
                path.Add(CellToWorld(tilemap, start));
            }
            path.Add(CellToWorld(tilemap, end));
            return path;
        }

        var previous = new Dictionary<Vector3Int, Vector3Int> { { start, start } };
        var frontier = new Queue<Vector3Int>();
        frontier.Enqueue(start);
        while (frontier.Count > 0 && !previous.ContainsKey(end))
        {
            var cell = frontier.Dequeue();
            for (int dx = -1; dx <= 1; dx += 2)
            {
                for (int dy = -1; dy <= 1; dy++)
                {
                    var next = new Vector3Int(cell.x + dx, cell.y + dy, cell.z);
                    if (area.ContainsKey(next) && !previous.ContainsKey(next))
                    {
                        previous.Add(next, cell);
                        frontier.Enqueue(next);
                    }
                }
            }
        }

        if (!previous.ContainsKey(end))
        {
            return path;
        }

        for (var cell = end; cell != start; cell = previous[cell])
        {
            path.Add(CellToWorld(tilemap, cell));
        }
        if (includeStart)
        {
            path.Add(CellToWorld(tilemap, start));
        }
        path.Reverse();
        return path;
    }

    /// <summary>
    /// The nearest cell centre to position, searched sideways up to range cells each way, that no
    /// active enemy stands in (and that is walkable when groundOnly). At most maxChecks cells are
    /// tried; position comes back unchanged when none is free.
    /// </summary>
    public Vector3 FindNearestNonOverlapPosition(Vector3 position, int range, int maxChecks, bool groundOnly)
    {
        var tilemap = GetArea(position, out _);
        var origin = WorldToCell(tilemap, position);
        var enemies = gameManager.GetEnemies();
        int checks = 0;

        for (int offset = 0; offset <= range; offset++)
        {
            for (int side = 1; side >= -1; side -= 2)
            {
                if (offset == 0 && side < 0)
                {
                    continue;
                }
                if (checks++ >= maxChecks)
                {
                    return position;
                }

                var cell = new Vector3Int(origin.x + offset * side, origin.y, origin.z);
                var candidate = CellToWorld(tilemap, cell);
                if (groundOnly && !CheckTileMapArea(candidate))
                {
                    continue;
                }

                bool overlaps = false;
                foreach (var enemy in enemies)
                {
                    if (WorldToCell(tilemap, enemy.transform.position) == cell)
                    {
                        overlaps = true;
                        break;
                    }
                }

                if (!overlaps)
                {
                    return candidate;
                }
            }
        }

        return position;
    }

    /// <summary>
    /// The ground tile map and path data of the sequence whose tile bound holds pos, or else of the
    /// current sequence.
    /// </summary>
    private Tilemap GetArea(Vector3 pos, out TileMapPathData pathData)
    {
        pathData = null;
        if (gameManager == null)
        {
            return null;
        }

        GameSequenceManager found = null;
        foreach (var sequence in gameManager.SceneTranslationManager.GameSequenceDictionary.Values)
        {
            var data = GetPathData(sequence);
            if (data != null && data.TileMapBound.Contains((Vector2)pos))
            {
                found = sequence;
                break;
            }
        }

        if (found == null)
        {
            found = gameManager.CurrentGameSequenceManager;
        }

        if (found == null)
        {
            return null;
        }

        pathData = GetPathData(found);
        var tileMapPathManager = found.TileMapPathManager;
        return tileMapPathManager != null && tileMapPathManager.tileMap.Count > 0 ? tileMapPathManager.tileMap[0] : null;
    }

    private static TileMapPathData GetPathData(GameSequenceManager sequence)
    {
        if (sequence == null || sequence.CurrentSceneRoot == null || sequence.CurrentSceneRoot.SceneReferenceData == null)
        {
            return null;
        }

        return sequence.CurrentSceneRoot.SceneReferenceData.TileMapPathData;
    }

    private static Vector3Int WorldToCell(Tilemap tilemap, Vector3 pos)
    {
        if (tilemap != null)
        {
            return tilemap.WorldToCell(pos);
        }

        return new Vector3Int(Mathf.FloorToInt(pos.x), Mathf.FloorToInt(pos.y), 0);
    }

    private static Vector3 CellToWorld(Tilemap tilemap, Vector3Int cell)
    {
        if (tilemap != null)
        {
            return tilemap.GetCellCenterWorld(cell);
        }

        return new Vector3(cell.x + 0.5f, cell.y + 0.5f, 0f);
    }
}
