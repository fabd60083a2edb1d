/*
 * A pooled CustomYieldInstruction that holds a CustomCoroutine for one check. keepWaiting is true
 * on its first read and false on the second. At that point the instance returns itself to a pool
 * capped at 100 for Get to reuse.
 */
using UnityEngine;
using System.Collections.Generic;

public class MyWaitForUpdate : CustomYieldInstruction
{
    
    // 객체 풀
    private static readonly Queue<MyWaitForUpdate> _pool = new Queue<MyWaitForUpdate>();
    private static readonly int MaxPoolSize = 100;
    
    public static MyWaitForUpdate Get()
    {
        if (_pool.Count > 0)
        {
            var instance = _pool.Dequeue();
            instance.done = false;
            return instance;
        }
        return new MyWaitForUpdate();
    }
    
    private static void Return(MyWaitForUpdate instance)
    {
        // When the pool is full, the instance is just dropped.
        if (_pool.Count < MaxPoolSize)
        {
            instance.done = false;
            _pool.Enqueue(instance);
        }
    }
    
    private bool done;
    
    public override bool keepWaiting
    {
        get
        {
            if (!done)
            {
                done = true;
                return true;
            }
            // After this read, Get may hand the instance out again.
            Return(this);
            return false;
        }
    }
    
    private MyWaitForUpdate()
    {
        done = false;
    }
}
