/*
 * Animates the sprite's _Amount shader value from 1 down toward 0 by bloodSpeed per frame, on a
 * material copy owned by this object.
 */
using System.Collections;
using UnityEngine;

public class WallBlood : MonoBehaviour
{
    private SpriteRenderer render;
    // Shader 파라미터 ID (카멜 케이스)
    private readonly int amount = Shader.PropertyToID("_Amount");

    [SerializeField]
    private float bloodSpeed = 0.1f;

    IEnumerator Start()
    {
        render = GetComponent<SpriteRenderer>();

        render.material = Instantiate(render.material); // 없으면 다른 애들 전부 바뀜
        render.material.SetFloat(amount, 1);

        float runTime = 1;
        while (runTime > 0)
        {
            render.material.SetFloat(amount, runTime);
            runTime -= bloodSpeed;

            yield return null;
        }

        // The last value set inside the loop can stay above zero (with 0.3: 1, 0.7, 0.4, 0.1), so
        // the end value is forced to 0.
        render.material.SetFloat(amount, 0);
    }
}
