using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ObjectPoolingManager : ITimeObject
{
    public EffectPoolingManager EffectPoolingManager = new EffectPoolingManager();
    public PlayerRunTimeEffectManager PlayerRunTimeEffectManager = new PlayerRunTimeEffectManager();
    public OilPaintPoolingManager OilPaintPoolingManager = new OilPaintPoolingManager();
    public ProjectilePoolingManager ProjectilePoolingManager = new ProjectilePoolingManager();
    public SimpleRigidbody2DSpawnerPoolingManager SimpleRigidbody2DSpawnerPoolingManager = new SimpleRigidbody2DSpawnerPoolingManager();

    private float timeScale = 1f;
    public void Initialize(Transform parent)
    {
        EffectPoolingManager.Initialize(parent);
        PlayerRunTimeEffectManager.Initialize(parent);
        OilPaintPoolingManager.Initialize(parent);
        ProjectilePoolingManager.Initialize(parent);
        SimpleRigidbody2DSpawnerPoolingManager.Initialize(parent);
        
        GameManager.Instance.TimeManager.SubscribeTimeObject(parent, this, true);
    }

    public virtual IEnumerator OnSceneChanged()
    {
        EffectPoolingManager.ReleaseAll();
        PlayerRunTimeEffectManager.ReleaseAll();
        OilPaintPoolingManager.ReleaseAll();
        ProjectilePoolingManager.ReleaseAll();
        SimpleRigidbody2DSpawnerPoolingManager.ReleaseAll();

        yield return new WaitForSeconds(Time.fixedDeltaTime * 3);
    }

    public void OnTimeScaleChanged(float timeScale)
    {
        this.timeScale = timeScale;
        
        EffectPoolingManager.OnTimeScaleChanged(timeScale);
        PlayerRunTimeEffectManager.OnTimeScaleChanged(timeScale);
        OilPaintPoolingManager.OnTimeScaleChanged(timeScale);
        ProjectilePoolingManager.OnTimeScaleChanged(timeScale);
        SimpleRigidbody2DSpawnerPoolingManager.OnTimeScaleChanged(timeScale);
    }

#if UNITY_EDITOR
    public void OnPreview()
    {
        
    }
#endif
}
