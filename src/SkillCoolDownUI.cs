/*
 * Shows a skill cooldown by writing a 0–1 progress value to the "Time" float of a per-object copy
 * of an Image's material. CoolDown animates that value from 0 to 1 over a given duration through a
 * coroutine and then invokes its callback with false. CoolPoint sets the progress directly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class SkillCoolDownUI : MonoBehaviour
{
    [SerializeField] private Image AirShurikenImage;
    [SerializeField] private bool isStartFull;

    private Material nowMaterial;
    void Start()
    {
        nowMaterial = AirShurikenImage.material;
        // Replacing the material with a copy keeps progress writes from reaching the shared
        // material.
        AirShurikenImage.material = Instantiate(nowMaterial);
        if (isStartFull)
        {
            AirShurikenImage.material.SetFloat("Time", 1f);
        }
    }

    public void CoolDown(float time, Action<bool> callback)
    {
        nowMaterial = AirShurikenImage.material;
        AirShurikenImage.material = Instantiate(nowMaterial);
       // With a time of zero or less, the loop never runs, so the callback is invoked with false
       // before CoolDown returns.
       StartCoroutine(Timer(time,AirShurikenCoolDown, callback));
    }

    public void CoolPoint(float point)
    {
        // Values of 1 or more are capped at 1; values below 1, including negative ones, pass
        // through unchanged.
        if (point < 1f)
        {
            AirShurikenImage.material.SetFloat("Time", point);
        }
        else
        {
            AirShurikenImage.material.SetFloat("Time", 1f);
        }
    }

    private IEnumerator Timer(float time, Action<float, float> CoolDownAction, Action<bool> callback)
    {
        float tempTime = 0;
        // Progress grows by Time.deltaTime on each pass. For example, a time of 2 with 0.5 s steps
        // writes 0.25, 0.5, 0.75 and then 1.
        while (tempTime < time)
        {
            tempTime += Time.deltaTime;
            CoolDownAction.Invoke(time, tempTime);
            yield return new WaitForSeconds(Time.deltaTime);
        }
        callback.Invoke(false);
    }
    
    private void AirShurikenCoolDown(float time, float tempTime)
    {
        if (tempTime < time)
        {
            AirShurikenImage.material.SetFloat("Time", tempTime / time);
        }
        else
        {
            AirShurikenImage.material.SetFloat("Time", 1f);
        }
    }
}
