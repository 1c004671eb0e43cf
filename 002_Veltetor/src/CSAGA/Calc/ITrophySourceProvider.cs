/*
 * Exposes account, card, trophy and quest state through get-only properties and lookup methods,
 * and supplies the current time through the same interface.
 */
using System;
using Veltetor.CSAGA.Internal;

namespace Veltetor.CSAGA.Calc
{
    public interface ITrophySourceProvider
    {
        int PlayerExp { get; }
        DateTime AccountCreateTime { get; }
        int GalleryCount { get; }
        int AwakenRarityCount { get; }
        int AwakenAbilityCount { get; }
        System.Collections.Generic.IEnumerable<CardObj> SelectCard();
        System.Collections.Generic.IEnumerable<int> SelectCardKizuna();
        TrophyObj GetTrophy(TrophyIDSet idset);
        bool IsTrophyFinished(int id);
        QuestStateObj GetQuest(int id);

        DateTime CurrentTime { get; }
    }
}
