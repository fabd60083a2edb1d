/*
 * Runs a room of enemy waves, where each spawnDatas entry is a phase whose enemies start hidden. A
 * phase is announced by stamp or rope markers with sounds, then its enemies are activated peaceful
 * and turn wild after waitingTime. InitEvent hooks each enemy's death to CountDieEnemy, and when
 * the count reaches the phase size, NextPhase advances or, on the last phase, FinalPhaseEnd
 * notifies the doors and plays a timeline. A selected enemy can end its phase early once its
 * health ratio drops to a threshold. Only isEnd is saved and loaded, keyed by ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Enemy;
using Enemy.StateMachine;
using FMODUnity;
using NaughtyAttributes;
using UnityEngine;
using UnityEngine.Events;

public class SpawnManager : MonoSubject, IDataPersistence
{
    [FoldoutGroup("아트관련")]
    public GameObject Stamp;

    [FoldoutGroup("아트관련")]
    public GameObject RifleManRope;

    [FoldoutGroup("아트관련")]
    public float stampYOffset = 4.6f;

    [FoldoutGroup("아트관련")]
    public float RifleManRopeYOffset = -2.6f;

    /// <summary>
    /// Rebuilt by InitEvent to hold the enemies of the current phase.
    /// </summary>
    private List<EnemyStateMachine> enemies = new(); // 적 리스트

    /// <summary>
    /// Enemies whose health ratio falling to their hpRatio makes the current phase count as
    /// cleared.
    /// </summary>
    public SelectedEnemy[] selectedEnemy;

    private int nowPhase = 0;

    /// <summary>
    /// Deaths counted in the current phase. It can start a phase negative so that survivors of an
    /// early-ended phase are not counted twice.
    /// </summary>
    private int dieMonsterCount = 0;

    /// <summary>
    /// Enemies still alive when a selected enemy ended the phase early. NextPhase subtracts them
    /// because their onDead listeners stay hooked to CountDieEnemy.
    /// </summary>
    private int remainingEnemyCount = 0;

    private bool isFinalPhase = false;

    private bool isEnd = false;

    public List<SpawnData> spawnDatas;

    public List<Door> SpawnderDoors = new();

    public bool IsOnField = true;

    public float PhaseChangingTime = 1f;

    public float EndTime = 1f;

    [Tooltip("몬스터 소환된 후 idle 대기 시간")]
    public float waitingTime = 1f;

    public TimelineModulePlayer timeLine;

    public bool IsLoaded { get; set; } = true;

    [SerializeField]
    private string id;

    public bool IsDataChanged { get; set; }

    public string ID
    {
        get => id;
        set => id = value;
    }

    #region Unity Methods

    private void Start()
    {
        if (selectedEnemy.Length > 0)
        {
            foreach (var se in selectedEnemy)
            {
                // The lambda is stored so EnemyDamaged can remove this exact listener later.
                se.onDamagedAction = (info) =>
                    EnemyDamaged(se.enemyStateMachine, info);
                se.enemyStateMachine.Entity.onDamaged.AddListener(se.onDamagedAction);
            }
        }

        foreach (Door item in SpawnderDoors)
        {
            if (item != null)
            {
                item.Subscribe(this);
            }
        }

        foreach (SpawnData spawnData in spawnDatas)
        {
            foreach (var enemyStateMachine in spawnData.EnemyPrefab)
            {
                // Every enemy object of every phase is deactivated before any phase runs.
                enemyStateMachine.gameObject.SetActive(false);
            }
        }

        if (!isEnd)
        {
            // With a single phase, the first phase is also the final one.
            if (spawnDatas.Count == 1) // 만약 페이즈가 하나만 있다면
            {
                isFinalPhase = true;
            }

            // IsOnField means phase 0 is already in the scene. Its deaths are hooked now, and the
            // loop below starts at 1 so phase 0 is not hidden.
            if (IsOnField)
            {
                InitEvent();
            }

            // When not on field, every phase, including 0, stays hidden until StartSpawn.
            for (int i = IsOnField ? 1 : 0; i < spawnDatas.Count; i++) // 돌기 전까지 다 비활성화하기
            {
                PhaseActiveOff(i);
            }
        }
        
    }

    private void EnemyDamaged(EnemyStateMachine enemy, DamageInfo damageInfo)
    {
        // Example: with hpRatio 0.3, a health ratio of 0.5 returns early, while 0.25 proceeds.
        float current = enemy.Entity.HealthRatio;

        float selectedRatio = selectedEnemy
            .Where((se) => se.enemyStateMachine == enemy)
            .Select((se) => se.hpRatio)
            .FirstOrDefault();

        if (selectedRatio < current)
        {
            return;
        }

        SelectedEnemy selected = selectedEnemy.First(
            (s) => s.enemyStateMachine == enemy);
        // Unhooking here makes the early clear fire once per selected enemy.
        enemy.Entity.onDamaged.RemoveListener(selected.onDamagedAction);
        
        // Example: with 4 enemies and 1 dead, remaining becomes 3 and the count is set to 4.
        // CountDieEnemy then pushes it to 5, which reaches the phase size.
        remainingEnemyCount = spawnDatas[nowPhase].EnemyPrefab.Count - dieMonsterCount;
        dieMonsterCount = spawnDatas[nowPhase].EnemyPrefab.Count;

        CountDieEnemy(null);
    }

    public void StartSpawn()
    {
        if (spawnDatas == null)
        {
            Debug.LogError("spawn manager's phase doesn't exist");
        }

        // When IsOnField, Start has already set up phase 0, so nothing runs here.
        if (!IsOnField)
        {
            // 1페이즈 돌리기
            PhaseActiveOn(0);
        }
    }

    #endregion Unity Methods

    #region Enent Call Method

    /// <summary>
    /// The DamageInfo parameter lets this match onDead listeners and is not read. The isEnd guard
    /// ignores deaths after the room is finished.
    /// </summary>
    private void CountDieEnemy(DamageInfo damageInfo)
    {
        if (isEnd)
        {
            return;
        }

        dieMonsterCount++;

        if (dieMonsterCount >= spawnDatas[nowPhase].EnemyPrefab.Count)
        {
            if (!isFinalPhase)
            {
                StartCoroutine(NextPhase());
            }
            else if (isFinalPhase)
            {
                isEnd = true;
                // Flagged so the next SaveData call writes the finished state.
                IsDataChanged = true;
                StartCoroutine(FinalPhaseEnd());
            }
        }
    }

    #endregion Event Call Method

    #region Time Method

    private System.Collections.IEnumerator NextPhase()
    {
        // StartCoroutine runs this part at once, so nowPhase and the counters change before the
        // delay.
        nowPhase++;
        dieMonsterCount = 0;
        // Continuing the example, the count starts at -3 and returns to 0 once the 3 survivors
        // die.
        dieMonsterCount -= remainingEnemyCount;
        remainingEnemyCount = 0;
        // Example: with 3 phases, moving to index 2 gives 2 + 1 == 3, so it is final.
        if (nowPhase + 1 == spawnDatas.Count) // 다음 페이즈 인덱스가 마지막임 -> 끝
        {
            isFinalPhase = true;
        }

        // The realtime wait is unaffected by Time.timeScale.
        yield return new WaitForSecondsRealtime(PhaseChangingTime);
        PhaseActiveOn(nowPhase);
    }

    private System.Collections.IEnumerator FinalPhaseEnd()
    {
        yield return new WaitForSecondsRealtime(EndTime);

        foreach (var door in SpawnderDoors)
        {
            if (door != null)
            {
                door.Notify(this, ObserverType.Default);
            }
        }

        if (timeLine != null)
        {
            timeLine.Play();
        }
    }

    #endregion Time Method

    #region Function Method

    /// <summary>
    /// Places one marker per spawn point, using a rope raised by RifleManRopeYOffset for rifle men
    /// and a stamp raised by stampYOffset otherwise, and plays a sound on the enemy's transform.
    /// Markers are then sorted by their unshifted y, highest first, and each adds its index to its
    /// sortingOrder, so lower points draw in front. Example: y values 3, 1 and 2 sort to 3, 2, 1
    /// and get +0, +1 and +2.
    /// </summary>
    private void PhaseActiveOn(int phase)
    {
        List<(GameObject, float)> sortedObjects = new();

        // SpawnPoint and EnemyPrefab are paired by index, so EnemyPrefab must be at least as long
        // as SpawnPoint.
        for (int i = 0; i < spawnDatas[phase].SpawnPoint.Count; i++)
        {
            if (spawnDatas[phase].EnemyPrefab[i] is EnemyRifleMan)
            {
                Vector2 spwanPoint = spawnDatas[phase].SpawnPoint[i];
                float spwanPointY = spwanPoint.y;
                spwanPoint.y += RifleManRopeYOffset;
                var rope = Instantiate(RifleManRope, spwanPoint, Quaternion.identity);
                EventReference ev;
                Singleton<FmodSfxPool>.Instance.SoundProfile.Object.TryGetValue("StampRiffle", out ev);
                Singleton<FmodSfxPool>.Instance.Borrow(ev, spawnDatas[phase].EnemyPrefab[i].transform).start();
                Vector3 newScale = RifleManRope.transform.localScale;
                // The rope is mirrored when the enemy's graphic has a world x scale of -1.
                if (Mathf.Approximately(spawnDatas[phase].EnemyPrefab[i].GFXObject.transform.lossyScale.x, -1f))
                {
                    rope.transform.localScale = new Vector3(-newScale.x, newScale.y, newScale.z);
                }
                sortedObjects.Add((rope, spwanPointY));
            }
            else
            {
                Vector2 spwanPoint = spawnDatas[phase].SpawnPoint[i];
                var spwanPointY = spwanPoint.y;
                spwanPoint.y += stampYOffset;
                var stamp = Instantiate(Stamp, spwanPoint, Quaternion.identity);
                EventReference ev;
                Singleton<FmodSfxPool>.Instance.SoundProfile.Object.TryGetValue("StampDown", out ev);
                Singleton<FmodSfxPool>.Instance.Borrow(ev, spawnDatas[phase].EnemyPrefab[i].transform).start();
                sortedObjects.Add((stamp, spwanPointY));
            }
        }

        sortedObjects.Sort((a, b) => b.Item2.CompareTo(a.Item2));
        for (int i = 0; i < sortedObjects.Count; i++)
        {
            if (sortedObjects[i].Item1.TryGetComponent<UnityEngine.Rendering.SortingGroup>(out var sortingGroup))
            {
                sortingGroup.sortingOrder += i;
            }
        }

        StartCoroutine(SpawnRoutine(phase));
    }

    private System.Collections.IEnumerator SpawnRoutine(int _val)
    {
        // InitEvent hooks nowPhase, which equals _val for both callers shown.
        InitEvent();

        // Waits while the game's TimeManager scale is 0, which acts as a pause.
        while (Singleton<GameManager>.Instance.TimeManager.TimeScale == 0)
        {
            yield return null;
        }

        // WaitForSeconds is scaled by Time.timeScale, unlike the realtime waits above.
        yield return new WaitForSeconds(1.2f); // 이펙트 시간

        spawnDatas[_val].Phase.SetActive(true);
        foreach (EnemyStateMachine enemyStateMachine in spawnDatas[_val].EnemyPrefab)
        {
            enemyStateMachine.CharacterType = e_EnemyCharacterType.Peaceful;
            enemyStateMachine.ChangeState(EnemyStateType.Idle);
        }

        yield return new WaitForSeconds(waitingTime);

        foreach (EnemyStateMachine enemyStateMachine in spawnDatas[_val].EnemyPrefab)
        {
            enemyStateMachine.CharacterType = e_EnemyCharacterType.Wild;
        }
    }

    private void PhaseActiveOff(int val)
    {
        spawnDatas[val].Phase.SetActive(false);
    }

    private void InitEvent()
    {
        enemies.Clear();

        for (int i = 0; i < spawnDatas[nowPhase].EnemyPrefab.Count; i++)
        {
            enemies.Add(spawnDatas[nowPhase].EnemyPrefab[i]);
            // Each call adds another listener, so running this twice for one phase would count
            // each death twice.
            enemies[i].Entity.onDead.AddListener(CountDieEnemy); // 적 사망 시 해당 적 소유한 스포너에게 알림
            // Registers the enemy with GameManager only if it is not already known.
            if (Singleton<GameManager>.Instance.GetEntity(enemies[i].transform) == null)
                Singleton<GameManager>.Instance.AddEnemy(enemies[i]);
            enemies[i].IsSpawned = true;
        }
    }

    private Vector2 GetGroundPoint(EnemyStateMachine enemy)
    {
        Vector2 origin = enemy.transform.position;
        var hitInfo = new RaycastHit2D[1];
        Physics2D.RaycastNonAlloc(origin, Vector2.down, hitInfo, 10, VelvaBex.LayerMask.GetLayerMasks.Ground | VelvaBex.LayerMask.GetLayerMasks.Platform);
        return hitInfo[0].point;
    }

    #endregion Function Method

    #region SaveInterface
    public void LoadData(Dictionary<string, object> data)
    {
        // A missing or non-bool value leaves isEnd false.
        if (data.TryGetValue(SaveKey(nameof(isEnd)), out object value) && value is bool)
        {
            isEnd = (bool)value;
        }
        else
        {
            isEnd = false;
        }
    }

    public Dictionary<string, object> SaveData()
    {
        // Returns null when nothing changed. Clearing the flag means each change is written once.
        if (IsDataChanged)
        {
            IsDataChanged = false;
            return new Dictionary<string, object>()
            {
                { SaveKey(nameof(isEnd)), isEnd }
            };
        }

        return null;
    }

    protected string SaveKey(string key)
    {
        // Example: ID "room3" gives "room3_isEnd".
        return $"{ID}_{key}";
    }
    #endregion
}
