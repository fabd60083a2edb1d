using System.Collections.Generic;
using UnityEngine;

// Wait until next update but in unscaled time
public class MyWaitForUpdateUnscaledTime : CustomYieldInstruction {
    private static readonly Queue<MyWaitForUpdateUnscaledTime> _pool = new Queue<MyWaitForUpdateUnscaledTime>();
    private static readonly int MaxPoolSize = 100; // Maximum number of instances in the pool

    private bool done;

    public static MyWaitForUpdateUnscaledTime Get() {
        if (_pool.Count > 0) {
            var instance = _pool.Dequeue();
            instance.done = false; // Reset the instance state
            return instance;
        }

        return new MyWaitForUpdateUnscaledTime();
    }

    private static void Return(MyWaitForUpdateUnscaledTime instance) {
        if (_pool.Count < MaxPoolSize) {
            instance.done = false; // Reset the instance state before returning to the pool
            _pool.Enqueue(instance);
        }
        // If the pool is full, discard the instance (let the GC collect it)
    }

    /// <summary>
    /// The first poll sets done and waits one frame; the second ends the wait and pools this
    /// instance, so a caller must not keep or reuse it afterwards.
    /// </summary>
    public override bool keepWaiting {
        get {
            if (!done) {
                done = true;
                return true;
            }
            Return(this); // Return the instance to the pool
            return false;
        }
    }

    /// <summary>
    /// Private so instances come only from Get, which reuses pooled ones.
    /// </summary>
    private MyWaitForUpdateUnscaledTime() {
        done = false; // Initialize as not done
    }
}
