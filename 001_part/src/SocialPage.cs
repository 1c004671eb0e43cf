/*
 * Shows a friend list of follows, fans or support candidates, chosen by the context's SocialAction
 * and StageID. Initialize picks the title and button texts. It then builds lstId from the cached
 * fellow list and sends a social query with it; on the random support page a random-query result
 * seeds lstId first. The query reply fills the item list and only then finishes stage
 * initialization. Back and Next switch stages, and leaving a support page records the team's
 * external member in the context for the quest stage.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Veltetor;
using Veltetor.CSAGA;
using Veltetor.CSAGA.Data;

public class SocialPage : Stage
{
	public ItemList itemList;

	public UILabel countLabel;
	public GameObject countObj;

    public UILabel NoFriendLabel;
    public GameObject NoFriendObj;

    /// <summary>
    /// Ordered public IDs to display, with no duplicates. GetSocialListData only appends to it, and
    /// SocialRandomQueryHandler replaces it wholesale.
    /// </summary>
    List<string> lstId = new List<string>();

    #region OVERRIDE

    /// <summary>
    /// Handlers are subscribed first so the query replies started below reach this page.
    /// base.Initialize is not called here; SocialQueryHandler calls it once data arrives.
    /// </summary>
    protected override void Initialize()
    {
        GameSystem.Service.OnSocialQuery += SocialQueryHandler;
        GameSystem.Service.OnSocialRandomQuery += SocialRandomQueryHandler;
        GameSystem.Service.OnSocialUpdate += UpdateList;

        NGUITools.SetActive(NoFriendObj, false);

        switch (Singleton<Context>.Instance.SocialAction)
		{
			case SocialMenuData.SOCIAL_ACTION.FOLLOW_LIST:
				titleText = ConstData.GetSystemText(SystemTextID.SID_FOLLOW_LIST);
				break;
			case SocialMenuData.SOCIAL_ACTION.FANS_LIST:
				titleText = ConstData.GetSystemText(SystemTextID.SID_FAN_LIST);
				break;
			case SocialMenuData.SOCIAL_ACTION.CHOOSE_COMRADE:
				disableNextButton = false;
				titleText = ConstData.GetSystemText(SystemTextID.SID_CHOOSE_SUPPORT);
				nextButtonText = ConstData.GetSystemText(SystemTextID.SID_CHOOSE_SUPPORT);
				// On the two support pages the next button swaps between the follow page and the
				// random page, so its text names the other page.
				if (Singleton<Context>.Instance.StageID == StageID.FollowSupport)
				{
					titleText = ConstData.GetSystemText(SystemTextID.SID_CHOOSE_SUPPORT);
					nextButtonText = ConstData.GetSystemText(SystemTextID.SID_RANDOM_FRIEND);

				}
				else if(Singleton<Context>.Instance.StageID == StageID.RandomSupport)
				{
					titleText = ConstData.GetSystemText(SystemTextID.SID_RANDOM_FRIEND);
					nextButtonText = ConstData.GetSystemText(SystemTextID.SID_CHOOSE_SUPPORT);
					// The random page waits for the random-query reply. SocialRandomQueryHandler
					// then continues with GetSocialListData.
					GameSystem.Service.SocialRandomQuery();
					return;
				}
				break;
		}

		GetSocialListData();
    }

    /// <summary>
    /// Collects the IDs of fellows that match the current action and asks the service for their
    /// details. CrossFollow fellows count for both the follow list and the fans list. Any other
    /// action leaves queryRelation at None, so fellows whose relation is None or CrossFollow are
    /// taken.
    /// </summary>
    void GetSocialListData()
    {
        List<Fellow> lstFollow = GameSystem.Service.SocialInfo.List;

        Relation queryRelation = Relation.None;
        switch (Singleton<Context>.Instance.SocialAction)
        {
            case SocialMenuData.SOCIAL_ACTION.FOLLOW_LIST:
            case SocialMenuData.SOCIAL_ACTION.CHOOSE_COMRADE:
                queryRelation = Relation.Follow;
                break;
            case SocialMenuData.SOCIAL_ACTION.FANS_LIST:
                queryRelation = Relation.Fans;
                break;
        }

        for (int i=0; i<lstFollow.Count; i++)
        {
            Fellow fellow = lstFollow[i];
            if (fellow.Relation == queryRelation || fellow.Relation == Relation.CrossFollow)
            {
                // Skips IDs already present, which matters when the random query seeded lstId and
                // a random candidate is also followed.
                if (!lstId.Contains(fellow.PublicID))
                {
                    lstId.Add(fellow.PublicID);
                }
            }
        }

        GameSystem.Service.SocialQuery(lstId);
    }

    void SocialRandomQueryHandler(List<string> lst)
    {
        // The random list is taken as it is, so random candidates come before followed friends in
        // the display order.
        lstId = lst;

        GetSocialListData();
    }

    /// <summary>
    /// Handles the social query reply by refreshing the list and then completing stage
    /// initialization once, since later replies also land here.
    /// </summary>
    void SocialQueryHandler()
    {
        UpdateList();

		if(!IsInitialized)
			base.Initialize();
    }

    /// <summary>
    /// Rebuilds the rows from lstId and skips any ID for which the social info cache has no fellow;
    /// OnSocialUpdate also calls this method. With no rows it shows the empty-state message for the
    /// current action instead of calling Setup.
    /// </summary>
    void UpdateList(string publicId = "")
    {
        List<SocialListData> liSocial = new List<SocialListData>();


        for (int i = 0; i < lstId.Count; i++)
        {
            string id = lstId[i];
            Fellow fellow = GameSystem.Service.SocialInfo[id];
			if (fellow != null)
			{
				liSocial.Add(new SocialListData { Origin = fellow });
			}
		}

        if (liSocial.Count > 0)
        {
            itemList.Setup(liSocial);
        }
        else
        {
            NGUITools.SetActive(NoFriendObj, true);

            switch (Singleton<Context>.Instance.SocialAction)
            {
                case SocialMenuData.SOCIAL_ACTION.FOLLOW_LIST:
                case SocialMenuData.SOCIAL_ACTION.CHOOSE_COMRADE:
                    NoFriendLabel.text = ConstData.GetSystemText(SystemTextID.SID_NODATA_FOLLOW);
                    break;
                case SocialMenuData.SOCIAL_ACTION.FANS_LIST:
                    NoFriendLabel.text = ConstData.GetSystemText(SystemTextID.SID_NODATA_FANS);
                    break;
            }
        }

        switch ( Singleton<Context>.Instance.SocialAction)
        {
            case SocialMenuData.SOCIAL_ACTION.FOLLOW_LIST:
                NGUITools.SetActive(countObj, true);
                // Counts lstId rather than the rows built and shows it against the player's follow
                // limit, e.g. 12 IDs and n_FOLLOW 30 give "12/30".
                countLabel.text = lstId.Count.ToString() + "/" + GameSystem.Service.PlayerInfo.Data.n_FOLLOW.ToString();
                break;
            case SocialMenuData.SOCIAL_ACTION.CHOOSE_COMRADE:
                NGUITools.SetActive(countObj, false);
                break;
            case SocialMenuData.SOCIAL_ACTION.FANS_LIST:
                NGUITools.SetActive(countObj, true);
                countLabel.text = ConstData.GetSystemText(SystemTextID.SID_FANS_NUM,lstId.Count);
                break;
            default:
                NGUITools.SetActive(countObj, false);
                break;
        }
    }
    /// <summary>
    /// From the plain list this returns to the social menu; from a support page it returns to the
    /// quest stage.
    /// </summary>
    protected override void OnBack()
    {
        switch (Singleton<Context>.Instance.StageID)
        {
            case StageID.SocialList:
                Message.Send(MessageID.SwitchStage, StageID.SocialMenu);
                break;
            case StageID.FollowSupport:
            case StageID.RandomSupport:
                // A fresh CachedFellow is stored even when the team has no external member; in
                // that case Origin stays null and both indices stay -1.
                Singleton<Context>.Instance.CachedFellow = new SocialListData();
                List<Serial> memberList = GameSystem.Service.TeamInfo[Singleton<Context>.Instance.TeamIndex].Members;
                for (int i = 0; i < memberList.Count; i++)
                {
                    Serial serial = memberList[i];
                    // Only the first external member is recorded, with its card owner as the
                    // fellow plus its team index and slot index.
                    if (serial.IsExternal)
                    {
                        Singleton<Context>.Instance.CachedFellow.Origin = GameSystem.Service.CardInfo[serial].Owner;
                        Singleton<Context>.Instance.CachedFellow.CachedTeamIndex = Singleton<Context>.Instance.TeamIndex;
                        Singleton<Context>.Instance.CachedFellow.CachedTeamMemberIndex = i;
                        break;
                    }
                }
                Message.Send(MessageID.SwitchStage, StageID.Quest);
                break;
        }
    }
    /// <summary>
    /// Toggles between the follow support page and the random support page; other stages do
    /// nothing.
    /// </summary>
    protected override void OnNext()
    {
        if (Singleton<Context>.Instance.StageID == StageID.FollowSupport)
        {
            Message.Send(MessageID.SwitchStage, StageID.RandomSupport);
        }
        else if(Singleton<Context>.Instance.StageID == StageID.RandomSupport)
        {
            Message.Send(MessageID.SwitchStage, StageID.FollowSupport);
        }
    }
    protected override void OnDestroy()
	{
		// Handlers are removed only while GameSystem is available; the base teardown runs either
		// way.
		if(GameSystem.IsAvailable)
		{
            GameSystem.Service.OnSocialQuery -= SocialQueryHandler;
            GameSystem.Service.OnSocialRandomQuery -= SocialRandomQueryHandler;
            GameSystem.Service.OnSocialUpdate -= UpdateList;
        }

		base.OnDestroy();
	}
	#endregion
}

/// <summary>
/// Row data for the social item list that wraps a Fellow. Both cached team indices stay -1 unless
/// OnBack fills them from a team member.
/// </summary>
public class SocialListData
{
	public Fellow Origin;
	public bool CardDetail = false;
    public int CachedTeamIndex = -1;
    public int CachedTeamMemberIndex = -1;
    /// <summary>
    /// Reads through Origin, so Origin must be set before Point is used.
    /// </summary>
    public int Point { get { return Origin.Point; } }
}
