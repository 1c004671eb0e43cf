/*
 * Row types for quest-related constant tables. Tables.Load reads each from a file named after its
 * Tables property, for example Challenge.txt or MobAI.txt. Each header cell must match a field
 * name exactly. Int and enum cells are parsed with the invariant culture, and empty numeric cells
 * become 0.
 */
namespace Veltetor.CSAGA.ConstData
{
    public class QuestDesign : ConstDataObject
    {
        /// <summary>
        /// Enum-typed: the cell is parsed as an int and converted even if QuestType has no member
        /// with that number.
        /// </summary>
        public QuestType n_QUEST_TYPE;
        public int n_MAIN_QUEST;
        public int n_CHAPTER;
        public int n_DIFFICULTY;
        public int n_MAIN_SORT;
        public int n_SUB_SORT;
        public int n_LEVEL;
        public int n_STEP;
        public int n_COUNT;
        public int n_POINT;
        public int n_DISCOVER;
        public int n_DROP;
        public int n_EVENT;
        public int n_SPSTAGE_ID;
        public int n_SPSTAGE_RATE;
        public int n_PRE_QUEST;
        public int n_POS_X;
        public int n_POS_Y;
        public string s_BG;
        public int n_BOARD;
        public int n_REVIVE;
    }

    public class QuestName : ConstDataObject
    {
        public string s_MAIN_NAME;
        public string s_SUB_NAME;
    }

    public class QuestEvent : ConstDataObject
    {
        public int n_GROUP;
        public int n_VALUE;
        public int n_EVENT_STEP;
        /// <summary>
        /// n_VALUE_ and n_VALUE are distinct fields, so the header needs both names exactly,
        /// trailing underscore included. n_VALUE_ holds a '|' list, for example 10|20 is read as
        /// {10, 20}.
        /// </summary>
        public int[] n_VALUE_;
        public int[] n_POS;
    }

    public class Challenge : ConstDataObject
    {
        public int n_STAGEID;
        public int n_TYPE;
        /// <summary>
        /// Like n_VALUE_ above, n_TYPE_ is a '|' list kept apart from the single-number n_TYPE.
        /// </summary>
        public int[] n_TYPE_;
        public string s_TEXT;
    }

    public class Drop : ConstDataObject
    {
        public int n_GROUP;
        public int n_VALUE;
        /// <summary>
        /// A cell such as 3 is converted with Enum.ToObject even when DropType has no member 3.
        /// </summary>
        public DropType n_DROP_TYPE;
        public int n_DROP_ID;
        public int n_COUNT;
        public int n_RARE;
        public int n_LUCK;
    }

    public class EventSchedule : ConstDataObject
    {
        public EventScheduleType n_TYPE;
        public int n_QUESTID;
        public int n_START_DAY;
        public int n_START_TIME;
        public int n_DURATION;
        public int n_WEEKLY;
        public int n_POINT;
        public int n_RANKING;
        public int n_SHOWBANNER;
        public int n_MAIN_POINT;
    }

    public class EventShow : ConstDataObject
    {
        public string s_NAME;
        public string s_TEXT;
    }

    public class Interactive : ConstDataObject
    {
        public InteractiveTrigger n_TRIGGER;
        public int n_QUEST;
        public int n_TURN;
        /// <summary>
        /// An int[] read from one cell, where an empty cell gives a zero-length array.
        /// </summary>
        public int[] n_CARDID;
        public int n_FAVOR_MIN;
        public int n_FAVOR_MAX;
        public int n_RATE;
        public int n_PRE_QUEST;
        public int n_RECALL;
        public int n_CALL_EVENT;
    }

    public class Mob : ConstDataObject
    {
        public int n_HP;
        public int n_ATK;
        /// <summary>
        /// The only float field in these rows. It is parsed with the invariant culture, so a
        /// decimal is written with a dot, as in 1.5, and an empty cell gives 0.
        /// </summary>
        public float f_CHARGE;
        public int n_TYPE;
        public int n_CLASS;
        public string s_FILENAME;
        public int n_FIRST_SKILL;
        public int n_FIRST_WORD;
        public int n_DEATH_SKILL;
        public int n_DEATH_WORD;
        public int n_MOBAI;
        public int[] n_MOBSKILL;
    }

    public class MobAI : ConstDataObject
    {
        public int n_GROUP;
        public int n_CONDITION;
        public int n_CONDITION_X;
        public int n_CONDITION_Y;
        public int n_ACT;
        public int n_ACT_X;
        public int n_ACT_TRUE;
        public int n_ACT_FALSE;
        public int n_MOB_SPEAK;
    }

    public class CoMission : ConstDataObject
    {
        public MissionType n_TYPE;
        public int n_MAX;
        public int[] n_CONDITION;
        /// <summary>
        /// n_ID_ is a '|' list and differs from the single-number n_ID that Table uses as the row
        /// key.
        /// </summary>
        public int[] n_ID_;
        public int[] n_TYPE_;
    }
}
