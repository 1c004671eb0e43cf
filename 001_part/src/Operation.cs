/*
 * Builds small asynchronous steps that report completion through an OnComplete event, and combines
 * them. OperationBase holds the shared stop flag: once an operation is stopped, it no longer
 * raises OnComplete. The leaf operations run a callback, wait, or play an NGUI tween.
 * LiveOperationQueue runs queued operations one at a time and starts each one when the one before
 * it completes. The chain classes build sequences, parallel groups and repeats on top of that
 * completion event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Veltetor;

public abstract class OperationBase : IOperation
{
    /// <summary>
    /// Stop sets this flag and nothing clears it, so a stopped operation stays silent even if its
    /// work finishes later.
    /// </summary>
    private bool stopped;

    public event Action<IOperation> OnComplete;

    public abstract void Execute();

    public virtual void Stop()
    {
        stopped = true;
    }

    public void Dispose()
    {
        Stop();
        // Clearing the subscribers after stopping releases every handler attached to this
        // operation.
        OnComplete = null;
    }

    protected void OperationComplete()
    {
        if (!stopped && OnComplete != null)
        {
            OnComplete(this);
        }
    }
}

public class CallbackOperation : OperationBase
{
    private Action callback;

    public CallbackOperation(Action callback)
    {
        this.callback = callback;
    }

    public override void Execute()
    {
        // Completes synchronously inside Execute, so a queue running this operation moves on
        // before Execute returns.
        callback();
        OperationComplete();
    }
}

public class CallbackOperation<T> : OperationBase
{
    private Action<T> callback;
    private T arg;

    public CallbackOperation(Action<T> callback, T arg)
    {
        this.callback = callback;
        this.arg = arg;
    }

    public override void Execute()
    {
        callback(arg);
        OperationComplete();
    }
}

public class CallbackOperation<T1, T2> : OperationBase
{
    private Action<T1, T2> callback;
    private T1 arg1;
    private T2 arg2;

    public CallbackOperation(Action<T1, T2> callback, T1 arg1, T2 arg2)
    {
        this.callback = callback;
        this.arg1 = arg1;
        this.arg2 = arg2;
    }

    public override void Execute()
    {
        callback(arg1, arg2);
        OperationComplete();
    }
}

public class DelayOperation : OperationBase
{
    private float seconds;

    public DelayOperation(float seconds)
    {
        this.seconds = seconds;
    }

    public override void Execute()
    {
        // Completion is handed to Coroutine.DelayInvoke with the given seconds, so Execute returns
        // before the operation completes.
        Coroutine.DelayInvoke(OperationComplete, seconds);
    }
}

public abstract class TweenOperation : OperationBase
{
    protected GameObject target;
    protected float duration;

    public override void Execute()
    {
        // A missing target completes at once instead of starting a tween.
        if (target == null)
        {
            OperationComplete();
            return;
        }
        UITweener tween = Begin();
        // oneShot removes the finish handler after it fires, so the tween finishing again later
        // does not complete this operation a second time.
        tween.AddOnFinished(new EventDelegate(OperationComplete) { oneShot = true });
    }

    protected abstract UITweener Begin();
}

public class TweenAlphaOperation : TweenOperation
{
    private float from;
    private float to;

    public TweenAlphaOperation(GameObject go, float duration, float from, float to)
    {
        target = go;
        this.duration = duration;
        this.from = from;
        this.to = to;
    }

    protected override UITweener Begin()
    {
        TweenAlpha tween = TweenAlpha.Begin(target, duration, to);
        // Begin starts the tween from the object's current alpha, so from is set afterwards to
        // make the fade start at the given value.
        tween.from = from;
        return tween;
    }
}

public class TweenPositionOperation : TweenOperation
{
    private Vector3 to;

    public TweenPositionOperation(GameObject go, float duration, Vector3 to)
    {
        target = go;
        this.duration = duration;
        this.to = to;
    }

    protected override UITweener Begin()
    {
        return TweenPosition.Begin(target, duration, to);
    }
}

namespace Veltetor
{
    /// <summary>
    /// running holds the single active operation and queue holds the waiting ones; IsEmpty is true
    /// only when both are empty.
    /// </summary>
    public class LiveOperationQueue : IDisposable
    {
        private readonly Queue<IOperation> queue = new Queue<IOperation>();
        private IOperation running;

        public bool IsEmpty
        {
            get { return running == null && queue.Count == 0; }
        }

        public void Enqueue(IOperation op)
        {
            queue.Enqueue(op);
            // Only an idle queue starts work here; otherwise the new operation waits until the
            // running one completes. Example: Enqueue(A) runs A at once, and Enqueue(B) while A
            // runs leaves B queued.
            if (running == null)
            {
                Next();
            }
        }

        public void Clear()
        {
            queue.Clear();
            if (running != null)
            {
                IOperation op = running;
                // running is cleared and the handler removed before Stop, so a completion raised
                // during Stop cannot start the next operation.
                running = null;
                op.OnComplete -= OnOperationComplete;
                op.Stop();
            }
        }

        public void Dispose()
        {
            Clear();
        }

        private void Next()
        {
            // An operation that completes synchronously re-enters Next through
            // OnOperationComplete, so a run of callback operations drains within one call. The
            // loop condition then ends this outer pass.
            while (running == null && queue.Count > 0)
            {
                IOperation op = queue.Dequeue();
                running = op;
                op.OnComplete += OnOperationComplete;
                op.Execute();
            }
        }

        private void OnOperationComplete(IOperation op)
        {
            op.OnComplete -= OnOperationComplete;
            // A completion from an operation that is no longer running, such as one removed by
            // Clear, is ignored.
            if (running != op)
            {
                return;
            }
            running = null;
            Next();
        }
    }

    public class SequentialOperationChain : OperationBase
    {
        private readonly LiveOperationQueue queue = new LiveOperationQueue();
        private List<IOperation> ops;

        public SequentialOperationChain(List<IOperation> ops)
        {
            this.ops = ops;
        }

        public override void Execute()
        {
            foreach (IOperation op in ops)
            {
                queue.Enqueue(op);
            }
            // This final callback completes the chain only after every listed operation has
            // completed; an empty list completes at once through it.
            queue.Enqueue(new CallbackOperation(OperationComplete));
        }

        public override void Stop()
        {
            base.Stop();
            // Clearing the queue drops the final callback, so a stopped chain never reports
            // completion.
            queue.Clear();
        }
    }

    public class ParallelOperationChain : OperationBase
    {
        private List<IOperation> ops;
        private int left;

        public ParallelOperationChain(List<IOperation> ops)
        {
            this.ops = ops;
        }

        public override void Execute()
        {
            // left counts the outstanding operations. With three ops it goes 3, 2, 1, 0, and the
            // chain completes on the third report in any order. An empty list completes
            // immediately.
            left = ops.Count;
            if (left == 0)
            {
                OperationComplete();
                return;
            }
            // Iterates over a copy, so a callback that changes ops during a synchronous completion
            // cannot break the enumeration.
            foreach (IOperation op in ops.ToArray())
            {
                op.OnComplete += OnOne;
                op.Execute();
            }
        }

        public override void Stop()
        {
            base.Stop();
            foreach (IOperation op in ops)
            {
                op.OnComplete -= OnOne;
                op.Stop();
            }
        }

        private void OnOne(IOperation op)
        {
            op.OnComplete -= OnOne;
            if (--left == 0)
            {
                OperationComplete();
            }
        }
    }

    public class LoopOperation : OperationBase
    {
        private IOperation op;
        private int times;
        private int count;

        public LoopOperation(IOperation op, int times)
        {
            this.op = op;
            this.times = times;
        }

        public override void Execute()
        {
            // count carries over between passes. With times = 3 the wrapped operation runs three
            // times and the fourth Execute completes the loop; times of zero or less completes on
            // the first call.
            if (count >= times)
            {
                OperationComplete();
                return;
            }
            count++;
            op.OnComplete += OnOnce;
            op.Execute();
        }

        public override void Stop()
        {
            base.Stop();
            op.OnComplete -= OnOnce;
            op.Stop();
        }

        private void OnOnce(IOperation done)
        {
            op.OnComplete -= OnOnce;
            // The next pass is deferred through Coroutine.DelayInvoke rather than called inside
            // the wrapped operation's completion handler.
            Coroutine.DelayInvoke(Execute);
        }
    }
}
