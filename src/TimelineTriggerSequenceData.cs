using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Playables;

/// <summary>
/// Timeline 단계 정보를 담는 구조체
/// </summary>
[System.Serializable]
public class TimelineSequenceStage
{
    [Tooltip("이 단계를 해금하기 위해 필요한 Reward 개수")]
    [Header("조건")]
    [Min(0)]
    public int RequiredReward;

    [Tooltip("이 단계에서 재생될 Timeline")]
    [Header("연출")]
    public PlayableAsset Timeline;

    [Tooltip("Timeline 재생 완료 후 1회만 재생할지 여부")]
    public bool PlayOnce = true;

    /// <summary>
    /// 현재 Reward가 이 단계를 달성했는지 확인
    /// </summary>
    public bool IsAchieved(int currentReward)
    {
        // With RequiredReward 0, a stage is achieved at any reward of zero or more.
        return currentReward >= RequiredReward;
    }

    /// <summary>
    /// 이 단계까지 남은 Reward 개수 계산
    /// </summary>
    public int GetRemainingReward(int currentReward)
    {
        // Example: requiring 5 at a reward of 3 leaves 2. Over-achievement is clamped to 0 rather
        // than going negative.
        return Mathf.Max(0, RequiredReward - currentReward);
    }
}

/// <summary>
/// Reward 개수에 따라 다른 Timeline을 재생하는 연출 데이터
/// ScriptableObject로 에셋 생성 가능
/// </summary>
[CreateAssetMenu(fileName = "TimelineTriggerSequenceData", menuName = "Timeline/TimelineTriggerSequenceData", order = 0)]
public class TimelineTriggerSequenceData : ScriptableObject
{
    [Tooltip("고유 ID (저장/로드에 사용)")]
    [Header("기본 설정")]
    public string SequenceID = "TimelineSequence_001";

    [Tooltip("첫 실행 시 재생될 Timeline")]
    [Header("첫 실행 설정")]
    public PlayableAsset FirstTimeline;

    [Tooltip("Reward 개수에 따른 단계별 조건과 연출 리스트\n(RequiredReward 오름차순으로 정렬됨)")]
    [Header("단계별 연출 설정")]
    public List<TimelineSequenceStage> Stages = new List<TimelineSequenceStage>();
    [Tooltip("모든 단계를 달성하지 못했을 때 반복 재생될 Timeline (선택 사항)")]
    [Header("미달성 시 연출")]
    public PlayableAsset InsufficientTimeline;

    /// <summary>
    /// 현재 Reward에 해당하는 단계를 반환
    /// 여러 단계를 만족하는 경우 가장 높은 RequiredReward를 선택
    /// </summary>
    public TimelineSequenceStage GetCurrentStage(int currentReward)
    {
        if (Stages == null || Stages.Count == 0) return null;

        // The list is sorted here, so the serialized order of Stages does not matter. Ties keep
        // list order, and null means no stage is reached yet.
        return Stages
            .Where(stage => stage.IsAchieved(currentReward))
            .OrderByDescending(stage => stage.RequiredReward)
            .FirstOrDefault();
    }

    /// <summary>
    /// 다음 단계를 반환 (아직 달성하지 못한 단계 중 가장 낮은 RequiredReward)
    /// </summary>
    public TimelineSequenceStage GetNextStage(int currentReward)
    {
        if (Stages == null || Stages.Count == 0) return null;

        return Stages
            .Where(stage => !stage.IsAchieved(currentReward))
            .OrderBy(stage => stage.RequiredReward)
            .FirstOrDefault();
    }

    /// <summary>
    /// 새로 달성한 단계를 반환 (마지막 재생 후 새로 달성한 단계)
    /// </summary>
    public TimelineSequenceStage GetNewlyAchievedStage(int previousReward, int currentReward)
    {
        if (Stages == null || Stages.Count == 0) return null;

        // Returns the lowest of several stages crossed in one jump. Example: going from 1 to 10
        // with stages at 3 and 7 returns the stage at 3, then from 3 to 10 the stage at 7.
        return Stages
            .Where(stage => !stage.IsAchieved(previousReward) && stage.IsAchieved(currentReward))
            .OrderBy(stage => stage.RequiredReward)
            .FirstOrDefault();
    }

    /// <summary>
    /// 모든 단계 완료 여부 확인
    /// </summary>
    public bool IsAllStagesCompleted(int currentReward)
    {
        // An empty list counts as not completed, unlike Enumerable.All, which would return true.
        if (Stages == null || Stages.Count == 0) return false;
        return Stages.All(stage => stage.IsAchieved(currentReward));
    }

    /// <summary>
    /// 진행률 계산 (0 ~ 1)
    /// 가장 높은 RequiredReward를 기준으로 계산
    /// </summary>
    public float GetProgress(int currentReward)
    {
        if (Stages == null || Stages.Count == 0) return 0f;

        int maxReward = Stages.Max(stage => stage.RequiredReward);
        // When every stage requires 0, progress is full, which also avoids dividing by zero.
        if (maxReward == 0) return 1f;

        // Example: a reward of 3 against a maximum of 12 gives 0.25. Negative rewards clamp to 0.
        return Mathf.Clamp01((float)currentReward / maxReward);
    }

    /// <summary>
    /// 특정 인덱스의 단계를 반환
    /// </summary>
    public TimelineSequenceStage GetStageByIndex(int index)
    {
        if (Stages == null || index < 0 || index >= Stages.Count) return null;
        return Stages[index];
    }
}
