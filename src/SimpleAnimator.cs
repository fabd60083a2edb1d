using VelvaBex.SerializableDictionary;
using System;
using System.Collections.Generic;
using UnityEngine;

#if UNITY_EDITOR
using UnityEditor;
#endif

/// <summary>
/// Optimized SimpleAnimator: Sacrificed space for time efficiency
/// - Waits while a scene is loading before advancing playback
/// - Supports curve path resolution with caching for performance
/// - Reuses cached vectors to reduce garbage collection
/// </summary>
public class SimpleAnimator : MonoBehaviour
{
    [SerializeField] List<AnimationStateData> cachedStates = new List<AnimationStateData>();
    
    [SerializeField] public float animationSpeed = 0.3f;
    
    [SerializeField] bool enableDebugLogging = true;
    
    [FoldoutGroup("이벤트"), SerializeField] UnityEngine.Events.UnityEvent onAnimationComplete = new UnityEngine.Events.UnityEvent();
    
    [SerializeField] RuntimeAnimatorController animatorController;
    [SerializeField] string defaultStateName;
    [SerializeField] bool ignorePositionControl = false; // Ignore m_LocalPosition curves
    
    private Dictionary<string, AnimationStateData> _stateDataMap = new Dictionary<string, AnimationStateData>();
    private string _currentStateName;
    private bool _isInitialized = false;
    private SpriteRenderer _spriteRenderer;
    private Dictionary<string, Transform> _lightBindingOverrides = new Dictionary<string, Transform>();
    public void UpdateLightBinding(string originalPath, Transform newTransform)
    {
        _lightBindingOverrides[originalPath] = newTransform;
        _componentCacheTuple.Clear();
    }

    int _currentFrameIndex = 0;
    public string CurrentStateName => _currentStateName;
    public bool IsPlaying => _isPlaying;
    public int CurrentFrame => _currentFrameIndex;

    // Optimization: Path-Transform caching for performance
    private Dictionary<string, Transform> _transformCache = new Dictionary<string, Transform>();
    private Dictionary<(string, Type), Component> _componentCacheTuple = new Dictionary<(string, Type), Component>();
    private Dictionary<(Type, string), System.Reflection.FieldInfo> _fieldCacheTuple = new Dictionary<(Type, string), System.Reflection.FieldInfo>();
    private Dictionary<(Type, string), System.Reflection.PropertyInfo> _propertyCacheTuple = new Dictionary<(Type, string), System.Reflection.PropertyInfo>();
    
    // Optimization: Cached vectors to avoid garbage collection
    private Vector3 _tempVector3;
    private Quaternion _tempQuaternion;
    
    // Runtime playback state
    private bool _isPlaying = false;
    private float _animationElapsed = 0f;
    private int _currentSpriteIndex = 0;
    private AnimationStateData _currentStateData;
    private Action _onAnimationComplete;
    
    // Scene loading state tracking
    private bool _waitingForSceneLoad = false;

    #region Unity Lifecycle
    
    void Awake()
    {
        Initialize();
    }
    
    void Start()
    {
        // OnEnable, which runs after Awake, has already started the default state on the first enable.
        if (!_isPlaying)
        {
            ApplyDefaultState();
        }
    }

    private void OnEnable() {
        if(_isInitialized)
        {
            ApplyDefaultState();
        }
    }

