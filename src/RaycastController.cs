using UnityEngine;

/// <summary>
/// Base for ray-based movers: holds the collider, ray origins at its corners and the spacing
/// between rays.
/// </summary>
[RequireComponent(typeof(Collider2D))]
public class RaycastController : MonoBehaviour
{
    public struct RaycastOrigins // 스냅샷 보유 이유는 프레임마다 무빙오브젝스 -> 인풋 -> 캐릭터 무빙의 순서로 진행됨. 즉 무빙오브젝에서 이동한 충돌체 확인에 시간이 걸림.
    {
        public Vector2 topLeft;
        public Vector2 topRight;
        public Vector2 bottomLeft;
        public Vector2 bottomRight;
        public Vector2 topCenter;
        public Vector2 bottomCenter;
        public Vector2 centerLeft;
        public Vector2 centerRight;
    }

    /// <summary>
    /// Rays start this far inside the collider so a contact surface is still hit and movement stops
    /// just short of it.
    /// </summary>
    protected const float skinWidth = 0.015f; // 레이를 쏴서 충돌체를 체크할 때 레이 조금 들어감
    [FoldoutGroup("[래퍼런스]")]
    [SerializeField] protected Collider2D collider2D;

    public RaycastOrigins RayOrigins;

    #region 프로퍼티

    public int HorizontalRayCount { get; set; }
    public int VerticalRayCount { get; set; }
    public float HorizontalRaySpacing { get; set; }
    public float VerticalRaySpacing { get; set; }

    public Vector3 RotUpDir { get; protected set; }
    public Vector3 RotRightDir { get; protected set; }
    
    public Vector2 ColliderSize { get; protected set; }
    public Collider2D Collider2D => collider2D;
    public float SkinWidth => skinWidth;

    #endregion

    [FoldoutGroup("[레이캐스트 설정]")]
    [SerializeField,Range(0.05f, 1f)] protected float dstBetweenRays = 0.25f; // 레이캐스팅 광선 간격

    protected virtual void Awake()
    {
        collider2D = GetComponent<Collider2D>();
    }

    /// <summary>
    /// 콜라이더 중심점에서 사방으로 갈라져나온 월드 좌표를 레이원에 SET
    /// </summary>
    public void UpdateRaycastOrigins() // Collider는 상황에 따라 바뀌기 때문에 필요할 때마다 Update 
    {
        Bounds bounds = Collider2D.bounds;
        // Half sizes come from ColliderSize set in CalculateRaySpacing, not from the current
        // bounds, so they must be computed before this runs.
        float horizontalOffset = ColliderSize.x * 0.5f;
        float verticalOffset = ColliderSize.y * 0.5f;

        // Origins follow the transform's rotation, so a character rotated onto a wall or ceiling
        // casts along its own up and right.
        RotUpDir = transform.TransformDirection(0, 1, 0);
        RotRightDir = transform.TransformDirection(1, 0, 0);

        Vector3[] rotDir = new Vector3[4];

        rotDir[(int)PositionStandard.BottomLeft] = bounds.center - RotRightDir * horizontalOffset - RotUpDir * verticalOffset;
        rotDir[(int)PositionStandard.BottomRight] = bounds.center + RotRightDir * horizontalOffset - RotUpDir * verticalOffset;
        
        rotDir[(int)PositionStandard.TopRight] = bounds.center + RotRightDir * horizontalOffset + RotUpDir * verticalOffset;
        rotDir[(int)PositionStandard.TopLeft] = bounds.center - RotRightDir * horizontalOffset + RotUpDir * verticalOffset;

        RayOrigins.bottomLeft = rotDir[(int)PositionStandard.BottomLeft];
        RayOrigins.bottomRight = rotDir[(int)PositionStandard.BottomRight];
        RayOrigins.topRight = rotDir[(int)PositionStandard.TopRight];
        RayOrigins.topLeft = rotDir[(int)PositionStandard.TopLeft];

        RayOrigins.bottomCenter = rotDir[(int)PositionStandard.BottomLeft] + RotRightDir * horizontalOffset;
        RayOrigins.topCenter = rotDir[(int)PositionStandard.TopLeft] + RotRightDir * horizontalOffset;
        RayOrigins.centerLeft = rotDir[(int)PositionStandard.BottomLeft] + RotUpDir * verticalOffset;
        RayOrigins.centerRight = rotDir[(int)PositionStandard.BottomRight] + RotUpDir * verticalOffset;

        Debug.DrawLine(RayOrigins.bottomRight, RayOrigins.bottomLeft, Color.blue);
        Debug.DrawLine(RayOrigins.topRight, RayOrigins.topLeft, Color.blue);
    }

    public void CalculateRaySpacing() // 레이 몇 개나 쏠지, 얼만큼의 간격으로 쏠지 저장
    {
        Bounds bounds = collider2D.bounds; // 콜라이더 바운드 정보를 받아옴

        float width = bounds.size.x;
        float height = bounds.size.y;

        ColliderSize = new Vector2(width, height);

        // Needs at least two rays per side; a dimension under 1.5 times dstBetweenRays rounds to 1
        // and the spacing below divides by zero.
        HorizontalRayCount = Mathf.RoundToInt(height / dstBetweenRays); // 레이캐스팅 할 횟수
        VerticalRayCount = Mathf.RoundToInt(width / dstBetweenRays);

        // Dividing by count minus one puts the first and last rays exactly on the edges; e.g.
        // height 1 with 0.25 gives 4 rays spaced 0.333 apart.
        HorizontalRaySpacing = height / (HorizontalRayCount - 1); // 만약 RayCount가 height/dst만큼 나올 경우 뒤에서 h/d 번째 레이에서 폴스 나옴 -> raycount - 1
        VerticalRaySpacing = width / (VerticalRayCount - 1);
    }
}
