/*
 * Turns the SplineContainer on the same GameObject into the starting state of a rope that is
 * simulated on the GPU. On enable it samples the spline into a number of points set by the segment
 * count, stores the distance between each pair of neighbours, and registers with
 * GPURopeManager.Instance if one exists. The manager later pulls GenerateInitialSegmentData and
 * GetSegmentDistances when it rebuilds its buffers, calls UpdateStabilization each physics step,
 * and reads the rendering properties every frame. SegmentCount stays 0 until InitializeFromSpline
 * has run. Disabling the component unregisters it.
 */
using UnityEngine;
using UnityEngine.Splines;

/// <summary>
/// 軌道（SplineContainer）から GPU ロープを生成・初期化するコンポーネント。
/// 物理演算は GPURopeManager に委譲し、このクラスは初期状態の構築とレンダリングデータ提供を担当します。
/// </summary>
[RequireComponent(typeof(SplineContainer))]
public class GPURope : MonoBehaviour
{
    // ==================== Enum ====================
    public enum SegmentCountMode
    {
        Manual,  // 手動でセグメント数を指定
        Auto     // 軌道の長さから自動計算
    }

    // ==================== SerializeField: 本体のみが必要とする設定 ====================
    [SerializeField] private bool fixLastSegment = false;

    [Header("Rope Settings")]
    [SerializeField] private SegmentCountMode segmentCountMode = SegmentCountMode.Auto;
    /// <summary>
    /// Used only in Manual mode; CalculateSegmentCount raises values below 2 to 2.
    /// </summary>
    [SerializeField, Min(2)] private int manualSegmentCount = 50;
    /// <summary>
    /// Auto mode only: the number of segments per unit of spline length, before the tension divisor
    /// is applied.
    /// </summary>
    [SerializeField, Range(0.1f, 10f)] private float segmentsPerUnit = 3f;
    /// <summary>
    /// Divides the Auto count, so larger values give fewer and longer segments; its range keeps the
    /// divisor above zero.
    /// </summary>
    [SerializeField, Range(0.1f, 2f)] private float tensionMultiplier = 1f;
    /// <summary>
    /// Copied unchanged into the mass of every segment.
    /// </summary>
    [SerializeField, Min(0.1f)] private float segmentMass = 1f;
    [SerializeField] private bool fixFirstSegment = true;

    [Header("Rendering")]
    [SerializeField] private Sprite ropeSprite;
    [SerializeField] private Material ropeMaterial;
    /// <summary>
    /// Passed to each rope material as _SpriteScale in GPURopeManager.Render.
    /// </summary>
    [SerializeField] private Vector2 spriteScale = Vector2.one;
    [SerializeField, Range(-180f, 180f)] private float rotationOffset = 0f;
    [SerializeField] private int sortingOrder = 0;
    [SerializeField] private string sortingLayerName = "Default";
    [SerializeField] private bool autoAdjustSpline = false;
    [Header("Spline Sampling")]
    [SerializeField, Range(0.01f, 1f)] private float splineSampleStep = 0.1f;

    [Header("Initialization")]
    [SerializeField, Min(0)] private int stabilizationFrames = 5;

    [Header("Editor Preview")]
    [SerializeField] private bool enablePhysicsPreview = true;
    [SerializeField, Range(0, 200)] private int previewIterations = 50;

    [Header("Debug")]
    [SerializeField] private bool drawGizmos = true;
    [SerializeField] private bool logDebugInfo = false;
    [SerializeField] private Color gizmoColor = Color.cyan;
    [SerializeField] private Color previewColor = new Color(1f, 0.5f, 0f, 1f);

    // ==================== Properties（Manager・Editor向け） ====================
    public int SegmentCount => calculatedSegmentCount;
    public Sprite RopeSprite => ropeSprite;
    public Material RopeMaterial => ropeMaterial;
    public Vector2 SpriteScale => spriteScale;
    public float RotationOffset => rotationOffset;
    public int SortingOrder => sortingOrder;
    public string SortingLayerName => sortingLayerName;
    public bool IsStabilizing => isStabilizing;
    public int StabilizationFrames => stabilizationFrames;
    public float SplineLength => splineLength;
    public float TensionMultiplier => tensionMultiplier;

    // ==================== GPU Data Structure ====================
    /// <summary>
    /// GPU と同じメモリレイアウトを持つセグメントデータ構造体。
    /// compute/struct 宣言と byte 単位で一致させること（手動同期が必要）。
    /// </summary>
    public struct RopeSegmentGPU
    {
        public Vector2 position;       // 8 bytes  [0-7]
        public Vector2 prevPosition;   // 8 bytes  [8-15]
        public Vector2 velocity;       // 8 bytes  [16-23]
        public Vector2 externalForce;  // 8 bytes  [24-31]
        public float mass;             // 4 bytes  [32-35]
        public int isFixed;            // 4 bytes  [36-39]
        public float currentRotation;  // 4 bytes  [40-43]
        public float padding;          // 4 bytes  [44-47]
        /// <summary>
        /// Twelve four-byte values make 48 bytes, matching the offsets listed above; the manager
        /// passes this as the ComputeBuffer element size.
        /// </summary>
        public static int Stride => sizeof(float) * 12;
    }

