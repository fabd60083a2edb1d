/*
 * Positions an indicator for the first thrown shuriken once it has hit something. The arrow slides
 * along a rectangle, width by height world units and centred on the camera, to where the ray from
 * that centre toward the shuriken leaves it. It is shown only while the shuriken is in front of
 * the camera but outside the viewport. It points from the player toward the shuriken.
 */
using DG.Tweening;
using JetBrains.Annotations;
using System.Linq;
using UnityEngine;
using VelvaBex.RunTime;

public class ShurikenAimKM : MonoBehaviour
{
    public SpriteRenderer render;

    [Header("직사각형 경로 설정")]
    public Camera cam;
    private Transform target;

    Vector3 center;
    Vector3 resultPos;

    [SerializeField] float width = 10f;
    [SerializeField] float height = 10f;

    // 스무딩 파라미터
    [Header("스무딩 설정")]
    [SerializeField] float smoothingTime = 0.05f; 
    private Vector3 arrowVelocity = Vector3.zero;

    private void LateUpdate()
    {
        PlayerStateMachine stateMachine = Singleton<GameManager>.Instance.PlayerStateMachine;
        if (stateMachine.ThrowingShurikens.Count <= 0)
        {
            render.enabled = false;
            return;
        }

        // Until the first shuriken reports a hit, the method returns early and leaves the renderer
        // and position as they were.
        if (stateMachine.ThrowingShurikens.First().IsHit)
        {
            target = stateMachine.ThrowingShurikens.First().transform;
        }
        else
        {
            return;
        }
        Vector3 viewportPos = cam.WorldToViewportPoint(target.position);

        // 2. 카메라 시점 밖으로 나갔는지 판단 (z축이 카메라 앞에 있고, x,y가 0~1 범위 밖일 때)
        bool isOutside = viewportPos.z > 0 &&
                         (viewportPos.x < 0 || viewportPos.x > 1 ||
                          viewportPos.y < 0 || viewportPos.y > 1);

        render.enabled = isOutside;

        center = cam.transform.position;
        center.z = 0;

        float halfWidth = width * 0.5f;
        float halfHeight = height * 0.5f;

        Vector3 p1 = center + new Vector3(halfWidth, halfHeight, 0);  // 우상단
        Vector3 p2 = center + new Vector3(halfWidth, -halfHeight, 0); // 우하단
        Vector3 p3 = center + new Vector3(-halfWidth, -halfHeight, 0); // 좌하단
        // Top-left corner; the four points run clockwise, so each side goes from points[i] to
        // points[i + 1].
        Vector3 p4 = center + new Vector3(-halfWidth, halfHeight, 0);

        Vector2 dir = target.position - new Vector3(center.x, center.y, 0);
        var points = new Vector2[]
        {
            new Vector2(p1.x, p1.y),
            new Vector2(p2.x, p2.y),
            new Vector2(p3.x, p3.y),
            new Vector2(p4.x, p4.y)
        };

        Vector2 origin = new Vector2(center.x, center.y);

        for (int i = 0; i < 4; i++)
        {
            Vector2 a = points[i];
            Vector2 b = points[(i + 1) % 4];
            Vector2 sideVec = b - a;

            float denominator = (sideVec.x * dir.y - sideVec.y * dir.x);
            if (Mathf.Abs(denominator) > 0.000001f)
            {
                Vector2 diff = origin - a;
                // t is the position along the side (0 to 1) and u the distance along dir; a 10 by
                // 10 rectangle at (0,0) with a target at (20,5) gives t 0.375 and u 0.25 on the
                // right side, so resultPos is (5, 1.25).
                float t = (diff.x * dir.y - diff.y * dir.x) / denominator;
                float u = (diff.x * sideVec.y - diff.y * sideVec.x) / denominator;

                if (t >= 0 && t <= 1 && u >= 0)
                {
                    // If no side matches, as when dir is zero, the previous result is kept.
                    resultPos = a + sideVec * t;
                }
            }
        }

        transform.position = Vector3.SmoothDamp(transform.position, resultPos, ref arrowVelocity, smoothingTime);

        // 화살표 회전: 타겟 방향 계산
        Vector3 directionToTarget = (target.transform.position - Singleton<GameManager>.Instance.PlayerStateMachine.transform.position).normalized;
        if (directionToTarget.sqrMagnitude > 0.001f)
        {
            // up 벡터를 타겟 방향으로 지정하여 화살표가 타겟을 가리키게 함
            transform.up = directionToTarget;
        }
    }
}
