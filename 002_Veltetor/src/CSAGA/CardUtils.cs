/*
 * Card helpers: the IDs of a card list, the exp of a card level, and stand-alone cards for
 * previews.
 */
using System.Collections.Generic;
using Veltetor.CSAGA.ConstData;
using Veltetor.CSAGA.Data;
using Veltetor.CSAGA.Internal;

namespace Veltetor.CSAGA
{
    public static class CardUtils
    {
        public static List<int> GetIDs<T>(IEnumerable<T> cards) where T : CardObj
        {
            List<int> result = new List<int>();
            foreach (T item in cards)
            {
                result.Add(item.ID);
            }
            return result;
        }

        /// <summary>
        /// The exp at which a card reaches that level (0 for level 1 or an unknown level).
        /// </summary>
        public static int CalcExp(int cardId, int lv)
        {
            CardBalance balance = Global.Tables.CardBalance[lv];
            return balance != null ? balance.n_EXP : 0;
        }

        /// <summary>
        /// A card nobody owns (empty serial), to show a card's values.
        /// </summary>
        public static Card GenerateDummy(int id, int rare, int exp)
        {
            Card card = new Card();
            card.ID = id;
            card.Rare = rare;
            card.Exp = exp;
            card.FixRare();
            return card;
        }
    }
}
