/*
 * Shows an enemy's health bar that stays hidden until damage arrives, then cuts the fill sprite to
 * the remaining ratio and shows it for ActiveTime seconds. On death the bar detaches from its
 * parent, hides two fill layers and deactivates itself after a delay that depends on the killer.
 * OnDisable stops the pending death coroutine.
 */
#region

using System.Collections;
using VelvaBex.RunTime;
using Enemy;
using Enemy.StateMachine;
using Sirenix.OdinInspector;
using UnityEngine;

#endregion

public class EnemyUIBar : MonoBehaviour
{
    #region 래퍼런스

    [FoldoutGroup("[래퍼런스]")]
    [SerializeField] private SpriteRenderer[] fillRenderers;
    [FoldoutGroup("[래퍼런스]")]
    [SerializeField] private SpriteRenderer backgroundRenderer;
    [FoldoutGroup("[래퍼런스]")]
    [SerializeField] private SpriteCutter spriteCutter;
    
    #endregion

    #region 변수

    [FoldoutGroup("[변수]")]
    [SerializeField] private float ActiveTime;

    #endregion

    private float previousDamagedRatio = 1;

    void Start()
    {
        SetActivateRenderer(false);
    }

    public void AllFill()
    {
        spriteCutter.Reset();
    }

    public void OnDamaged(float damagedRatio, DamageInfo damageInfo)
    {
        // Damage is ignored only when the grandparent transform is not a registered enemy and the
        // damage has no source.
        if (Singleton<GameManager>.Instance.GetEnemy(transform.parent.parent) == null && damageInfo.Source == null) 
            return;
        
        SetActivateRenderer(true);

        // At zero, the bar is first cut to half the previous ratio and then to zero, e.g. previous
        // 0.4 cuts at 0.2, then 0.
        if (damagedRatio <= 0)
        {
            spriteCutter.CutSpriteDiagonally(previousDamagedRatio/2);
        }
        
        spriteCutter.CutSpriteDiagonally(damagedRatio);
        
        previousDamagedRatio = damagedRatio;
        
        BarActive();

        if (damagedRatio <= 0)
        {
            backgroundRenderer.gameObject.SetActive(false);
        }
    }

    public void OnDead(DamageInfo damageInfo)
    {
        // Unparenting keeps the bar active and in place when the parent enemy is disabled.
        transform.SetParent(null);

        StartCoroutine(OnDeadGameObjectSetActiveFalse(damageInfo));
    }
    
    private IEnumerator OnDeadGameObjectSetActiveFalse(DamageInfo damageInfo)
    {
        // Indexes 1 and 2 require at least three fill renderers.
        fillRenderers[1].enabled = false;
        fillRenderers[2].enabled = false;
        
        if (damageInfo.Source != null)
        {
            EnemyStateMachine sourceEnemy = Singleton<GameManager>.Instance.GetEnemy(damageInfo.Source.transform);
            // An enemy killer other than EnemyBombMan delays deactivation by two unscaled seconds,
            // any other source by one frame, and no source not at all.
            if (sourceEnemy != null && sourceEnemy is EnemyBombMan == false)
            {
                yield return new WaitForSecondsRealtime(2f);
            }
            else
            {
                yield return null;
            }
        }

        gameObject.SetActive(false);
    }
    
    public void BarActive()
    {
        if (gameObject.activeInHierarchy == false) 
            return;
        
        SetActivateRenderer(true);

        this.Timer(ActiveTime, () => SetActivateRenderer(false));
    }
    
    public void SetActivateRenderer(bool _active)
    {
        foreach (SpriteRenderer r in fillRenderers)
        {
            r.enabled = _active;
        }

        backgroundRenderer.enabled = _active;
    }

    private void OnDisable()
    {
        StopAllCoroutines();
    }
}
