/*
 * Each physics step keeps this object at the main camera's x, with y and z fixed to the offset's x
 * and y.
 */
using UnityEngine;

public class WaterCameraController : MonoBehaviour
{
    [SerializeField] Vector2 offset = new Vector2(13.6f, -22.5f);

    private void FixedUpdate()
    {
        if(Singleton<GameManager>.Instance != null)
        {
            transform.position = new Vector3(Singleton<GameManager>.Instance.MainCamera.transform.position.x, offset.x, offset.y);
        }
    }
}
