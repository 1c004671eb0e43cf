/*
 * The player's item stacks.
 */
using Veltetor.CSAGA.Internal;

namespace Veltetor.CSAGA.Data
{
    public class ItemInfo : ItemInfoObj<ItemObj>
    {
        /// <summary>
        /// Returns the count of the first stack with that item ID, or 0 when none exists.
        /// </summary>
        public int Count(int itemId)
        {
            ItemObj item = List.Find(o => o.ID == itemId);
            return item != null ? item.Count : 0;
        }
    }
}
