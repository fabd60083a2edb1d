/*
 * Simulates a hanging 2D rope on the CPU with Verlet integration. Start lays RopeCount nodes in a
 * vertical line below the object, RopeLength apart. Each FixedUpdate moves the nodes under a
 * gravity vector whose x part swings with a cosine wind, pulls neighbours back to RopeLength
 * apart, and copies the positions into the LineRenderer. Node 0 is pinned to the transform every
 * step, so moving the object drags the rope.
 */
using UnityEngine;
using System.Collections.Generic;

public class CPURopeNode
{
    public Vector2 previousPos;
    public Vector2 nowPos;
    public Vector2 velocity;
    
    public CPURopeNode(Vector2 position)
    {
        previousPos = position;
        nowPos = position;
        velocity = Vector2.zero;
    }
}

public class CPURope : MonoBehaviour
{
    List<CPURopeNode> List_RopeNode = new List<CPURopeNode>();
    [SerializeField] private int RopeCount;
    [SerializeField] private float RopeLength;
    [SerializeField] private float GravityScale;
    /// <summary>
    /// Relaxation passes. CheckContraint runs RopeContraint + 1 passes, so a value of 0 still gives
    /// one pass.
    /// </summary>
    [SerializeField] private int RopeContraint;
    [SerializeField] private float AirResistance;

    LineRenderer lineRenderer;
    Vector2 gravityVector;

    float windTime;

    // Start is called before the first frame update
    void Start()
    {
        lineRenderer = GetComponent<LineRenderer>();
        Vector3 startPos = transform.position;
        for(int i=0; i<RopeCount; i++)
        {
            List_RopeNode.Add(new CPURopeNode((Vector2)startPos)); 
            startPos.y -= RopeLength;
        }
    }
    void FixedUpdate()
    {
        windTime += Time.deltaTime;
        
        gravityVector = new Vector2(Mathf.Cos(windTime), -GravityScale);

        CheckRopePosition();
        CheckContraint();


        DrawRope();

        // windTime wraps at 2π, one period of the wind, so the phase runs on without a jump.
        if(windTime > 2f * Mathf.PI) {
            windTime -= 2f * Mathf.PI;
        }
    }
    private void DrawRope()
    {
        lineRenderer.positionCount = List_RopeNode.Count;
        for (int i = 0; i < List_RopeNode.Count; i++)
        {
            lineRenderer.SetPosition(i, (Vector3)List_RopeNode[i].nowPos);
        }
    }
    void CheckRopePosition()
    {
        for(int i=0; i<RopeCount; i++)
        {
            CPURopeNode now = List_RopeNode[i];
            // The position change since the last step serves as the velocity in units per step, so
            // it is added below without scaling by time.
            now.velocity = now.nowPos - now.previousPos;
            now.previousPos = now.nowPos;
            now.nowPos += gravityVector * Time.deltaTime * Time.deltaTime;
            now.nowPos += now.velocity;
            // Quadratic drag opposite the motion: with AirResistance 2 and a step of 0.1 units,
            // the node is pulled back 2 × 0.01 = 0.02. A zero velocity normalizes to zero, so
            // nodes at rest get no push.
            now.nowPos += -AirResistance * (Mathf.Pow(now.velocity.magnitude, 2)) * now.velocity.normalized;
        }
    }

    void CheckContraint()
    {
        List_RopeNode[0].nowPos = (Vector2)transform.position;
        for(int i=0; i<=RopeContraint; i++)
        {
            for (int j = 0; j < List_RopeNode.Count - 1; j++)
            {
                float distance = (List_RopeNode[j].nowPos - List_RopeNode[j + 1].nowPos).magnitude;
                // This is negative when the link is stretched: RopeLength 0.5 and distance 0.7
                // give -0.2. The vector then points from j+1 back toward j, and the two half moves
                // close the gap to 0.5.
                float contraintDistance = RopeLength - distance;
                Vector2 contraintVector = (List_RopeNode[j + 1].nowPos - List_RopeNode[j].nowPos).normalized * contraintDistance;
                // Node 0 stays pinned to the transform, so only its neighbour moves, by half the
                // error.
                if (j == 0)
                {
                    List_RopeNode[j + 1].nowPos += contraintVector * 0.5f;
                }
                else
                {
                    List_RopeNode[j].nowPos -= contraintVector * 0.5f;
                    List_RopeNode[j + 1].nowPos += contraintVector * 0.5f;
                }
            }
        }
    }
}
