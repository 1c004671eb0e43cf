/*
 * The player's cards, found by serial; an external serial gives the other player's card that it carries.
 */
using System.Collections.Generic;
using Veltetor.CSAGA.Internal;

namespace Veltetor.CSAGA.Data
{
    public class CardInfo : ListObj<Card>
    {
        public Card this[Serial serial]
        {
            get
            {
                if (serial == null || serial.IsEmpty)
                {
                    return null;
                }
                if (serial.IsExternal)
                {
                    return serial.target as Card;
                }
                return this[serial.Value];
            }
        }

        public Card this[long serial]
        {
            get { return List.Find(o => o.Serial.Value == serial); }
        }

        /// <summary>
        /// The card IDs the player owns, each once.
        /// </summary>
        public ICollection<int> IDs
        {
            get
            {
                HashSet<int> result = new HashSet<int>();
                foreach (Card item in List)
                {
                    result.Add(item.ID);
                }
                return result;
            }
        }

        /// <summary>
        /// The highest luck among the owned cards of that card ID; 0 if none is owned.
        /// </summary>
        public int GetLuck(int cardId)
        {
            int result = 0;
            foreach (Card item in List)
            {
                if (item.ID == cardId && item.Luck > result)
                {
                    result = item.Luck;
                }
            }
            return result;
        }
    }
}
