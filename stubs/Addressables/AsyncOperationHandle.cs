// Stand-in for Addressables' ResourceManagement operation handles (AsyncOperationHandle<T>, AsyncOperationStatus):
// a handle shares one operation that the stand-in completes on a later frame; a coroutine can yield on it, code
// can await its Task, and Completed subscribers run at completion (at once when already done).
using System;
using System.Collections;
using System.Threading.Tasks;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus
    {
        None,
        Succeeded,
        Failed
    }

    internal abstract class LoadOperationBase
    {
        internal object key;
        internal AsyncOperationStatus status;
        internal Exception exception;
        internal bool isDone;
        internal bool released;

        internal abstract void Finish();
    }

    internal sealed class LoadOperation<TObject> : LoadOperationBase
    {
        internal Func<(TObject, Exception)> load;
        internal TObject result;
        internal Action<AsyncOperationHandle<TObject>> completed;
        internal readonly TaskCompletionSource<TObject> task = new TaskCompletionSource<TObject>();

        internal override void Finish()
        {
            if (isDone)
            {
                return;
            }
            (TObject value, Exception error) = load();
            result = value;
            exception = error;
            status = error == null ? AsyncOperationStatus.Succeeded : AsyncOperationStatus.Failed;
            isDone = true;
            if (error != null)
            {
                Debug.LogError(error.Message);
            }
            Action<AsyncOperationHandle<TObject>> handlers = completed;
            completed = null;
            try
            {
                handlers?.Invoke(new AsyncOperationHandle<TObject>(this));
            }
            finally
            {
                task.SetResult(value);
            }
        }
    }

    public struct AsyncOperationHandle<TObject> : IEnumerator
    {
        private readonly LoadOperation<TObject> op;

        internal AsyncOperationHandle(LoadOperation<TObject> op)
        {
            this.op = op;
        }

        internal LoadOperation<TObject> Operation
        {
            get { return op; }
        }

        /// <summary>
        /// Status, Result and the other getters still answer on a released handle in this stub,
        /// whereas Addressables throws when an invalid handle is used.
        /// </summary>
        public AsyncOperationStatus Status
        {
            get { return op != null ? op.status : AsyncOperationStatus.None; }
        }

        public TObject Result
        {
            get { return op != null ? op.result : default(TObject); }
        }

        public bool IsDone
        {
            get { return op != null && op.isDone; }
        }

        public string DebugName
        {
            get { return op != null ? "LoadAsset(" + op.key + ", " + typeof(TObject).Name + ")" : "InvalidHandle"; }
        }

        public Exception OperationException
        {
            get { return op?.exception; }
        }

        public Task<TObject> Task
        {
            get { return op.task.Task; }
        }

        public event Action<AsyncOperationHandle<TObject>> Completed
        {
            add
            {
                if (op.isDone)
                {
                    value(this);
                }
                else
                {
                    op.completed += value;
                }
            }
            remove
            {
                op.completed -= value;
            }
        }

        public bool IsValid()
        {
            return op != null && !op.released;
        }

        object IEnumerator.Current
        {
            get { return null; }
        }

        bool IEnumerator.MoveNext()
        {
            return !IsDone;
        }

        void IEnumerator.Reset()
        {
        }
    }
}
