/*
 * How often each article was bought, and the gems the player holds.
 */
using System.Collections.Generic;

namespace Veltetor.CSAGA.Data
{
    public class PurchaseInfo : SerializableObject
    {
        internal Dictionary<int, int> List = new Dictionary<int, int>();

        public int Gem;

        /// <summary>
        /// The dictionary is keyed by the article ID's int value; an article never bought has no
        /// key, so TryGetValue leaves count at 0.
        /// </summary>
        public int Count(ArticleID id)
        {
            int count = 0;
            List.TryGetValue((int)id, out count);
            return count;
        }

        /// <summary>
        /// Writes List before Gem, and DeSerialize reads them in that order and replaces the
        /// dictionary.
        /// </summary>
        protected override void Serialize(IOutput output)
        {
            output.Write(List);
            output.Write(Gem);
        }

        protected override void DeSerialize(IInput input)
        {
            List = input.ReadInt32Dictionary();
            Gem = input.ReadInt32();
        }
    }
}