    // ==================== Private Fields ====================
    private SplineContainer splineContainer;
    /// <summary>
    /// One world-space XY point per segment, taken from the spline at initialization; this is the
    /// rest pose and the simulation does not write back to it.
    /// </summary>
    private Vector2[] initialPositions;
    /// <summary>
    /// Always one element shorter than initialPositions; entry i is the rest length between points
    /// i and i+1.
    /// </summary>
    private float[] segmentDistances;
    private bool isInitialized = false;

    private int currentStabilizationFrame = 0;
    private bool isStabilizing = false;
    private int calculatedSegmentCount = 0;
    private float splineLength = 0f;

    // ==================== MonoBehaviour Lifecycle ====================
    private void Awake()
    {
        splineContainer = GetComponent<SplineContainer>();

        if (splineContainer == null)
        {
            Debug.LogWarning($"[GPURope] SplineContainer not found on {gameObject.name}. Please add a SplineContainer component.");
        }
    }

    private void OnEnable()
    {
        // Each re-enable samples the current spline again and registers again. A missing spline is
        // skipped silently here, while InitializeFromSpline logs an error for the same case.
        if (splineContainer != null && splineContainer.Spline != null)
        {
            InitializeFromSpline();
        }
    }

    // ==================== Spline・Segment Calculation ====================
    /// <summary>
    /// 軌道長とモード設定から最終セグメント数を解決する。
    /// 呼び出しタイミング: <see cref="InitializeFromSpline"/> の冒頭のみ。
    /// </summary>
    private int CalculateSegmentCount(float length)
    {
        if (segmentCountMode == SegmentCountMode.Manual)
        {
            return Mathf.Max(2, manualSegmentCount);
        }

        // 軌道長・perUnit・tension の3因数で上限 500 にクランプ
        return Mathf.Clamp(Mathf.RoundToInt(length * segmentsPerUnit / tensionMultiplier), 2, 500);
    }

    /// <summary>
    /// SplineContainer の軌道データからロープの初期状態を構築する。
    /// 以下を決定して isInitialized を立て、GPURopeManager に登録する。
    ///   - calculatedSegmentCount（CalculateSegmentCount 経由）
    ///   - splineLength
    ///   - initialPositions  : 軌道に沿った均等サンプリング点（ワールド座標）
    ///   - segmentDistances  : 直後隣接点間の距離（GPURopeManager の制約データの元データ）
    /// OnEnable と、未初期化時の GenerateInitialSegmentData から呼ばれる。
    /// </summary>
    public void InitializeFromSpline()
    {
        if (splineContainer == null || splineContainer.Spline == null)
        {
            Debug.LogError($"[GPURope] No spline assigned to {gameObject.name}");
            return;
        }

        Spline spline = splineContainer.Spline;
        // The length is measured in the spline's own space, before the transform's scale is
        // applied later to the sampled points.
        splineLength = spline.GetLength();

        calculatedSegmentCount = CalculateSegmentCount(splineLength);

        // 軌道上をセグメント数分均等サンプリングしワールド座標に変換する。
        initialPositions = new Vector2[calculatedSegmentCount];
        // n points give n - 1 gaps. The count is at least 2, so this array always has at least one
        // entry.
        segmentDistances = new float[calculatedSegmentCount - 1];

        for (int i = 0; i < calculatedSegmentCount; i++)
        {
            // t runs from 0 to 1 inclusive in the spline's normalized parameter; with 5 segments
            // it takes the values 0, 0.25, 0.5, 0.75 and 1.
            float t = (float)i / Mathf.Max(1, calculatedSegmentCount - 1);
            Unity.Mathematics.float3 localPos = SplineUtility.EvaluatePosition(spline, t);
            // The local spline position goes through the transform to world space, and z is
            // dropped, so the rope lies in the XY plane.
            Vector3 worldPos = transform.TransformPoint(localPos);
            initialPositions[i] = new Vector2(worldPos.x, worldPos.y);
        }

        // GPURopeManager が距離制約を生成するための元データ
        for (int i = 0; i < calculatedSegmentCount - 1; i++)
        {
            // Distances come from the sampled points themselves rather than from splineLength / (n
            // - 1), so each constraint keeps the spacing that sampling actually produced.
            segmentDistances[i] = Vector2.Distance(initialPositions[i], initialPositions[i + 1]);
        }

        // Resetting the counter means every re-initialization holds back forces and integration
        // again for the configured number of steps.
        isInitialized = true;
        isStabilizing = true;
        currentStabilizationFrame = 0;

        if (logDebugInfo)
        {
            Debug.Log($"[GPURope] {gameObject.name} initialized:\n" +
                      $"  Mode: {segmentCountMode}\n" +
                      $"  Spline Length: {splineLength:F2} units\n" +
                      $"  Segments Per Unit: {segmentsPerUnit:F2}\n" +
                      $"  Tension Multiplier: {tensionMultiplier:F2}\n" +
                      $"  Final Segment Count: {calculatedSegmentCount}");
        }

        // シーンに GPURopeManager があれば自動登録する
        if (GPURopeManager.Instance != null)
        {
            // RegisterRope ignores a rope that is already in its list, so repeated OnEnable calls
            // do not add duplicates.
            GPURopeManager.Instance.RegisterRope(this);
        }
    }

