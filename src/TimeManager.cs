/*
 * Keeps a game-level time scale separate from Unity's Time.timeScale and pushes each change to
 * ITimeObject listeners keyed by Transform. Listeners sit in a normal table and a late table, and
 * SetTimeScale notifies one or the other. SetGlobalTimeScale also changes Unity's time scale and
 * physics step before calling SetTimeScale.
 */
using System.Collections.Generic;
using UnityEngine;

// 시간의 흐름 통제
public class TimeManager
{
    public float TimeScale { get; private set; } = 1f;
    private Dictionary<Transform, ITimeObject> TimeObjectsTable = new();
    private Dictionary<Transform, ITimeObject> TimeLateObjectsTable = new();

    public void SetTimeScale(float Scale, bool IsLate = false)
    {
        // An exact match skips all notifications.
        if(Scale == TimeScale)
        {
            return;
        }

        // Negative input becomes 0, which SpawnManager's spawn routine treats as paused.
        TimeScale = Mathf.Max(0f, Scale);
        Singleton<GameManager>.Instance.CustomCoroutineManager.TimeScle = Scale;

        if (!IsLate)
        {
            foreach (var item in TimeObjectsTable)
            {
                item.Value.OnTimeScaleChanged(TimeScale);
            }
        }
        else
        {
            foreach (var item in TimeLateObjectsTable)
            {
                item.Value.OnTimeScaleChanged(TimeScale);
            }
        }
    }

    /// <summary>
    /// The listener gets the current scale even if already registered. If the transform is already
    /// in the normal table, it returns before the late table is touched, and by default the object
    /// goes into both tables.
    /// </summary>
    public void SubscribeTimeObject(Transform trnasform, ITimeObject timeObject, bool IsLate = true)
    {
        timeObject.OnTimeScaleChanged(TimeScale);
        if (TimeObjectsTable.ContainsKey(trnasform)) return;
        TimeObjectsTable.Add(trnasform, timeObject);
        if(IsLate)
        {
            if (TimeLateObjectsTable.ContainsKey(trnasform)) return;
            TimeLateObjectsTable.Add(trnasform, timeObject);
        }
    }

    public void DescribeTimeObject(Transform transform)
    {
        // Remove on a missing key does nothing.
        TimeObjectsTable.Remove(transform);
        if(TimeLateObjectsTable.ContainsKey(transform))
        {
            TimeLateObjectsTable.Remove(transform);
        }
    }

    public void ClearTimeObjects()
    {
        TimeObjectsTable.Clear();
        TimeLateObjectsTable.Clear();
    }

    //Time.timeScale은 거의 게임 클리어 또는 게임 오버처럼
    //월드 자체를 멈출 때만 사용한다. 
    public void SetGlobalTimeScale(float scale)
    {
        Time.timeScale = Mathf.Max(0f, scale);
        // The physics step scales from a 0.02 base. For example, scale 0.5 gives 0.01, and scale 0
        // gives 0.
        Time.fixedDeltaTime = 0.02f * Time.timeScale;
        SetTimeScale(scale);
    }
}
