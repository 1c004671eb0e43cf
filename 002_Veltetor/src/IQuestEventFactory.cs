/*
 * Factory contract where Prepare takes a quest, OnReady hands the factory back and Create yields
 * the events for one round.
 */
using System.Collections.Generic;
using System;

namespace Veltetor
{
    public interface IQuestEventFactory
    {
        event Action<IQuestEventFactory> OnReady;

        void Prepare(IQuest quest);

        IEnumerable<IQuestEvent> Create(IQuest quest, int round);
    }
}
