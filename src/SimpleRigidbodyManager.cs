/*
 * Keeps registered SimpleRigidbody2D components in an active list and a sleeping list, and steps
 * only the active ones on each fixed tick. FixedUpdate walks the active list from the end, drops
 * null or inactive objects, runs each body's physics with one shared raycast buffer and queues
 * bodies that report they should sleep. Queued sleeps are applied after that loop, then sleeping
 * bodies with ForceWake set are queued and moved back. A body is only simulated after Register
 * adds it.
 */
using System.Collections.Generic;
using UnityEngine;

public class SimpleRigidbodyManager
{
    [System.Serializable]
    public class OptimizationSettings
    {
        [Tooltip("기본 업데이트 간격 (2=2프레임마다)")]
        public int DefaultUpdateInterval = 1;
        
        [Tooltip("최대 활성 오브젝트 초과시 업데이트 간격 증가")]
        public bool AutoThrottle = true;
        
        [Tooltip("과부하 기준 오브젝트 수")]
        public int OverloadThreshold = 150;
        
        [Tooltip("과부하시 업데이트 간격")]
        public int OverloadUpdateInterval = 2;
    }
    
    private GameManager _gameManager;
    public OptimizationSettings Settings = new OptimizationSettings();
    
    // 성능 최적화를 위한 별도 리스트
    private List<SimpleRigidbody2D> _activeRigidbodies = new List<SimpleRigidbody2D>(256);
    /// <summary>
    /// Bodies here are not stepped until ForceWake or a direct Wake call moves them back.
    /// </summary>
    private List<SimpleRigidbody2D> _sleepingRigidbodies = new List<SimpleRigidbody2D>(128);
    
    // 작업용 버퍼
    private List<SimpleRigidbody2D> _toSleep = new List<SimpleRigidbody2D>(32);
    private List<SimpleRigidbody2D> _toWake = new List<SimpleRigidbody2D>(32);
    /// <summary>
    /// One slot shared by every body's update, so each call overwrites what the previous body left.
    /// </summary>
    private RaycastHit2D[] _raycastHitsBuffer = new RaycastHit2D[1];
    
    public int ActiveCount => _activeRigidbodies.Count;
    public int SleepingCount => _sleepingRigidbodies.Count;
    
    public void Initialize(GameManager manager)
    {
        _gameManager = manager;
    }
    
    public void FixedUpdate()
    {
        float deltaTime = Time.fixedDeltaTime;
        int activeCount = _activeRigidbodies.Count;
        // Strictly greater: with the threshold of 150, 151 active bodies are overloaded and 150
        // are not.
        bool isOverloaded = Settings.AutoThrottle && activeCount > Settings.OverloadThreshold;
        
        // 물리 업데이트
        for (int i = activeCount - 1; i >= 0; i--)
        {
            SimpleRigidbody2D rb = _activeRigidbodies[i];
            
            if (rb == null || !rb.gameObject.activeInHierarchy)
            {
                _activeRigidbodies.RemoveAt(i);
                continue;
            }
            
            // 과부하 처리
            if (isOverloaded && rb.UpdateInterval < Settings.OverloadUpdateInterval)
            {
                // Only ever raised here; nothing in this class lowers the interval once the load
                // drops.
                rb.UpdateInterval = Settings.OverloadUpdateInterval;
            }
            
            // 물리 업데이트
            rb.PerformPhysicsUpdate(deltaTime, _raycastHitsBuffer);
            
            // Sleep 체크
            if (rb.ShouldSleep())
            {
                // Deferred because Sleep removes from the list this loop is indexing.
                _toSleep.Add(rb);
            }
        }
        
        // Sleep 처리
        if (_toSleep.Count > 0)
        {
            foreach (var rb in _toSleep)
            {
                Sleep(rb);
            }
            _toSleep.Clear();
        }
        
        // Sleeping 리스트에서 Wake 처리
        for (int i = _sleepingRigidbodies.Count - 1; i >= 0; i--)
        {
            SimpleRigidbody2D rb = _sleepingRigidbodies[i];
            
            if (rb == null || !rb.gameObject.activeInHierarchy)
            {
                _sleepingRigidbodies.RemoveAt(i);
                continue;
            }
            
            if (rb.ForceWake)
            {
                _toWake.Add(rb);
                // Cleared so one request wakes the body once.
                rb.ForceWake = false;
            }
        }
        
        // Wake 처리
        if (_toWake.Count > 0)
        {
            foreach (var rb in _toWake)
            {
                Wake(rb);
            }
            _toWake.Clear();
        }
    }
    
    public void Register(SimpleRigidbody2D rb)
    {
        // Checks both lists so a body already tracked, awake or asleep, is not added twice or
        // reset to the default interval.
        if (!_activeRigidbodies.Contains(rb) && !_sleepingRigidbodies.Contains(rb))
        {
            rb.UpdateInterval = Settings.DefaultUpdateInterval;
            _activeRigidbodies.Add(rb);
        }
    }
    
    public void Unregister(SimpleRigidbody2D rb)
    {
        _activeRigidbodies.Remove(rb);
        _sleepingRigidbodies.Remove(rb);
    }
    
    public void Sleep(SimpleRigidbody2D rb)
    {
        // Remove returns false for a body that is not active, so sleeping or unregistered bodies
        // are left alone.
        if (_activeRigidbodies.Remove(rb) && !_sleepingRigidbodies.Contains(rb))
        {
            _sleepingRigidbodies.Add(rb);
        }
    }
    
    public void Wake(SimpleRigidbody2D rb)
    {
        if (_sleepingRigidbodies.Remove(rb) && !_activeRigidbodies.Contains(rb))
        {
            _activeRigidbodies.Add(rb);
        }
    }
    
    /// <summary>
    /// Settings and the stored GameManager are kept.
    /// </summary>
    public void Clear()
    {
        _activeRigidbodies.Clear();
        _sleepingRigidbodies.Clear();
        _toSleep.Clear();
        _toWake.Clear();
    }
}
