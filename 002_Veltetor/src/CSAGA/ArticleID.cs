/*
 * The articles the shop sells for gems (besides gacha and shop lists).
 */
namespace Veltetor.CSAGA
{
    public enum ArticleID : int
    {
        CardSpace = 1,
        RandomShopSlot = 2,
        Continue = 3,
        ChargeTalkPoint = 4,
        ChargeQuestCount = 5,
        ChargeRescuePoint = 6,
        ChargeCrusadePoint = 7,
        PlayCountLimitedSingleQuestRestore = ChargeQuestCount,
        PlayCountLimitedMultiQuestRestore = 9,
    }
}
