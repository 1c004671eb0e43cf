/*
 * Disposable operation that can be executed or stopped and raises OnComplete, passing itself.
 */
using System;

namespace Veltetor
{
    public interface IOperation : IDisposable
    {
        event Action<IOperation> OnComplete;

        void Execute();

        void Stop();
    }
}
