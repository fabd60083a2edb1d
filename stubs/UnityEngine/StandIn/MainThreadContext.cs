// Stand-in for Unity's main-thread synchronization context: an await in a script goes on on the main thread,
// run by the frame loop after the coroutines of the frame in which it was posted (or the next one).
using System.Collections.Concurrent;
using System.Threading;

namespace UnityEngine.StandIn
{
    internal sealed class MainThreadContext : SynchronizationContext
    {
        private readonly ConcurrentQueue<(SendOrPostCallback, object)> queue = new ConcurrentQueue<(SendOrPostCallback, object)>();
        private readonly int mainThread = Thread.CurrentThread.ManagedThreadId;

        public override void Post(SendOrPostCallback d, object state)
        {
            queue.Enqueue((d, state));
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (Thread.CurrentThread.ManagedThreadId == mainThread)
            {
                d(state);
            }
            else
            {
                using (ManualResetEventSlim done = new ManualResetEventSlim())
                {
                    Post(s => { d(s); done.Set(); }, state);
                    done.Wait();
                }
            }
        }

        public override SynchronizationContext CreateCopy()
        {
            return this;
        }

        internal void Run()
        {
            int count = queue.Count;
            for (int i = 0; i < count && queue.TryDequeue(out (SendOrPostCallback callback, object state) item); i++)
            {
                try
                {
                    item.callback(item.state);
                }
                catch (System.Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}
