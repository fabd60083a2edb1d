/*
 * Collects every registered GPURope into one shared segment buffer and two constraint buffers,
 * steps them with a compute shader, and draws each rope from that same buffer with indirect
 * instancing. It has no Unity callbacks of its own. Its owner calls Initialize first, then
 * FixedUpdate each physics step and Render each frame, and Release at the end. Registering or
 * unregistering a rope only sets isDirty, and the next FixedUpdate rebuilds all buffers from each
 * rope's initial data. Ropes take consecutive ranges of the segment buffer in registeredRopes
 * order, and both the constraint indices and Render's offsets depend on that order.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;

/// <summary>
/// 全 GPU ロープを統括するシーン単位のシングルトンマネージャー。
/// Compute Shader への Dispatch と ComputeBuffer ライフサイクルを管理する。
///
/// 重要パターン:
/// - いずれかのロープが安定化中の間は ApplyForceBuffer / VerletIntegration の Dispatch をスキップする
/// - ConstraintData と GPURope.RopeSegmentGPU の byte レイアウトが HLSL と一致していること
/// </summary>
[System.Serializable]
public class GPURopeManager
{
    /// <summary>
    /// C# 側の制約バッファ要素。HLSL の StructuredBuffer&lt;DistanceConstraint&gt; と
    /// byte 単位で完全一致させること（手動管理。FieldOffset 宣言はなし）。
    /// </summary>
    private struct ConstraintData
    {
        /// <summary>
        /// Both indices are absolute positions in the shared segment buffer, not indices within one
        /// rope.
        /// </summary>
        public int segmentIndex1;
        public int segmentIndex2;
        public float targetDistance;
        /// <summary>
        /// Two ints and a float make 12 bytes per element.
        /// </summary>
        public static int Stride => sizeof(int) * 2 + sizeof(float);
    }

    // シーン内唯一のインスタンス。Initialize() で設定、同一インスタンスが全ロープで共有される。
    static GPURopeManager instance;

    [Header("Global Physics Settings")]
    [SerializeField] private Vector2 gravity = new Vector2(0f, -9.81f);
    /// <summary>
    /// Number of even-then-odd passes per physics step; each pass costs up to two dispatches.
    /// </summary>
    [SerializeField, Range(1, 20)] private int constraintIterations = 10;
    [SerializeField, Range(0.9f, 1f)] private float damping = 0.99f;
    [SerializeField, Min(1f)] private float maxVelocity = 50f;

    [Header("Force Buffer Integration")]
    [SerializeField, Range(0f, 10f)] private float forceBufferStrength = 1f;

    [Header("Compute Shader")]
    [SerializeField] private ComputeShader ropePhysicsCompute;

    [Header("Rendering")]
    [SerializeField] private Mesh quadMesh;
    [SerializeField] private bool castShadows = false;
    [SerializeField] private bool receiveShadows = false;

    [Header("Debug")]
    [SerializeField] private bool logInfo = false;

    public static GPURopeManager Instance => instance;

    private List<GPURope> registeredRopes = new List<GPURope>();
    /// <summary>
    /// Start index of each rope in the segment buffer, refilled on every rebuild. Render works out
    /// the same offsets itself by walking registeredRopes.
    /// </summary>
    private Dictionary<GPURope, int> ropeSegmentOffsets = new Dictionary<GPURope, int>();

    /// <summary>
    /// Starts true, so the first FixedUpdate that has ropes builds the buffers.
    /// </summary>
    bool isDirty = true;

    /// <summary>
    /// One buffer holds the segments of all ropes and is bound to all four simulation kernels and
    /// to every rope material.
    /// </summary>
    ComputeBuffer segmentBuffer;
    ComputeBuffer evenConstraintBuffer;
    ComputeBuffer oddConstraintBuffer;
    GPURope.RopeSegmentGPU[] allSegmentData;
    ConstraintData[] allEvenConstraintData;
    ConstraintData[] allOddConstraintData;

    int kernelInitFromSpline;
    int kernelApplyForceBuffer;
    int kernelVerletIntegration;
    int kernelApplyConstraints;
    int kernelCalculateRotation;

    /// <summary>
    /// One indirect-args buffer and one material copy per rope. Both are created lazily and freed
    /// when that rope unregisters or on Release.
    /// </summary>
    Dictionary<GPURope, ComputeBuffer> argsBuffers = new Dictionary<GPURope, ComputeBuffer>();
    Dictionary<GPURope, Material> ropeMaterials = new Dictionary<GPURope, Material>();
    /// <summary>
    /// Reused for every rope each frame to avoid allocations; the five values are index count per
    /// instance, instance count, start index, base vertex and start instance.
    /// </summary>
    uint[] _cachedArgs = new uint[5];

    /// <summary>
    /// シングルトンを設定し、Compute Shader のカーネルを FindKernel で解決する。
    /// Quad メッシュ未設定の場合はコード生成する。
    /// </summary>
    public void Initialize()
    {
        // The last Initialize call wins; ropes register with whichever instance is set here, and those
        // enabled before it are taken in now.
        instance = this;
        // Picks up ropes whose OnEnable ran while Instance was still null. Inactive objects are
        // not returned; they register themselves when they are enabled.
        foreach (GPURope rope in UnityEngine.Object.FindObjectsOfType<GPURope>())
        {
            RegisterRope(rope);
        }

        // The kernel indices stay 0 without a shader, but FixedUpdate returns early whenever
        // ropePhysicsCompute is null.
        if (ropePhysicsCompute != null)
        {
            kernelInitFromSpline    = ropePhysicsCompute.FindKernel("InitializeFromSpline");
            kernelApplyForceBuffer  = ropePhysicsCompute.FindKernel("ApplyForceBuffer");
            kernelVerletIntegration = ropePhysicsCompute.FindKernel("VerletIntegration");
            kernelApplyConstraints  = ropePhysicsCompute.FindKernel("ApplyConstraints");
            kernelCalculateRotation = ropePhysicsCompute.FindKernel("CalculateRotation");
        }
        else
        {
            Debug.LogError("[GPURopeManager] Compute Shader not assigned!");
        }

        if (quadMesh == null)
        {
            quadMesh = CreateQuadMesh();
        }
    }

    /// <summary>
    /// シーン終了時にすべての GPU リソースを解放する。
    /// </summary>
    public void Release()
    {
        // Frees the shared buffers, then each rope's material copy and args buffer, leaving the
        // dictionaries empty.
        ReleaseGPUBuffers();

        foreach (var mat in ropeMaterials.Values)
        {
            if (mat != null)
                UnityEngine.Object.Destroy(mat);
        }
        ropeMaterials.Clear();

        foreach (var args in argsBuffers.Values)
        {
            args?.Release();
        }
        argsBuffers.Clear();
    }

    /// <summary>
    /// ロープをマネージャーに登録し isDirty を立てる。
    /// 次の RebuildBuffers() 呼び出しでバッファが再構築される。
    /// ロープの Rope Material が設定されている場合は Material インスタンスを生成してキャッシュする。
    /// </summary>
    public void RegisterRope(GPURope rope)
    {
        // A rope that is already registered changes nothing, including the dirty flag.
        if (!registeredRopes.Contains(rope))
        {
            registeredRopes.Add(rope);
            isDirty = true;

            // A copy per rope lets Render set that rope's _SegmentOffset and texture without
            // touching the shared asset or the other ropes. A rope whose material was null when it
            // registered gets no copy, and Render skips it.
            if (rope.RopeMaterial != null && !ropeMaterials.ContainsKey(rope))
            {
                ropeMaterials[rope] = new Material(rope.RopeMaterial);
            }
        }
    }

    /// <summary>
    /// ロープをマネージャーから除外し isDirty を立てる。
    /// ロープ用の Material インスタンスと ComputeBuffer（argsBuffers）を解放する。
    /// </summary>
    public void UnregisterRope(GPURope rope)
    {
        if (registeredRopes.Contains(rope))
        {
            registeredRopes.Remove(rope);
            isDirty = true;

            // Removing the rope's material copy and args buffer here keeps Render from drawing it
            // and frees its GPU memory at once.
            if (ropeMaterials.ContainsKey(rope))
            {
                UnityEngine.Object.Destroy(ropeMaterials[rope]);
                ropeMaterials.Remove(rope);
            }

            if (argsBuffers.ContainsKey(rope))
            {
                argsBuffers[rope]?.Release();
                argsBuffers.Remove(rope);
            }
        }
    }

    /// <summary>
    /// GPU 物理演算の1物理ステップ分を Dispatch する。
    /// 毎物理ステップ呼び出す。
    /// RebuildBuffers は isDirty が true のときのみ実行する。
    /// 詳細なパターンは各処理ブロック直前のインラインコメントを参照。
    /// </summary>
    public void FixedUpdate()
    {
        // Neither the rebuild nor the stabilization counters run without ropes or a shader.
        if (registeredRopes.Count == 0 || ropePhysicsCompute == null)
            return;

        // RebuildBuffers の検討条件:
        // ロープが登録・解除されたフレームにのみ再構築する。
        // バッファ再構築には ComputeBuffer.Release → new → SetData が含まれるため
        // 毎フレームの再実行はパフォーマンス上キツい。
        if (isDirty)
        {
            RebuildBuffers();
            isDirty = false;
        }

       foreach (var rope in registeredRopes)
        {
            // The counters advance before UpdatePhysics decides what to dispatch, so the step on
            // which a rope reaches its count already integrates.
            rope.UpdateStabilization();
        }

        // There is nothing to simulate when no segment data has been built.
        if (allSegmentData == null || allSegmentData.Length == 0)
            return;

        UpdatePhysics();
    }

    private void UpdatePhysics()
    {
        // いずれかのロープが isStabilizing = true（= いずれか一つでも）の場合、
        // ApplyForceBuffer と VerletIntegration の Dispatch をスキップする。
        bool anyRopeStabilizing = registeredRopes.Any(r => r.IsStabilizing);

        // ==================== グローバル定数の更新 ====================
        ropePhysicsCompute.SetFloat("Damping", damping);
        ropePhysicsCompute.SetVector("Gravity", gravity);
        ropePhysicsCompute.SetFloat("DeltaTime", Time.fixedDeltaTime);
        // This is the total across all ropes, not one rope's count.
        ropePhysicsCompute.SetInt("SegmentCount", allSegmentData.Length);
        ropePhysicsCompute.SetFloat("MaxVelocity", maxVelocity);

        // ForceBuffer テクスチャが存在する場合のみ有効化する
        var forceTex = Shader.GetGlobalTexture("_ForceTex");
        // Without the global force texture, a black placeholder is bound and the strength is zero.
        if (forceTex != null)
        {
            ropePhysicsCompute.SetTexture(kernelApplyForceBuffer, "ForceTexture", forceTex);
            // When the texture is present, the bounds are read from the global _ForceBounds on
            // every step along with it.
            ropePhysicsCompute.SetVector("ForceBounds", Shader.GetGlobalVector("_ForceBounds"));
            ropePhysicsCompute.SetFloat("ForceBufferStrength", forceBufferStrength);
        }
        else
        {
            ropePhysicsCompute.SetTexture(kernelApplyForceBuffer, "ForceTexture", Texture2D.blackTexture);
            ropePhysicsCompute.SetFloat("ForceBufferStrength", 0f);
        }

        // Rounds up to groups of 64. For example, 130 segments give (130 + 63) / 64 = 3 groups, or
        // 192 threads. Max keeps at least one group.
        int segmentGroupCount = Mathf.Max(1, (allSegmentData.Length + 63) / 64);
        // A missing buffer gives zero groups. For example, a rope of exactly 2 segments has one
        // constraint, which is even, so the odd buffer stays null.
        int evenConstraintGroupCount = evenConstraintBuffer != null ? Mathf.Max(1, (evenConstraintBuffer.count + 63) / 64) : 0;
        int oddConstraintGroupCount  = oddConstraintBuffer  != null ? Mathf.Max(1, (oddConstraintBuffer.count  + 63) / 64) : 0;

        // ==================== Dispatch Pipeline ====================

        // anyRopeStabilizing = false（通常時）:
        //   ApplyForceBuffer → VerletIntegration
        //   「外力バッファ → 速度を進める → 位置へ反映」の順で適用する。
        if (!anyRopeStabilizing)
        {
            // The force pass runs before integration within the same step, and both use the
            // segment group count.
            ropePhysicsCompute.Dispatch(kernelApplyForceBuffer, segmentGroupCount, 1, 1);
            ropePhysicsCompute.Dispatch(kernelVerletIntegration, segmentGroupCount, 1, 1);
        }

        // anyRopeStabilizing = true（停止中）:
        //   VerletIntegration をスキップし、ApplyConstraints だけを回す。

        // ==================== ApplyConstraints ====================
        // 2カーネル分割:
        // even 制約（0,2,4,...）→ odd 制約（1,3,5,...）の順に実行する。
        // 同一カーネル内で隣接セグメント制約を並列処理するとセグメント間参照が競合
        // するため、even/odd を分けて実行している。
        // ロープ内の制約番号が偶数 → even バッファ
        // ロープ内の制約番号が奇数 → odd  バッファ
        // （RebuildBuffers でこの振り分けが行われる）
        for (int i = 0; i < constraintIterations; i++)
        {
            // For a rope starting at offset 30, even constraints join 30–31, 32–33 and 34–35, and
            // odd ones join 31–32 and 33–34. Within one dispatch no segment is touched by two
            // constraints, and the offsets keep different ropes apart as well.
            if (evenConstraintGroupCount > 0)
            {
                // One kernel serves both lists, so the Constraints binding and ConstraintCount are
                // swapped before each dispatch.
                ropePhysicsCompute.SetBuffer(kernelApplyConstraints, "Constraints", evenConstraintBuffer);
                ropePhysicsCompute.SetInt("ConstraintCount", evenConstraintBuffer.count);
                ropePhysicsCompute.Dispatch(kernelApplyConstraints, evenConstraintGroupCount, 1, 1);
            }

            if (oddConstraintGroupCount > 0)
            {
                ropePhysicsCompute.SetBuffer(kernelApplyConstraints, "Constraints", oddConstraintBuffer);
                ropePhysicsCompute.SetInt("ConstraintCount", oddConstraintBuffer.count);
                ropePhysicsCompute.Dispatch(kernelApplyConstraints, oddConstraintGroupCount, 1, 1);
            }
        }

        // ==================== CalculateRotation ====================
        // 位置更新・制約解決が終わった後に一度だけ実行する。
        // フレームの最終的な位置から回転角度を一度だけ計算する。
        ropePhysicsCompute.Dispatch(kernelCalculateRotation, segmentGroupCount, 1, 1);
    }

    /// <summary>
    /// 登録済みロープからセグメント・制約データと ComputeBuffer を構築する。
    /// isDirty が true のときのみ、FixedUpdate 内で呼び出される。
    /// </summary>
    private void RebuildBuffers()
    {
        // The offsets are rebuilt from scratch in the loop below, in registeredRopes order.
        ropeSegmentOffsets.Clear();

        if (registeredRopes.Count == 0)
        {
            // With no ropes, the buffers and CPU arrays are cleared so that FixedUpdate and Render
            // both stop early.
            ReleaseGPUBuffers();
            allSegmentData = null;
            allEvenConstraintData = null;
            allOddConstraintData = null;
            return;
        }

        // Sums SegmentCount, which each rope sets in InitializeFromSpline.
        int totalSegments = registeredRopes.Sum(r => r.SegmentCount);

        if (totalSegments == 0) return;

        allSegmentData = new GPURope.RopeSegmentGPU[totalSegments];

        List<ConstraintData> evenConstraints = new List<ConstraintData>();
        List<ConstraintData> oddConstraints = new List<ConstraintData>();

        int segmentOffset = 0;

        foreach (var rope in registeredRopes)
        {
            ropeSegmentOffsets[rope] = segmentOffset;

            // Every rebuild re-uploads each rope's initial spline state, so a registration or
            // removal anywhere restarts all ropes from their rest poses.
            var ropeSegments = rope.GenerateInitialSegmentData();
            var ropeDistances = rope.GetSegmentDistances();

            for (int i = 0; i < ropeSegments.Length; i++)
            {
                allSegmentData[segmentOffset + i] = ropeSegments[i];
            }

            // Example: ropes of 30 and 20 segments have 29 and 19 constraints, split 15/14 and
            // 10/9. This gives 25 even and 23 odd constraints, and the second rope's indices start
            // at 30.
            for (int i = 0; i < ropeDistances.Length; i++)
            {
                ConstraintData constraint = new ConstraintData
                {
                    segmentIndex1 = segmentOffset + i,
                    segmentIndex2 = segmentOffset + i + 1,
                    targetDistance = ropeDistances[i]
                };

                if (i % 2 == 0)
                    evenConstraints.Add(constraint);
                else
                    oddConstraints.Add(constraint);
            }

            // Advancing by the rope's own segment count keeps its range contiguous and directly
            // after the previous rope's range.
            segmentOffset += ropeSegments.Length;
        }

        allEvenConstraintData = evenConstraints.ToArray();
        allOddConstraintData = oddConstraints.ToArray();

        // The old buffers are released only now, after the CPU arrays are built, and the new ones
        // are created and bound right after.
        ReleaseGPUBuffers();

        segmentBuffer = new ComputeBuffer(totalSegments, GPURope.RopeSegmentGPU.Stride);
        segmentBuffer.SetData(allSegmentData);

        // An empty list leaves its buffer null, which UpdatePhysics turns into zero constraint
        // groups.
        if (allEvenConstraintData.Length > 0)
        {
            evenConstraintBuffer = new ComputeBuffer(allEvenConstraintData.Length, ConstraintData.Stride);
            evenConstraintBuffer.SetData(allEvenConstraintData);
        }

        if (allOddConstraintData.Length > 0)
        {
            oddConstraintBuffer = new ComputeBuffer(allOddConstraintData.Length, ConstraintData.Stride);
            oddConstraintBuffer.SetData(allOddConstraintData);
        }

        // Only Segments is bound here. Constraints is rebound per dispatch, and ForceTexture on
        // every step, in UpdatePhysics.
        ropePhysicsCompute.SetBuffer(kernelApplyForceBuffer, "Segments", segmentBuffer);
        ropePhysicsCompute.SetBuffer(kernelVerletIntegration, "Segments", segmentBuffer);
        ropePhysicsCompute.SetBuffer(kernelApplyConstraints, "Segments", segmentBuffer);
        ropePhysicsCompute.SetBuffer(kernelCalculateRotation, "Segments", segmentBuffer);

        if (logInfo)
        {
            Debug.Log($"[GPURopeManager] Buffers rebuilt. " +
                      $"Ropes: {registeredRopes.Count}, " +
                      $"Segments: {totalSegments}, " +
                      $"Constraints: {allEvenConstraintData.Length}/{allOddConstraintData.Length}");
        }
    }

    /// <summary>
    /// 登録された各ロープを Quad + Shader Instancing で描画する。
    /// 各ロープは、セグメント情報を持つ ComputeBuffer を Material に渡し、
    /// Shader 側でインスタンスごとのセグメント位置・回転を参照して
    /// Sprite を配置する。
    /// FixedUpdate で行われた Compute Shader の物理計算後に呼び出す前提。
    /// </summary>
    public void Render()
    {
        // Nothing is drawn before the first rebuild has created the segment buffer.
        if (segmentBuffer == null || registeredRopes.Count == 0) return;

        int globalOffset = 0;

        foreach (var rope in registeredRopes)
        {
            // Skipped ropes still advance globalOffset, so later ropes keep the ranges
            // RebuildBuffers gave them.
            if (rope.RopeSprite == null || !ropeMaterials.ContainsKey(rope))
            {
                globalOffset += rope.SegmentCount;
                continue;
            }

            Material renderMat = ropeMaterials[rope];
            int segCount = rope.SegmentCount;

            // マテリアルへの反映
            renderMat.SetBuffer("_SegmentBuffer", segmentBuffer);
            renderMat.SetInt("_SegmentOffset", globalOffset);
            renderMat.SetTexture("_MainTex", rope.RopeSprite.texture);
            renderMat.SetVector("_SpriteScale", rope.SpriteScale);
            renderMat.SetFloat("_RotationOffset", rope.RotationOffset);

            // 各ロープ用の Args Buffer を取得、または生成する
            if (!argsBuffers.ContainsKey(rope))
            {
                argsBuffers[rope] = new ComputeBuffer(
                    1,
                    sizeof(uint) * 5,
                    ComputeBufferType.IndirectArguments
                );
            }
            ComputeBuffer argsBuffer = argsBuffers[rope];

            // 6 is the index count of a two-triangle quad and is used when no mesh is set.
            _cachedArgs[0] = quadMesh != null ? quadMesh.GetIndexCount(0) : 6;
            // One instance per segment of this rope; together with _SegmentOffset this selects the
            // rope's range in the shared buffer.
            _cachedArgs[1] = (uint)segCount;
            _cachedArgs[2] = 0;
            _cachedArgs[3] = 0;
            _cachedArgs[4] = 0;
            argsBuffer.SetData(_cachedArgs);

            // 描画実行
            Graphics.DrawMeshInstancedIndirect(
                quadMesh,                                    // Draw 対象 Mesh
                0,                                           // Submesh Index
                renderMat,                                   // Material
                new Bounds(Vector3.zero, Vector3.one * 10000f),  // Bounds (広く取っておく)
                argsBuffer,                                  // Instance 数を収めた Indirect Buffer
                0,                                           // Args のオフセット
                null,                                        // Material Property Block
                castShadows ? ShadowCastingMode.On : ShadowCastingMode.Off,  // 影
                receiveShadows,                              // 影受け
                0,                                           // Layer
                null,                                        // Camera
                LightProbeUsage.BlendProbes                  // LightProbe
            );

            // The offset advances by this rope's count to match the order used in RebuildBuffers.
            globalOffset += segCount;
        }
    }

    /// <summary>セグメント・制約の全 ComputeBuffer を解放する。複数回呼び出しても安全。</summary>
    private void ReleaseGPUBuffers()
    {
        // Nulling after release is what makes repeated calls harmless and lets the null checks
        // elsewhere detect missing buffers.
        segmentBuffer?.Release();
        evenConstraintBuffer?.Release();
        oddConstraintBuffer?.Release();

        segmentBuffer = null;
        evenConstraintBuffer = null;
        oddConstraintBuffer = null;
    }

    /// <summary>セグメント描画用の 1×1 Unity Quad メッシュを生成する。</summary>
    private Mesh CreateQuadMesh()
    {
        // Centered on the origin and 1 unit on each side, with UVs covering the whole texture.
        // Triangles 0-2-1 and 2-3-1 split it along the diagonal from vertex 1 to vertex 2.
        Mesh mesh = new Mesh();
        mesh.name = "RopeQuad";

        Vector3[] vertices = new Vector3[]
        {
            new Vector3(-0.5f, -0.5f, 0),
            new Vector3( 0.5f, -0.5f, 0),
            new Vector3(-0.5f,  0.5f, 0),
            new Vector3( 0.5f,  0.5f, 0)
        };

        Vector2[] uv = new Vector2[]
        {
            new Vector2(0, 0),
            new Vector2(1, 0),
            new Vector2(0, 1),
            new Vector2(1, 1)
        };

        int[] triangles = new int[] { 0, 2, 1, 2, 3, 1 };

        mesh.vertices = vertices;
        mesh.uv = uv;
        mesh.triangles = triangles;
        mesh.RecalculateNormals();
        mesh.RecalculateBounds();

        return mesh;
    }
}
