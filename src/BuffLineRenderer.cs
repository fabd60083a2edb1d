/*
 * Copies the assigned material onto the line, then each frame moves the line's second point to the
 * target while one is set.
 */
using UnityEngine;

public class BuffLineRenderer : MonoBehaviour
{
    public LineRenderer line;
    public Transform target;
    public Material material;

    private void Start()
    {
        Material mat = new Material(material);
        line.material = mat;
    }

    private void Update()
    {
        if (target != null)
        {
            line.SetPosition(1, target.position);
        }
    }
}
