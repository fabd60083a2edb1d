/*
 * Fetches the sprite renderer's material, counts down from 1 by disappearSpeed once per physics
 * step, then destroys the object.
 */
using System.Collections;
using UnityEngine;

public class PlayerIllusition : MonoBehaviour
{
    // Shader 파라미터 ID
    readonly int DissolveAmount = Shader.PropertyToID("_DissolveAmount");
    Material material;

    [SerializeField]
    private float disappearSpeed;

    IEnumerator Start()
    {
        // material 컴포넌트 참조해오기
        material = GetComponent<SpriteRenderer>().material;

        float counter = 1; 
        while (counter > 0)
        {
            // For example, 0.25 ends after four fixed steps; a zero or negative speed never ends
            // the loop.
            counter -= disappearSpeed;

            yield return new WaitForFixedUpdate();
        }

        Destroy(gameObject);
    }
}