    void Update()
    {
        if (!_isPlaying) 
        {
            return;
        }
        
        // Check scene loading state
        if (_waitingForSceneLoad)
        {
            if (GameManager.Instance.SceneTranslationManager.IsLoadingScene)
            { 
                return; // Continue waiting
            }
            else
            {
                _waitingForSceneLoad = false;
            }
        }
        
        if (_currentStateData == null)
        {
            return;
        }

        // Optimization: Cache AnimationStateData references
        var sprites = _currentStateData.sprites;
        var curves = _currentStateData.curves;
        var gameObjectActives = _currentStateData.gameObjectActives;
        float clipLength = _currentStateData.length;
        bool isLoop = _currentStateData.isLoop;
        
        // Optimization: Pre-calculate null checks
        bool hasSprites = sprites != null && sprites.Length > 0;
        bool hasCurves = curves != null && curves.Count > 0;
        bool hasGameObjectActives = gameObjectActives != null && gameObjectActives.Count > 0;
        
        // Sprite animation processing
        if (hasSprites)
        {
            int targetFrameIndex = Mathf.FloorToInt(_animationElapsed * _currentStateData.frameRate);
            if (targetFrameIndex < sprites.Length && targetFrameIndex != _currentSpriteIndex)
            {
                _currentSpriteIndex = targetFrameIndex;
                _spriteRenderer.sprite = sprites[_currentSpriteIndex];
                _currentFrameIndex = _currentSpriteIndex;
            }
        }
        
        // Animation curve processing (optimized path resolution)
        if (hasCurves)
        {
            ApplyCurves(curves, _animationElapsed);
        }
        
        // GameObject active processing (optimized path resolution)
        if (hasGameObjectActives)
        {
            ApplyGameObjectActives(gameObjectActives, _animationElapsed);
        }
        
        // Advance time
        _animationElapsed += Time.deltaTime * animationSpeed;
        
        // Check animation completion
        if (_animationElapsed >= clipLength)
        {
            // Set to last sprite frame
            if (hasSprites && sprites.Length > 0)
            {
                _spriteRenderer.sprite = sprites[sprites.Length - 1];
                _currentFrameIndex = sprites.Length - 1;
            }
            
            // Apply curves final values
            if (hasCurves)
            {
                ApplyCurves(curves, clipLength);
            }
            
            // Apply GameObject active final values
            if (hasGameObjectActives)
            {
                ApplyGameObjectActives(gameObjectActives, clipLength);
            }

            if (isLoop)
            {
                _animationElapsed = 0f;
                _currentSpriteIndex = -1;
            }
            else
            {
                _isPlaying = false;
                var onComplete = _onAnimationComplete;
                _onAnimationComplete = null;
                _currentStateName = null;
                _currentFrameIndex = 0;
                onComplete?.Invoke();
                onAnimationComplete?.Invoke();
            }
        }
    }

    void ApplyDefaultState()
    {
        if (!string.IsNullOrEmpty(defaultStateName))
        {
            if (!IsPlaying || _currentStateName == defaultStateName)
            {
                SetDefaultState(defaultStateName);
                Play(defaultStateName);
            }
        }
    }
    #endregion

    #region Initialization
    
    void Initialize()
    {
        if (_isInitialized) return;
        
        _spriteRenderer = GetComponent<SpriteRenderer>();
        
        // cachedStates 리스트 초기화 (null 방지)
        if (cachedStates == null)
        {
            cachedStates = new List<AnimationStateData>();
        }
        
        // 진단 정보 수집
        var diagnosticInfo = CollectDiagnostics();
        LogDiagnostics(diagnosticInfo);
        
        // cachedStates를 우선 검증하고, 유효하면 사용
        if (cachedStates.Count > 0 && ValidateCachedStates())
        {
            LoadFromCachedStates();
        }
        else if (animatorController != null)
        {
            // Extract from animatorController and save to cachedStates
            cachedStates.Clear();
            ExtractStatesFromAnimatorController();
        }
        
        _isInitialized = true;
    }
    
    struct DiagnosticInfo
    {
        public int totalStates;
        public int validStates;
        public int invalidStates;
        public int nullSpriteCount;
        public string[] stateNames;
    }
    
    DiagnosticInfo CollectDiagnostics()
    {
        var info = new DiagnosticInfo
        {
            totalStates = cachedStates?.Count ?? 0,
            validStates = 0,
            invalidStates = 0,
            nullSpriteCount = 0
        };
        
        if (cachedStates != null && cachedStates.Count > 0)
        {
            var stateNames = new List<string>();
            foreach (var state in cachedStates)
            {
                if (state == null)
                {
                    info.invalidStates++;
                    continue;
                }
                
                stateNames.Add(state.stateName);
                bool hasValidData = (state.sprites != null && state.sprites.Length > 0) ||
                                   (state.curves != null && state.curves.Count > 0) ||
                                   (state.gameObjectActives != null && state.gameObjectActives.Count > 0);
                
                if (hasValidData)
                {
                    info.validStates++;
                    
                    if (state.sprites != null)
                    {
                        for (int i = 0; i < state.sprites.Length; i++)
                        {
                            if (state.sprites[i] == null)
                                info.nullSpriteCount++;
                        }
                    }
                }
                else
                {
                    info.invalidStates++;
                }
            }
            info.stateNames = stateNames.ToArray();
        }
        
        return info;
    }
    
