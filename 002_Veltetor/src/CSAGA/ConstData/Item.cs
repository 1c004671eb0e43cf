/*
 * Row types for the Item, GachaList and FaithResult tables, filled by TableReader through
 * Tables.Load from Item.txt, GachaList.txt and FaithResult.txt. Enum-typed fields such as n_TYPE,
 * n_TAG and n_COINTYPE are read as integers and then converted, so an empty cell becomes the
 * enum's zero value.
 */
namespace Veltetor.CSAGA.ConstData
{
    public class Item : ConstDataObject
    {
        public ItemType n_TYPE;
        public string s_NAME;
        public string s_ICON;
        public int n_EXP_GAIN;
        public int n_EFFECT_Y;
        public int n_HP_MIN;
        public int n_HP_MAX;
        public int n_ATK_MIN;
        public int n_ATK_MAX;
        public int n_REV_MIN;
        public int n_REV_MAX;
        public int n_CHG_RATE;
        public int n_CHG_MIN;
        public int n_CHG_MAX;
        public int n_COUNTER_RATE;
        public int n_COUNTER_MIN;
        public int n_COUNTER_MAX;
        public int n_COUNTER_TYPE;
    }

    public class GachaList : ConstDataObject
    {
        public GachaListTag n_TAG;
        public int n_GACHAID;
        public DropType n_COINTYPE;
        public int n_COIN;
        public int n_COIN2;
        public int n_COINID;
        public int n_GOODS;
        public int n_TIME;
    }

    public class FaithResult : ConstDataObject
    {
        public int n_TIME;
        /// <summary>
        /// n_ITEMMIN and n_ITEMMAX are two '|' lists read independently, and their lengths are
        /// never checked against each other.
        /// </summary>
        public int[] n_ITEMMIN;
        public int[] n_ITEMMAX;
    }
}
