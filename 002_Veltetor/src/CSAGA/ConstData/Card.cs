/*
 * Row types for constant data tables, each a ConstDataObject subclass whose public fields
 * TableReader fills from a tab-separated file when Tables.Load reads it. TableReader finds each
 * field by the exact text of a header cell. Renaming a field therefore makes loading of its file
 * fail with a FormatException until the header is renamed too. Array fields such as n_SKILL,
 * n_MATERIAL and n_COUNT each read one cell of values split by '|'. Skill declares enums for some
 * of its codes, but its fields stay plain int.
 */
namespace Veltetor.CSAGA.ConstData
{
    /// <summary>
    /// Loaded by Tables.Load from Card.txt, named after the Tables.Card property rather than after
    /// this class.
    /// </summary>
    public class CardData : ConstDataObject
    {
        public int n_TYPE;
        public int n_GROUP;
        public int n_RARE;
        public int n_GALLERY;
        public int n_GIFT;
        public int n_LUCK_GIFT;
        public int n_LEADER_SKILL;
        /// <summary>
        /// Read from one cell such as 101|102|103, which gives {101, 102, 103}. An empty cell gives
        /// a zero-length array, not null.
        /// </summary>
        public int[] n_SKILL;
        public string s_FILENAME;
        public int n_HP;
        public int n_ATK;
        public int n_REV;
    }

    public class CardText : ConstDataObject
    {
        /// <summary>
        /// String cells keep their surrounding spaces, and a literal backslash-n pair in the text
        /// becomes a line break.
        /// </summary>
        public string s_NAME;
    }

    public class CardBalance : ConstDataObject
    {
        public int n_PVP_HP;
        public int n_PVP_HPLUCK;
        public int n_PVP_REV;
        public int n_PVP_REVLUCK;
        public int n_PVP_ATK;
        public int n_PVP_ATKLUCK;
        public int n_EXP;
        public int n_RATE;
        public int n_LV_MAX;
    }

    public class Awaken : ConstDataObject
    {
        public int n_CARDID;
        public int n_GROUP;
        public int n_LV;
        public int n_RARE;
        public int n_KIZUNA;
        /// <summary>
        /// n_MATERIAL and n_COUNT are separate '|' lists, and the reader never checks that they
        /// have the same length.
        /// </summary>
        public int[] n_MATERIAL;
        public int[] n_COUNT;
        public string s_ICON;
    }

    public class AwakenText : ConstDataObject
    {
        public string s_NAME;
        public string s_TEXT;
    }

    /// <summary>
    /// Loaded from Player.txt, after the Tables.Player property name.
    /// </summary>
    public class PlayerData : ConstDataObject
    {
        public int n_EQUIP_SPACE;
        public int n_LUCK_DROP;
        public int n_FOLLOW;
        public int n_BONUS_POINT;
        public int n_EXP;
        public int n_HP_PLUS;
        public int n_ATK_PLUS;
        public int n_REV_PLUS;
    }

    public class Skill : ConstDataObject
    {
        /// <summary>
        /// None of Skill's fields are typed with these enums, so comparing n_TYPE, n_EFFECT or
        /// n_TARGET_TYPE against them needs a cast. EFFECT_TYPE has no member for 9, and because
        /// n_EFFECT is an int, a 9 in the file still loads.
        /// </summary>
        public enum TYPE
        {
            LEADER = 1,
        }

        public enum EFFECT_TYPE
        {
            ATTACK = 1,
            HEAL = 2,
            CHANGE_BOARD = 3,
            LEVEL_UP = 4,
            GRAVITY = 5,
            LOCK = 6,
            ACTION_INC = 7,
            FX_OVERHEAL_BONUS = 8,
            CD_INC = 10,
            DISPEL_STUN = 11,
            BIND_BOARD = 12,
            CHAIN_INC = 13,
        }

        public enum TARGET_TYPE
        {
            ENEMY = 1,
            SELF = 3,
            OTHER = 5,
        }

        public enum TARGET_RANGE
        {
            SINGLE = 0,
            ALL = 1,
        }

        public enum STATUS_TARGET
        {
            ONLY_SELF = 2,
        }

        public int n_TYPE;
        public int n_CD;
        public int n_EFFECT;
        public int n_EFFECT_X;
        public int n_EFFECT_Y;
        public int n_EFFECT_Z;
        public int n_TARGET;
        public int n_TARGET_TYPE;
        public int n_TARGET_X;
        public int n_TARGET_Y;
        public int n_STATUS_TARGET;
        public int n_STATUS_RATE;
        public int n_STATUS_TYPE;
        public int n_STATUS_X;
        public int n_STATUS_Y;
        public int n_STATUS_Z;
        public int n_DURATION;
        public int n_SKILL_LINK;
        public int n_TRIGGER;
        public int n_TRIGGER_X;
        public int n_TRIGGER_Y;
        public int n_TRIGGER_RATE;
        public string s_EFFECT_USE;
    }

    public class SkillText : ConstDataObject
    {
        public string s_NAME;
        public string s_TIP;
    }

    public enum TacticsEffect
    {
        WEAKUP = 1,
        RESISTUP = 2,
        T_TIME_EXTEND = 3,
    }

    public class Tactics : ConstDataObject
    {
        public int n_TYPE;
        public int n_GROUP;
        public int n_LV;
        public int n_RANK;
        /// <summary>
        /// Unlike Skill, this field is typed as the enum. TableReader parses the cell as an int and
        /// converts it with Enum.ToObject, so a number with no TacticsEffect member, such as 4,
        /// still loads as an unnamed value. An empty cell gives 0, which also has no name.
        /// </summary>
        public TacticsEffect n_EFFECT;
        public int n_EFFECT_Z;
        /// <summary>
        /// Same '|' list format as Awaken's n_MATERIAL and n_COUNT, again with no length check
        /// between the two.
        /// </summary>
        public int[] n_MATERIAL;
        public int[] n_COUNT;
        public string s_ICON;
    }

    public class TacticsText : ConstDataObject
    {
        public string s_NAME;
        public string s_TEXT;
    }
}