    void LogDiagnostics(DiagnosticInfo info)
    {
        
        if (cachedStates != null && enableDebugLogging)
        {
            for (int i = 0; i < cachedStates.Count; i++)
            {
                var state = cachedStates[i];
                if (state != null)
                {
                    int spriteCount = state.sprites?.Length ?? 0;
                    int nullCount = 0;
                    if (state.sprites != null)
                    {
                        for (int j = 0; j < state.sprites.Length; j++)
                        {
                            if (state.sprites[j] == null) nullCount++;
                        }
                    }
                }
            }
        }
    }
    
    bool ValidateCachedStates()
    {
        foreach (var state in cachedStates)
        {
            if (state == null) return false;
            
            bool hasValidData = (state.sprites != null && state.sprites.Length > 0) ||
                               (state.curves != null && state.curves.Count > 0) ||
                               (state.gameObjectActives != null && state.gameObjectActives.Count > 0);
            
            if (!hasValidData) return false;
        }
        
        return true;
    }
    
    void LoadFromCachedStates()
    {
        foreach (var state in cachedStates)
        {
            bool hasValidData = (state.sprites != null && state.sprites.Length > 0) ||
                               (state.curves != null && state.curves.Count > 0) ||
                               (state.gameObjectActives != null && state.gameObjectActives.Count > 0);
            if (hasValidData)
            {
                _stateDataMap[state.stateName] = state;
            }
        }
    }
    #endregion
    #region Public API (Backward Compatible)
    
    public void SetDefaultState(string stateName)
    {
        if (!_isInitialized) Initialize();
        if (!_stateDataMap.ContainsKey(stateName)) return;
        if (_isPlaying) return;
        
        var stateData = _stateDataMap[stateName];
        if (stateData.sprites != null && stateData.sprites.Length > 0)
        {
            _spriteRenderer.sprite = stateData.sprites[0];
            _currentFrameIndex = 0;
        }
    }
    public void Play(string stateName)
    {
        Play(stateName, null);
    }

    
    public void Play(string stateName, Action onComplete)
    {
        if (!_isInitialized) Initialize();
        
        if (!_stateDataMap.ContainsKey(stateName))
        {
            return;
        }
        
        Stop();
        _currentStateName = stateName;
        _currentStateData = _stateDataMap[stateName];
        _onAnimationComplete = onComplete;
        _isPlaying = true;
        _animationElapsed = 0f;
        _currentSpriteIndex = -1;
        
        // Initialize scene loading state
        _waitingForSceneLoad = GameManager.Instance.SceneTranslationManager.IsLoadingScene;
        
        if (_currentStateData.sprites?.Length == 0 && _spriteRenderer != null)
            _spriteRenderer.sprite = null;
        
        FmodSfxPool.Instance.PlaySound(stateName, transform, FmodSfxPool.Instance.SoundProfile.Object);
    }
    
    public void Stop()
    {
        _isPlaying = false;
        _currentStateName = null;
        _currentStateData = null;
        _onAnimationComplete = null;
        _animationElapsed = 0f;
        _currentSpriteIndex = 0;
        _currentFrameIndex = 0;
        _waitingForSceneLoad = false;
    }
    
    public bool IsPlayingState(string stateName)
    {
        return IsPlaying && _currentStateName == stateName;
    }
    
    public bool IsLoopState(string stateName)
    {
        if (!_stateDataMap.ContainsKey(stateName))
        {
            return false;
        }
        return _stateDataMap[stateName].isLoop;
    }
    
    public List<string> GetAllStateNames()
    {
        return new List<string>(_stateDataMap.Keys);
    }
    
    public AnimationStateData GetStateData(string stateName)
    {
        if (_stateDataMap.ContainsKey(stateName))
        {
            return _stateDataMap[stateName];
        }
        return null;
    }
    #endregion
    
    #region Editor-Only Extraction
    
    void ExtractStatesFromAnimatorController()
    {
        var clips = animatorController.animationClips;
        
        foreach (var clip in clips)
        {
            if (clip != null)
            {
                AddStateToCache(clip.name, clip);
            }
        }
    }
    
