/*
 * Moves and scales registered objects each frame so that sprites placed in depth in front of an
 * orthographic camera look perspective-projected, which produces parallax. Objects join through
 * the static Register and Unregister methods, which feed one list shared by every instance.
 * LateUpdate first smooths the camera position. Then, for each object, it splits the offset from
 * that position into depth along the camera's forward axis and sideways parts along its right and
 * up axes. Depth decides visibility and a scale factor, and visible objects have their position
 * and scale rewritten from their stored initial values, with optional rounding.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 오브젝트와 카메라 간의 3D 공간 상대 거리에 기반하여 실시간으로 Transform을 수정하는 Mono 시스템.
/// 런타임 중 2D Parallax 스크롤 효과 구현을 위해 배치된 픽셀아트 오브젝트의 공간 보정을 제공합니다.
/// </summary>
public class ParallaxSystemMono : MonoBehaviour
{
    /// <summary>
    /// Static, so all instances see one registry; Register ignores duplicates.
    /// </summary>
    private static readonly List<ParallaxObjectMono> _parallaxObjects = new List<ParallaxObjectMono>();

    public static void Register(ParallaxObjectMono obj)
    {
        if (!_parallaxObjects.Contains(obj))
        {
            _parallaxObjects.Add(obj);
        }
    }

    public static void Unregister(ParallaxObjectMono obj)
    {
        _parallaxObjects.Remove(obj);
    }

    [Header("카메라 설정")]
    [Tooltip("씬의 메인 Orthographic 카메라를 연결해주세요.")]
    public Camera mainCamera;
    
    [Header("가상 원근 설정")]
    [Tooltip("수직 시야각 (단위: 도)")] 
    public float fovYDegrees = 60f;

    [Header("카메라 떨림 보정 (눈속임)")]
    [Tooltip("카메라 움직임을 얼마나 부드럽게 따라갈지 결정합니다. (0에 가까울수록 즉시 반응)")] 
    public float cameraSmoothTime = 0.08f;
    [Tooltip("이 거리 이상 차이나면 즉시 이동합니다. (텔레포트 대응)")] 
    public float teleportThreshold = 5f;

    [Header("렌더링 보정 (Jitter/Moiré 방지)")]
    [Tooltip("오브젝트의 최종 위치를 카메라의 픽셀 그리드에 맞춥니다. (지터링 방지)")] 
    public bool usePixelSnapping = true;
    [Tooltip("오브젝트의 최종 PPU를 정수 단위로 맞춥니다. (모아레 방지)")] 
    public bool usePpuQuantization = true;

    private Vector3 _smoothVelocity = Vector3.zero;
    private Vector3d _smoothedCamPos; // Parallax 계산을 위한 부드러운 카메라 위치

    void Start()
    {
        if (mainCamera != null)
        {
            _smoothedCamPos = new Vector3d(mainCamera.transform.position);
        }
    }

    /// <summary>
    /// 모든 패럴랙스 오브젝트를 순회하며 카메라의 시야각과 거리 변화에 따른 트랜스폼을 계산하고 적용합니다.
    /// </summary>
    void LateUpdate()
    {
        if (mainCamera == null || _parallaxObjects.Count == 0) return;

        Vector3 currentPos = mainCamera.transform.position;

        // [눈속임 보정] 텔레포트 판단 및 부드러운 이동 계산
        Vector3 finalSmoothedPos;
        // A jump larger than teleportThreshold is followed at once, and the velocity is reset so
        // SmoothDamp does not carry old momentum; if the camera was unset at Start, the smoothed
        // position starts at zero, so the first frame with a distant camera snaps.
        if (Vector3.Distance(_smoothedCamPos.ToVector3(), currentPos) > teleportThreshold)
        {
            // 텔레포트: 즉시 위치 변경
            finalSmoothedPos = currentPos;
            _smoothVelocity = Vector3.zero;
        }
        else
        {
            // SmoothDamp: 부드러운 추종 (미분값 보간)
            finalSmoothedPos = Vector3.SmoothDamp(
                _smoothedCamPos.ToVector3(), 
                currentPos, 
                ref _smoothVelocity, 
                cameraSmoothTime
            );
        }

        // The smoothed position is kept between frames and is the base for both the SmoothDamp on
        // the next frame and all parallax math on this frame.
        _smoothedCamPos = new Vector3d(finalSmoothedPos);

        // [수학 연산 보존] 고정밀도를 위해 내부 계산은 double로 수행
        Vector3d camPos = _smoothedCamPos;
        double camOrthoSize = mainCamera.orthographicSize;
        double camAspect = mainCamera.aspect;

        // 카메라의 로컬 축 벡터
        Quaternion camRot = mainCamera.transform.rotation;
        Vector3 camLookDir = camRot * Vector3.forward; 
        Vector3 camUp = camRot * Vector3.up;
        Vector3 camRight = camRot * Vector3.right;
        
        // mu is the tangent of half the vertical field of view; with 60 degrees it is about 0.577,
        // so thetaInv is about 1.732.
        double mu = Math.Tan(Math.PI / 180.0 * fovYDegrees * 0.5);
        double thetaInv = 1.0 / mu;
        
        double ppu = 16.0;

        foreach (var obj in _parallaxObjects)
        {
            // Entries that are null are skipped rather than removed.
            if (obj == null) continue;

            // Every frame starts from the stored initial position and scale, so results never
            // build up over frames.
            Vector3d initialPos = new Vector3d(obj.initialPosition);
            Vector2 initialScale = new Vector2(obj.initialScale.x, obj.initialScale.y);
            Vector2 spriteSize = obj.spriteSize;

            // 1. 공간 거리 계산 (타깃 오브젝트 - 카메라 뷰 포인트)
            Vector3d vecObjToCam = initialPos - camPos;

            // 2. 로컬 축 투영 (Dot Product)
            double lenLook = vecObjToCam.x * camLookDir.x + vecObjToCam.y * camLookDir.y + vecObjToCam.z * camLookDir.z;
            
            // 카메라 바라보는 방향의 역방향 오브젝트 클리핑
            if (lenLook <= mainCamera.nearClipPlane) 
            {
                // Objects at or behind the near clip distance are hidden, and their transform is
                // left untouched.
                obj.spriteRenderer.enabled = false;
                continue;
            }

            double lenRight = vecObjToCam.x * camRight.x + vecObjToCam.y * camRight.y + vecObjToCam.z * camRight.z;
            double lenUp = vecObjToCam.x * camUp.x + vecObjToCam.y * camUp.y + vecObjToCam.z * camUp.z;
            
            // 3. 가시 영역 (Frustum) 컬링 체크
            double currentViewHeight = lenLook * mu;
            double currentViewWidth = currentViewHeight * camAspect;
            
            float halfDiagonal = (float)(spriteSize.magnitude * 0.5f);

            bool isVisible = Math.Abs(lenRight) <= (currentViewWidth + halfDiagonal) && 
                             Math.Abs(lenUp) <= (currentViewHeight + halfDiagonal);

            obj.spriteRenderer.enabled = isVisible;

            if (isVisible)
            {
                // 4. 가상 스케일(Virtual Scale) 계산
                double newPpu = (camOrthoSize * thetaInv) / lenLook;

                // [모아레 및 규격 정수화]
                if (usePpuQuantization)
                {
                    // Rounds scale to steps of 1/16; for example, 0.53 gives round(8.48) = 8, so
                    // 0.5, and the clamp keeps the smallest step at 1/16.
                    double quantizedPpu = Math.Round(ppu * newPpu);
                    if (quantizedPpu < 1.0) quantizedPpu = 1.0;
                    newPpu = quantizedPpu / ppu;
                }

                // 5. 새로운 렌더링 위치 계산 및 적용
                Vector3d projParams = new Vector3d(camRight.x * lenRight + camUp.x * lenUp, 
                                                    camRight.y * lenRight + camUp.y * lenUp, 
                                                    camRight.z * lenRight + camUp.z * lenUp);
                                                    
                // projParams is the offset perpendicular to the view direction; adding it times
                // (factor − 1) scales that offset toward the camera axis, so a factor of 0.5
                // halves the object's distance from the screen centre.
                Vector3d mappedTargetPos = projParams * (newPpu - 1.0);
                Vector3d finalPosD = initialPos + mappedTargetPos;

                // [지터 및 틀어짐 보정 - 픽셀 스냅 Rounding]
                if (usePixelSnapping)
                {
                    // Only x and y are snapped to the 1/16 grid; z keeps its computed value.
                    finalPosD.x = Math.Round(finalPosD.x * ppu) / ppu;
                    finalPosD.y = Math.Round(finalPosD.y * ppu) / ppu;
                }
                
                Vector3 finalPos = finalPosD.ToVector3();

                // The z scale keeps its current value, so only the sprite plane is scaled.
                Vector3 newScale = new Vector3(
                    (float)(initialScale.x * newPpu),
                    (float)(initialScale.y * newPpu),
                    obj.transform.localScale.z
                );

                obj.transform.position = finalPos;
                obj.transform.localScale = newScale;
            }
        }
    }

    /// <summary>
    /// A double-precision vector for the per-object math; it has only the operators this class
    /// needs, and ToVector3 narrows to float.
    /// </summary>
    private struct Vector3d
    {
        public double x, y, z;
        public Vector3d(double x, double y, double z) { this.x = x; this.y = y; this.z = z; }
        public Vector3d(Vector3 v) { x = v.x; y = v.y; z = v.z; }
        public Vector3 ToVector3() { return new Vector3((float)x, (float)y, (float)z); }
        
        public static Vector3d operator -(Vector3d a, Vector3d b) { return new Vector3d(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3d operator +(Vector3d a, Vector3d b) { return new Vector3d(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3d operator *(Vector3d a, double d) { return new Vector3d(a.x * d, a.y * d, a.z * d); }
    }
}
