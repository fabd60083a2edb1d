/*
 * Goes on each pooled instance and invokes ReturnAction once per activation, on whichever comes
 * first after OnEnable resets the guard: the object being disabled or its particle system
 * stopping.
 */
using System;
using UnityEngine;

public class ObjectPoolCallBack : MonoBehaviour
{
    public Action<ObjectPoolCallBack> ReturnAction { private get; set; }
    public Component CallBackComponent { get; set; }
    
    bool isReturn;
    
    void SetCallBackComponent<T>(T component) where T : Component
    {
        CallBackComponent = component;
    }

    void OnEnable()
    {
        isReturn = false;
    }
    
    void OnDisable()
    {
        if (!isReturn)
        {
            // The flag is set before invoking because the return releases the object, which
            // disables it and calls OnDisable again.
            isReturn = true;
            ReturnAction.Invoke(this);
        }
    }
    
    void OnParticleSystemStopped()
    {
        if (!isReturn)
        {
            isReturn = true;
            ReturnAction.Invoke(this);
        }
    }
}
