/*
 * Plain data holders for the client UI: stage and text IDs for card pages, a team index, a
 * random-shop slot with its drop and end time, a reward, social list actions and skill kinds.
 */
using System;
using System.Collections.Generic;
using Veltetor.CSAGA;
using Veltetor.CSAGA.ConstData;

public class CardPageData
{
    public StageID StageID;
    public SystemTextID TextID;
}

public class CardTeamData
{
    public int Index;
}

public class RandomShopItemData
{
    public int Index;
    public int ID;
    public GachaList Origin;
    public Drop Drop;
    public bool IsEmpty;
    public bool IsRegular;
    public DateTime EndTime;
}

public class RewardData
{
    public Trophy TrophyConstObj;
    public bool IsPVPReward;
}

public class SocialMenuData
{
    public enum SOCIAL_ACTION
    {
        FOLLOW_LIST,
        FANS_LIST,
        CHOOSE_COMRADE,
    }
}

public enum eSkillType
{
    Positive = 1,
    Passive = 2,
}