    /// <summary>
    /// 安定化フレームのカウントを進める。<see cref="GPURopeManager.FixedUpdate"/> から毎物理ステップ呼び出す。
    /// </summary>
    public void UpdateStabilization()
    {
        // Example with stabilizationFrames = 5: calls 1 to 4 leave the flag true, and call 5
        // reaches 5 and clears it. The manager calls this before deciding what to dispatch, so
        // four steps run without forces or integration. With 0, the first call clears the flag.
        if (isStabilizing)
        {
            currentStabilizationFrame++;
            if (currentStabilizationFrame >= stabilizationFrames)
            {
                isStabilizing = false;
            }
        }
    }

    /// <summary>
    /// GPURopeManager が GPU バッファを構築する際に呼び出す。
    /// 未初期化の場合は自動的に <see cref="InitializeFromSpline"/> を呼ぶ。
    /// fixFirstSegment / fixLastSegment を反映した配列を返す。
    /// </summary>
    public RopeSegmentGPU[] GenerateInitialSegmentData()
    {
        // Builds the data on demand when the manager asks before OnEnable has run. That call may
        // register this rope a second time, which RegisterRope ignores.
        if (!isInitialized || initialPositions == null)
        {
            InitializeFromSpline();
        }

        RopeSegmentGPU[] segmentData = new RopeSegmentGPU[calculatedSegmentCount];

        for (int i = 0; i < calculatedSegmentCount; i++)
        {
            // prevPosition equals position and velocity is zero, so every segment starts at rest
            // on the spline.
            segmentData[i] = new RopeSegmentGPU
            {
                position = initialPositions[i],
                prevPosition = initialPositions[i],
                velocity = Vector2.zero,
                externalForce = Vector2.zero,
                mass = segmentMass,
                isFixed = ((i == 0 && fixFirstSegment) || (i == calculatedSegmentCount - 1 && fixLastSegment)) ? 1 : 0,
                currentRotation = 0f,
                padding = 0f
            };
        }

        return segmentData;
    }

    /// <summary>
    /// 隣接セグメント間の距離配列を返す。<see cref="GPURopeManager"/> の制約バッファ生成に使用。
    /// </summary>
    public float[] GetSegmentDistances()
    {
        // Returns the stored array itself; its length decides how many constraints the manager
        // creates for this rope.
        return segmentDistances;
    }

    /// <summary>
    /// Unregistering marks the manager dirty, so the remaining ropes are rebuilt on the next
    /// physics step.
    /// </summary>
    private void OnDisable()
    {
        if (GPURopeManager.Instance != null)
        {
            GPURopeManager.Instance.UnregisterRope(this);
        }
    }

    // ==================== Gizmos ====================
    private void OnDrawGizmos()
    {
        // Draws the rest pose from initialPositions, not the simulated positions held on the GPU.
        if (!drawGizmos || !isInitialized || initialPositions == null)
            return;

        Gizmos.color = gizmoColor;
        for (int i = 0; i < initialPositions.Length - 1; i++)
        {
            Gizmos.DrawLine(initialPositions[i], initialPositions[i + 1]);
        }

        Gizmos.color = Color.yellow;
        foreach (Vector2 pos in initialPositions)
        {
            Gizmos.DrawWireSphere(pos, 0.1f);
        }

        // The red spheres mark the ends that GenerateInitialSegmentData writes as fixed.
        if (fixFirstSegment)
        {
            Gizmos.color = Color.red;
            Gizmos.DrawSphere(initialPositions[0], 0.15f);
        }
        if (fixLastSegment)
        {
            Gizmos.color = Color.red;
            Gizmos.DrawSphere(initialPositions[initialPositions.Length - 1], 0.15f);
        }
    }
}
