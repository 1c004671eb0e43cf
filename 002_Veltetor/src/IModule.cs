/*
 * Disposable module contract that takes its owner through Prepare and runs through Execute.
 */
using System;

namespace Veltetor
{
    public interface IModule : IDisposable
    {
        void Prepare(IModuleOwner owner);
        void Execute();
    }
}
