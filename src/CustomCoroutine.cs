/*
 * Steps IEnumerator routines by hand instead of through MonoBehaviour. CustomCoroutine keeps a
 * list of top-level routines, and each Run drives them through Process, descending recursively
 * into any IEnumerator they yield. A routine pauses only on a CustomYieldInstruction whose
 * keepWaiting is true, while Unity YieldInstruction objects are logged as errors.
 * CustomCoroutineManager calls Run on registered runners from its own Update. Scaled runners pause
 * while either time scale is zero, and realtime runners always run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class CustomCoroutine
{
    List<IEnumerator> routines = new List<IEnumerator>();
    /// <summary>
    /// Holds the routines on the current Process chain; meeting one already on it is treated as a
    /// cycle and left unfinished.
    /// </summary>
    HashSet<IEnumerator> visited = new HashSet<IEnumerator>(20);
    
    public bool IsRunning { get; private set; } = false;

    private IEnumerator beforeRoutine = null;
    
    /// <summary>
    /// Queues the routine without stepping it, so its first step happens on the next Run. The
    /// returned routine is the handle for StopCoroutine, and only this latest one is remembered for
    /// StopBeforeCoroutine.
    /// </summary>
    public IEnumerator StartCoroutine(IEnumerator routine)
    {
        beforeRoutine = routine;
        routines.Add(routine);
        return routine;
    }
    
    /// <summary>
    /// Returns false if the routine isn't a top-level entry; nested routines can't be stopped on
    /// their own.
    /// </summary>
    public bool StopCoroutine(IEnumerator routine)
    {
        visited.Clear();
        return routines.Remove(routine);
    }

    public void StopBeforeCoroutine()
    {
        if (beforeRoutine != null)
            StopCoroutine(beforeRoutine);
        beforeRoutine = null;
    }
    
    public void StopAllCoroutines()
    {
        routines.Clear();
        visited.Clear();
    }

    private float startTime = 0f;
    /// <summary>
    /// Steps routine until it waits or ends, returning true only when it has finished. top is the
    /// list entry the chain began from; if it is stopped mid-chain, each level returns false at its
    /// next check.
    /// </summary>
    private bool Process(IEnumerator routine, IEnumerator top)
    {
        if(!visited.Add(routine)) // already has. cycle.
        {
            return false;
        }
        do
        {
            if (!routines.Contains(top)) // stopped
            {
                visited.Remove(routine);
                return false;
            }
            
            // Current is read before MoveNext, so a fresh iterator gives null and the loop simply
            // advances. A plain yield return null therefore doesn't pause; the routine keeps
            // running within the same Run.
            var yielded = routine.Current;
            
            if(yielded is IEnumerator yld) // coroutine
            {
                if(yld is CustomYieldInstruction ci)
                {
                    if(ci.keepWaiting)
                    {
                        visited.Remove(routine);
                        return false;
                    }
                }
                else
                {
                    // The child keeps its place between Runs because this routine's Current still
                    // points to it, so the next Run resumes inside the child.
                    if(!Process(yld, top))
                    {
                        visited.Remove(routine);
                        return false;
                    }
                }
            }
            else if(yielded is YieldInstruction)
            {
                UnityEngine.Debug.LogError("잘못된 YieldInstruction: " + yielded);
                return false;
            }
            
        } while(MoveNext(top, routine));

        visited.Remove(routine);
        // A finished routine is removed here; Run steps back so the entry shifted into its slot
        // still runs this tick.
        routines.Remove(routine);
        return true;
    }
    
    private bool MoveNext(IEnumerator top, IEnumerator current)
    {
        // Checking top before advancing means a routine stopped from inside a nested step is never
        // advanced again.
        if (!routines.Contains(top)) // stoped
            return false;
        if(current.MoveNext())
            return true;
        return false;
    }
    
    private bool Process(IEnumerator routine) => Process(routine, routine);
    
    public void Run()
    {
        for (int i = 0; i < routines.Count; i++)
        {
            startTime = Time.realtimeSinceStartup;
            // After Run, IsRunning reflects only the last routine processed; with an empty list it
            // keeps its old value.
            IsRunning = !Process(routines[i]);
            if (!IsRunning)
                i--;
        }
    }
    
}

public class CustomCoroutineManager
{
    List<CustomCoroutine> runners = new List<CustomCoroutine>();
    List<CustomCoroutine> realtimeRunners = new List<CustomCoroutine>();

    /// <summary>
    /// Only zero is checked: zero here or in Time.timeScale pauses scaled runners, and other values
    /// don't change how they run.
    /// </summary>
    public float TimeScle { get; set; } = 1f;
    
    public bool Contains(CustomCoroutine routine) => runners.Contains(routine);
    public bool ContainsRealtime(CustomCoroutine routine) => realtimeRunners.Contains(routine);
    
    public void Add(CustomCoroutine _runner)
    {
        // Duplicates are ignored, so a runner is never run twice in one Update.
        if (!Contains(_runner))
            runners.Add(_runner);
    }
    
    public void AddRealtime(CustomCoroutine _runner)
    {
        if (!ContainsRealtime(_runner))
            realtimeRunners.Add(_runner);
    }
    
    public void Remove(CustomCoroutine _runner)
    {
        runners.Remove(_runner);
    }
    
    public void RemoveRealtime(CustomCoroutine _runner)
    {
        realtimeRunners.Remove(_runner);
    }
 
    public void Update()
    {
        if (Time.timeScale != 0 && TimeScle != 0)
        {
            for (int i = 0; i < runners.Count; i++)
            {
                if (runners[i] == null)
                {
                    // Stepping i back keeps the entry shifted into this slot from being skipped.
                    runners.RemoveAt(i--);
                }
                else
                {
                    runners[i].Run();
                }
            }
        }
        
        // Realtime runners still run while time is paused.
        for (int i = 0; i < realtimeRunners.Count; i++)
        {
            if (realtimeRunners[i] == null)
            {
                realtimeRunners.RemoveAt(i--);
            }
            else
            {
                realtimeRunners[i].Run();
            }
        }
    }
}
