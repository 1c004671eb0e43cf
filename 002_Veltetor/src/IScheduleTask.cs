/*
 * Disposable scheduled task whose Execute receives a run count and that exposes an Immediately
 * flag.
 */
using System;

namespace Veltetor
{
    public interface IScheduleTask : IDisposable
    {
        bool Immediately
        {
            get;
        }

        void Execute(int times);
    }
}
