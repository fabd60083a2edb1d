/*
 * Points an on-screen arrow toward the first thrown shuriken once that shuriken has hit something
 * and lies off screen. Each LateUpdate projects the shuriken and the player into viewport space
 * and casts a ray from the player toward the shuriken. It then finds where that ray leaves a
 * rectangle inset from the screen edges by ratioX and ratioY. The arrow is moved to that point on
 * the canvas and rotated along the ray, and it is hidden when no such point is needed or found.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShurikenCursorController : MonoBehaviour
{
    [SerializeField] private Canvas canvas;
    [SerializeField] private RectTransform cursor;
    [SerializeField] private Image cursorImg;
    [SerializeField] private float viewRatioY;
    [SerializeField] private float viewRatioX = 0.05f;
    
    [SerializeField] private float ratioX = 0.1f;
    [SerializeField] private float ratioY = 0.1f;

    Camera cam;

    /// <summary>
    /// Caches the main camera once, so a main camera must exist when this component wakes.
    /// </summary>
    void Awake() => cam = Camera.main;

    void LateUpdate()
    {
        var player = GameManager.Instance.PlayerStateMachine;
        
        if(player == null)
            return;
        
        if (player.ThrowingShurikens.Count <= 0)
        {
            cursorImg.enabled = false;
            return;
        }
        
        // Only the first entry of the list is tracked.
        ShurikenObject shuriken = player.ThrowingShurikens[0];
        
        if(shuriken.IsHit == false)
            return;
        
        Vector3 targetViewPos = cam.WorldToViewportPoint(shuriken.transform.position);
        Vector3 playerViewPos = cam.WorldToViewportPoint(player.transform.position);

        
        // Targets inside the viewport widened by viewRatioX and viewRatioY on each side count as
        // visible. For example, viewRatioX 0.05 keeps the arrow hidden for x from -0.05 to 1.05.
        if (targetViewPos.x >= -viewRatioX && targetViewPos.x <= 1 + viewRatioX &&
            targetViewPos.y >= -viewRatioY && targetViewPos.y <= 1 + viewRatioY)
        {
            cursorImg.enabled = false;
            return;
        }

        
        cursorImg.enabled = true;

        Vector2 dir = new Vector2(targetViewPos.x - playerViewPos.x,
            targetViewPos.y - playerViewPos.y);

        // A point behind the camera projects to the opposite side of the screen, so the direction
        // is reversed to point back toward it.
        if (targetViewPos.z <= 0f) dir = -dir;

        // When the player and the shuriken share a viewport point, there is no direction to point
        // in.
        if (dir.sqrMagnitude < 1e-8f)
        {
            cursorImg.enabled = false;
            return;
        }

        Vector2 margin = new Vector2(Mathf.Clamp01(ratioX), Mathf.Clamp01(ratioY));

        // The smallest positive t over the four inset edges is where the ray first leaves the
        // rectangle. Example with margins 0.1, the player at (0.5, 0.5) and dir (1, 0.2): the
        // right edge gives t = 0.4 with y = 0.58, which is inside 0.1–0.9; the left and bottom
        // edges give negative t; the top edge gives t = 2 with x = 2.5, which is outside. The
        // arrow therefore sits at (0.9, 0.58).
        float bestT = float.PositiveInfinity;
        Vector2 bestPosVP = default;

        // Skips the left and right edges for a near-vertical direction, to avoid dividing by
        // almost zero.
        if (Mathf.Abs(dir.x) > 1e-6f)
        {
            //왼쪽
            float t = (margin.x - playerViewPos.x) / dir.x;
            if (t > 0)
            {
                float yAt = playerViewPos.y + t * dir.y;
                
                if (yAt >= margin.y && yAt <= 1f - margin.y && t < bestT)
                {
                    bestT = t; 
                    bestPosVP = new Vector2(margin.x, yAt);
                }
            }

            //오른쪽
            t = (1f - margin.x - playerViewPos.x) / dir.x;
            if (t > 0)
            {
                float yAt = playerViewPos.y + t * dir.y;
                if (yAt >= margin.y && yAt <= 1f - margin.y && t < bestT)
                {
                    bestT = t;
                    bestPosVP = new Vector2(1f - margin.x, yAt);
                }
            }
        }

        if (Mathf.Abs(dir.y) > 1e-6f)
        {
            //아래쪽
            float t = (margin.y - playerViewPos.y) / dir.y;
            if (t > 0)
            {
                float xAt = playerViewPos.x + t * dir.x;
                
                if (xAt >= margin.x && xAt <= 1f - margin.x && t < bestT)
                {
                    bestT = t; 
                    bestPosVP = new Vector2(xAt, margin.y);
                }
            }

            
            //위쪽
            t = (1f - margin.y - playerViewPos.y) / dir.y;
            
            if (t > 0)
            {
                float xAt = playerViewPos.x + t * dir.x;
                if (xAt >= margin.x && xAt <= 1f - margin.x && t < bestT)
                {
                    bestT = t;
                    bestPosVP = new Vector2(xAt, 1f - margin.y);
                }
            }
        }

        // No edge is crossed in front of the player, which can happen when the player is itself
        // outside the inset rectangle.
        if (float.IsInfinity(bestT))
        {
            cursorImg.enabled = false;
            return;
        }

        
        // Converts viewport units to pixels; for example, 0.9 on a screen 1920 pixels wide gives x
        // = 1728.
        Vector2 screenPos = new Vector2(bestPosVP.x * Screen.width, bestPosVP.y * Screen.height);

        // Overlay canvases take no camera; other render modes use the canvas camera, or the main
        // camera when none is set.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(
            canvas.transform as RectTransform,
            screenPos,
            canvas.renderMode == RenderMode.ScreenSpaceOverlay
                ? null
                : (canvas.worldCamera != null ? canvas.worldCamera : cam),
            out Vector2 localPos
        );

        cursor.anchoredPosition = localPos;

        float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
        // The rotation follows the ray's angle with a fixed −135° offset; for example, a rightward
        // ray at 0° gives −135°.
        cursor.localRotation = Quaternion.Euler(0f,0f, angle - 135f);
        
    }
}
