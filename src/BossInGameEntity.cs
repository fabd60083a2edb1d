using System.Collections;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Enemy entity that can take part in cutscene timelines and forwards timeline start and completion
/// to events set in the inspector.
/// </summary>
public class BossInGameEntity : EnemyInGameEntity, ITimelineListener
{
    [SerializeField]
    private UnityEvent onTimelineStart;

    [SerializeField]
    private UnityEvent onTimelineComplete;

    /// <summary>
    /// 보스 약점인덱스 (페이즈별로 보스의 약점이 다를 경우가 있어 기존 EnemyAsset의 필드가 아닌 런타임상의 프로퍼티로 둠 ;; )
    /// </summary>
    public virtual int WeakPoint { get; set; }

    /// <summary>
    /// 보스 페이즈 (1,2,..N), 0 : 스폰이 완료되지 않은 상태
    /// </summary>
    public virtual int Phase { get; set; }

    /// <summary>
    /// Elite 보스에 대한 블랙보드 접근 방법.
    /// </summary>
    public BossBlackboard Blackboard { get; set; }

    protected override void Awake()
    {
        // Wraps the existing shuriken component before registration, so the registered component
        // is the boss version.
        this.ShurikenComponent = new BossShurikenComponent(this.ShurikenComponent);
        this.BuffComponent.Init(this);

        if (this.ShurikenComponent != null)
        {
            this.RegisterComponent<ShurikenComponent>(this.ShurikenComponent);
        }
    }

    /// <summary>
    /// Invokes the start event at once and finishes in the same frame, so the timeline does not
    /// wait on the boss.
    /// </summary>
    public virtual IEnumerator OnTimelineStart(ITimelinePlayer player)
    {
        this.onTimelineStart?.Invoke();

        yield break;
    }

    public virtual void OnTimelineStop(ITimelinePlayer player)
    {
    }

    public virtual void OnTimelinePause(ITimelinePlayer player)
    {
    }

    public virtual void OnTimelineResume(ITimelinePlayer player)
    {
    }

    public virtual void OnTimelineComplete(ITimelinePlayer player)
    {
        this.onTimelineComplete?.Invoke();
    }

    public virtual void OnTimelineCommandExecute(ITimelinePlayer player)
    {
    }
}