    void AddStateToCache(string stateName, AnimationClip clip)
    {
        var sprites = ExtractSpritesFromClip(clip);
        var curves = ExtractCurvesFromClip(clip); // Curve extraction
        var gameObjectActives = ExtractGameObjectActivesFromClip(clip); // GameObject active extraction
        
        // Add even if only curves or GameObject active exist
        if (sprites == null || sprites.Length == 0)
        {
            if (curves == null || curves.Count == 0)
            {
                if (gameObjectActives == null || gameObjectActives.Count == 0)
                {
                    return;
                }
            }
        }
        
        var stateData = new AnimationStateData
        {
            stateName = stateName,
            sprites = sprites,
            curves = curves,
            gameObjectActives = gameObjectActives, // Add GameObject active
            frameRate = clip.frameRate,
            length = clip.length,
            isLoop = clip.isLooping
        };
        
        cachedStates.Add(stateData);
        _stateDataMap[stateName] = stateData;
    }
    
    Sprite[] ExtractSpritesFromClip(AnimationClip clip)
    {
        if (clip == null) return null;
        return null;
    }
    
    List<AnimationCurveData> ExtractCurvesFromClip(AnimationClip clip)
    {
        if (clip == null) return null;
        return null;
    }
    
    private bool IsValidComponentType(Type type)
    {
        if (type == null) return false;
        
        // Exclude GameObject (handled by separate logic)
        if (type == typeof(GameObject))
        {
            return false;
        }
        
        // Only valid if inherits from Component
        if (!typeof(Component).IsAssignableFrom(type))
        {
            return false;
        }
        
        return true;
    }
    
    private List<GameObjectActiveData> ExtractGameObjectActivesFromClip(AnimationClip clip)
    {
        if (clip == null) return null;
        return null;
    }
    
    #endregion
    
    #region Optimized Curve Application
    void ApplyCurves(List<AnimationCurveData> curves, float time)
    {
        for (int i = 0; i < curves.Count; i++)
        {
            var curveData = curves[i];
            float value = curveData.curve.Evaluate(time);
            ApplyCurveValue(curveData.path, curveData.type, curveData.propertyName, value);
        }
    }

    /// <summary>
    /// GameObject active curve 적용 (최적화된 path 해결)
    /// </summary>
    void ApplyGameObjectActives(List<GameObjectActiveData> gameObjectActives, float time)
    {
        for (int i = 0; i < gameObjectActives.Count; i++)
        {
            var gameObjectActiveData = gameObjectActives[i];
            bool isActive = gameObjectActiveData.activeCurve.Evaluate(time) > 0.5f;
            
            Transform targetTransform = GetCachedTransform(gameObjectActiveData.path);
            if (targetTransform != null)
            {
                targetTransform.gameObject.SetActive(isActive);
            }
        }
    }

    /// <summary>
    /// Transform 캐시에서 조회하거나 없으면 찾아서 캐시에 저장
    /// </summary>
    Transform GetCachedTransform(string path)
    {
        if (string.IsNullOrEmpty(path))
            return transform;
            
        if (!_transformCache.TryGetValue(path, out var result))
        {
            result = transform.Find(path);
            if (result != null)
            {
                _transformCache[path] = result; 
            }
        }
        
        return result;
    }

    /// <summary>
    /// Apply curve value to component (Public optimized version)
    /// </summary>    
    void ApplyCurveValue(string path, Type type, string propertyName, float value)
    {
        if (type == null) return;
        if (!IsValidComponentType(type)) return;
        
        Transform targetTransform;
        
        if(_lightBindingOverrides.TryGetValue(path, out var overriddenTransform))
        {
            targetTransform =  overriddenTransform;
        }
        else
        {
            targetTransform = GetCachedTransform(path);
        }
        
        if (targetTransform == null) return;
        
        var componentKey = (path, type);
        if (!_componentCacheTuple.TryGetValue(componentKey, out var component))
        {
            component = targetTransform.GetComponent(type);
            if (component == null)
            {
                return;
            }
            _componentCacheTuple[componentKey] = component;
        }
        
        SetPropertyValue(component, propertyName, value);
    }



