/*
 * Quest events take a controller in Prepare, have Start, and are disposable.
 */
using System;

namespace Veltetor
{
    public interface IQuestController
    {
    }

    public interface IQuestEvent : IDisposable
    {
        void Prepare(IQuestController controller);
        void Start();
    }
}
