/*
 * Names int constants for variable ids, each with an explicit value from 1 to 24. Casting an int
 * to VariableID matches on these values, so renaming or reordering members keeps their numbers,
 * but changing a value changes which int maps to the name.
 */
namespace Veltetor.CSAGA
{
    public enum VariableID : int
    {
        ShopEnabled = 1,
        RandomShopEnabled = 2,
        TalkPointCost = 3,
        TalkPointMinLimit = 4,
        EntranceShowExtraQuest = 5,
        EntranceShowAakProgress = 6,
        FP_FOLLOW = 7,
        FP_NORMAL = 8,
        FAITH_MAX = 9,
        FAITH_PERIOD = 10,
        WEAKNESS = 11,
        RESIST = 12,
        ACTLv_ATK = 13,
        ACTLv_REV = 14,
        CHAIN_BONUS = 15,
        CHAIN_LIMIT = 16,
        F_GAME_POISON_INIT = 17,
        F_GAME_POISON_INC = 18,
        V_BATTLE_COMBO_FLG = 19,
        V_BATTLE_COMBO_SEC = 20,
        V_BATTLE_COMBO_MIN = 21,
        V_BATTLE_COMBO_MAX = 22,
        V_BATTLE_COMBO_LIMIT = 23,
        V_BATTLE_COMBO_PENA = 24,
    }
}