    /// <summary>
    /// Optimized system for handling Transform properties and general properties
    /// </summary>
    void SetPropertyValue(Component component, string propertyName, float value)
    {
        // Optimization: Cache property names and use direct comparison
        if (component is Transform transform)
        {
            // Ignore position control if enabled
            if (ignorePositionControl && propertyName.StartsWith("m_LocalPosition"))
            {
                return; // Ignore position curves
            }
            
            if (propertyName == "m_LocalPosition.x")
            {
                _tempVector3 = transform.localPosition;
                if (Mathf.Approximately(_tempVector3.x, value)) return;
                _tempVector3.x = value;
                transform.localPosition = _tempVector3;
                return;
            }
            if (propertyName == "m_LocalPosition.y")
            {
                _tempVector3 = transform.localPosition;
                if (Mathf.Approximately(_tempVector3.y, value)) return;
                _tempVector3.y = value;
                transform.localPosition = _tempVector3;
                return;
            }
            if (propertyName == "m_LocalPosition.z")
            {
                _tempVector3 = transform.localPosition;
                if (Mathf.Approximately(_tempVector3.z, value)) return;
                _tempVector3.z = value;
                transform.localPosition = _tempVector3;
                return;
            }
            
            if (propertyName == "m_LocalRotation.x")
            {
                _tempQuaternion = transform.localRotation;
                if (Mathf.Approximately(_tempQuaternion.x, value)) return;
                _tempQuaternion.x = value;
                transform.localRotation = _tempQuaternion;
                return;
            }
            if (propertyName == "m_LocalRotation.y")
            {
                _tempQuaternion = transform.localRotation;
                if (Mathf.Approximately(_tempQuaternion.y, value)) return;
                _tempQuaternion.y = value;
                transform.localRotation = _tempQuaternion;
                return;
            }
            if (propertyName == "m_LocalRotation.z")
            {
                _tempQuaternion = transform.localRotation;
                if (Mathf.Approximately(_tempQuaternion.z, value)) return;
                _tempQuaternion.z = value;
                transform.localRotation = _tempQuaternion;
                return;
            }
            if (propertyName == "m_LocalRotation.w")
            {
                _tempQuaternion = transform.localRotation;
                if (Mathf.Approximately(_tempQuaternion.w, value)) return;
                _tempQuaternion.w = value;
                transform.localRotation = _tempQuaternion;
                return;
            }
            
            if (propertyName == "m_LocalScale.x")
            {
                _tempVector3 = transform.localScale;
                if (Mathf.Approximately(_tempVector3.x, value)) return;
                _tempVector3.x = value;
                transform.localScale = _tempVector3;
                return;
            }
            if (propertyName == "m_LocalScale.y")
            {
                _tempVector3 = transform.localScale;
                if (Mathf.Approximately(_tempVector3.y, value)) return;
                _tempVector3.y = value;
                transform.localScale = _tempVector3;
                return;
            }
            if (propertyName == "m_LocalScale.z")
            {
                _tempVector3 = transform.localScale;
                if (Mathf.Approximately(_tempVector3.z, value)) return;
                _tempVector3.z = value;
                transform.localScale = _tempVector3;
                return;
            }
            
            // Optimization: Cache Euler angle values
            if (propertyName.StartsWith("localEulerAnglesRaw."))
            {
                string component2 = propertyName.Substring("localEulerAnglesRaw.".Length);
                _tempVector3 = transform.localEulerAngles;
                bool changed = false;
                
                if (component2 == "x" && !Mathf.Approximately(_tempVector3.x, value))
                {
                    _tempVector3.x = value;
                    changed = true;
                }
                else if (component2 == "y" && !Mathf.Approximately(_tempVector3.y, value))
                {
                    _tempVector3.y = value;
                    changed = true;
                }
                else if (component2 == "z" && !Mathf.Approximately(_tempVector3.z, value))
                {
                    _tempVector3.z = value;
                    changed = true;
                }
                
                if (changed)
                {
                    transform.localEulerAngles = _tempVector3;
                }
                return;
            }
        }
        else
        {
            // Optimization: Cache reflection information
            var componentType = component.GetType();
            var propertyKey = (componentType, propertyName);
            
            // Check field cache first
            if (!_fieldCacheTuple.TryGetValue(propertyKey, out var field))
            {
                field = componentType.GetField(propertyName, 
                    System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                _fieldCacheTuple[propertyKey] = field;
            }
            
            if (field != null && field.FieldType == typeof(float))
            {
                field.SetValue(component, value);
                return;
            }
            
            // Check property cache
            if (!_propertyCacheTuple.TryGetValue(propertyKey, out var property))
            {
                property = componentType.GetProperty(propertyName, 
                    System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                _propertyCacheTuple[propertyKey] = property;
            }
            
            if (property != null && property.PropertyType == typeof(float) && property.CanWrite)
            {
                property.SetValue(component, value);
                return;
            }
        }
    }

    #endregion
    #region Utility Methods
    public SpriteRenderer GetSpriteRenderer()
    {
        return _spriteRenderer != null ? _spriteRenderer : null;
    }
    
    #endregion
}
