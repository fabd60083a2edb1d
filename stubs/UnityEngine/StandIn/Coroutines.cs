// Stand-in for Unity's coroutine scheduler: runs a MonoBehaviour's IEnumerator up to its first yield at once,
// then resumes it at the point of the frame its yield asks for (next frame, seconds, fixed step, end of frame,
// a nested routine, another coroutine, an AsyncOperation or a custom instruction).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.StandIn
{
    internal static class Coroutines
    {
        private static readonly List<Coroutine> running = new List<Coroutine>();

        internal static void Reset()
        {
            running.Clear();
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine();
            co.owner = owner;
            co.root = routine;
            co.stack.Add(routine);
            running.Add(co);
            Advance(co);
            return co;
        }

        internal static void Stop(Coroutine co)
        {
            if (co != null)
            {
                co.finished = true;
            }
        }

        internal static void Stop(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine co in running)
            {
                if (co.owner == (object)owner && co.root == routine)
                {
                    co.finished = true;
                }
            }
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine co in running)
            {
                if (co.owner == (object)owner)
                {
                    co.finished = true;
                }
            }
        }

        private static void Advance(Coroutine co)
        {
            while (!co.finished)
            {
                IEnumerator top = co.stack[co.stack.Count - 1];
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    co.finished = true;
                    return;
                }
                if (co.finished)
                {
                    return;
                }
                if (!moved)
                {
                    co.stack.RemoveAt(co.stack.Count - 1);
                    if (co.stack.Count == 0)
                    {
                        co.finished = true;
                        ResumeWaitersOf(co);
                        return;
                    }
                    continue;
                }
                object yielded = top.Current;
                if (yielded is IEnumerator nested && !co.stack.Contains(nested))
                {
                    co.stack.Add(nested);
                    continue;
                }
                co.waitingOn = yielded;
                co.yieldFrame = Time.frameCount;
                if (yielded is WaitForSeconds wait)
                {
                    co.resumeTime = Time.time + wait.seconds;
                }
                return;
            }
        }

        // A coroutine that yielded another one goes on as soon as that one ends.
        private static void ResumeWaitersOf(Coroutine done)
        {
            foreach (Coroutine co in running.ToArray())
            {
                if (!co.finished && co.waitingOn == (object)done && Object.IsAlive(co.owner))
                {
                    Advance(co);
                }
            }
        }

        private static Coroutine[] Snapshot()
        {
            running.RemoveAll(c => c.finished || !Object.IsAlive(c.owner));
            return running.ToArray();
        }

        // After the scripts' Update: yield null, WaitForSeconds and the instructions that are polled.
        internal static void ResumeFrame()
        {
            foreach (Coroutine co in Snapshot())
            {
                if (co.finished || !Object.IsAlive(co.owner))
                {
                    continue;
                }
                object w = co.waitingOn;
                bool ready;
                if (w is WaitForFixedUpdate || w is WaitForEndOfFrame)
                {
                    ready = false;
                }
                else if (w is WaitForSeconds)
                {
                    ready = Time.frameCount > co.yieldFrame && Time.time >= co.resumeTime;
                }
                else if (w is YieldInstruction yi)
                {
                    ready = !yi.KeepWaiting;
                }
                else
                {
                    ready = Time.frameCount > co.yieldFrame;
                }
                if (ready)
                {
                    Advance(co);
                }
            }
        }

        // After each fixed step's physics.
        internal static void ResumeFixed()
        {
            foreach (Coroutine co in Snapshot())
            {
                if (!co.finished && co.waitingOn is WaitForFixedUpdate && Object.IsAlive(co.owner))
                {
                    Advance(co);
                }
            }
        }

        internal static void ResumeEndOfFrame()
        {
            foreach (Coroutine co in Snapshot())
            {
                if (!co.finished && co.waitingOn is WaitForEndOfFrame && Object.IsAlive(co.owner))
                {
                    Advance(co);
                }
            }
        }
    }
}
