/*
 * Checks the rare sort's order on four cards: a CardData with no Origin comes first, then cards by
 * Rare from high to low, and cards of equal rare by serial from low to high.
 */
using System.Collections.Generic;
using Veltetor;
using Veltetor.CSAGA.Data;
using Xunit;

namespace Game.Tests
{
    // The client's list order of cards.
    public class PartsTests
    {
        /// <summary>
        /// Wraps a Card with the given serial and rare in a CardData as its Origin.
        /// </summary>
        private static CardData Create(long serial, int rare)
        {
            Card card = new Card();
            card.Serial = Serial.Create(serial);
            card.Rare = rare;
            return new CardData() { Origin = card };
        }

        [Fact]
        public void RareSortPutsEmptySlotsFirstThenHigherRareThenOlderSerial()
        {
            CardData empty = new CardData();
            CardData low = Create(1, 3);
            CardData high = Create(2, 5);
            CardData tie = Create(3, 3);
            List<CardData> list = new List<CardData>() { tie, low, high, empty };

            list.Sort(CardSortMethod.Get(SortMethod.Rare));

            // low and tie both have rare 3; low's serial 1 is below tie's 3, so low comes before
            // tie.
            Assert.Equal(new List<CardData>() { empty, high, low, tie }, list);
        }
    }
}
