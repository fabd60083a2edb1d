/*
 * Spawn marker that waits until its animator enters the state named by aniName. If a clip is
 * playing, it then waits for the state's normalized time to pass 1 and destroys itself; with no
 * clip, it stays alive. While enabled, it is registered with the time manager, so its animator
 * speed follows the game time scale.
 */
using System.Collections;
using UnityEngine;

public class EnemySpawnStamp : MonoBehaviour, ITimeObject
{
    public string aniName = "";
    public Animator animator;

    private void OnEnable()
    {
        Singleton<GameManager>.Instance.TimeManager.SubscribeTimeObject(transform, this, true);
    }

    private IEnumerator Start()
    {
        while (!animator.GetCurrentAnimatorStateInfo(0).IsName(aniName))
        {
            yield return null;
        }

        if (animator.GetCurrentAnimatorClipInfo(0).Length == 0)
        {
            yield break;
        }

        while (animator.GetCurrentAnimatorStateInfo(0).normalizedTime <= 1f)
        {
            yield return null;
        }

        Destroy(gameObject);
    }

    private void OnDisable()
    {
        Singleton<GameManager>.Instance.TimeManager.DescribeTimeObject(transform);
    }

    public void OnTimeScaleChanged(float timeScale)
    {
        animator.speed = timeScale;
    }
}
