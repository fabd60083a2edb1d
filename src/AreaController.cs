/*
 * Reads the outline of the attached PolygonCollider2D once at start and exposes a width and height
 * measured between its first three vertices. It also holds inspector-set skill-point values.
 */
using UnityEngine;
using VelvaBex;

public class AreaController : MonoBehaviour
{
    public int MaxSkillPoint;
    public int[] i_SkillPoint;
    public int i_SkillDecreasePoint;
    public float f_SkillPointDecreaseTime;

    [HideInInspector]
    public Vector2[] AreaPoints;

    private PolygonCollider2D polygonCollider;

    private void Start()
    {
        polygonCollider = GetComponent<PolygonCollider2D>();
        // AreaPoints is filled only here, so GetWidth and GetHeight fail until Start has run. They
        // need at least two and three points respectively.
        AreaPoints = polygonCollider.points;
    }

    public float GetWidth()
    {
        // This is the x distance from point 0 to point 1. For example, points (5,2) and (-5,2)
        // give 10, and the result turns negative if point 1 lies to the right.
        return AreaPoints[0].x - AreaPoints[1].x;
    }

    public float GetHeight()
    {
        return AreaPoints[1].y - AreaPoints[2].y;
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        int layer = collision.gameObject.layer;

        if (layer == VelvaBex.LayerMask.GetLayer.Player)
        {

        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        int layer = collision.gameObject.layer;

        if (layer == VelvaBex.LayerMask.GetLayer.Player)
        {

        }
    }
}
