using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 공중 사격 단일 패턴 정보
/// </summary>
[Serializable]
public class EliteAirAttackInfo
{
    public float PostDelay;

    public float Speed;

    public string ProjectileName = "Bullet";

    public List<EliteAirAttackData> AttackFrameList = new List<EliteAirAttackData>();
}

[Serializable]
public class EliteAirAttackData
{
    /// <summary>
    /// 플립을 고려하지 않은 원본 offset 데이터
    /// </summary>
    public Vector3 AttackOffset;

    public Vector2 Direction;

    /// <summary>
    /// Animation frame at which this entry's projectile is spawned.
    /// </summary>
    public int AttackFrame;
}
