/*
 * Drives the PVP stage: a navigator switches among the numbered sub-pages, while Context holds the
 * shared wave-editing and opponent state. Initialize registers message listeners and requests
 * ranking and PVP info. OnPVPInfo then either queries opponents when a boss exists, or calls
 * PVPInit, whose OnPVPUpdate reply leads to the same query. OnPVPQuery fills the opponents and the
 * quest and then calls InitializeComplete, which picks the first page. Back and Next handle
 * per-page navigation and prompt to save edited waves; the save reply arrives in OnPVPUpdate, and
 * isSwitchPending holds back stage switches while a save prompt or its save is outstanding.
 */
using Veltetor;
using Veltetor.CSAGA;
using Veltetor.CSAGA.ConstData;
using Veltetor.CSAGA.Data;
using Veltetor.CSAGA.Internal;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PVPPage : Stage
{
    /// <summary>
    /// Sub-page IDs passed to navigator.Next and compared against navigator.current.
    /// </summary>
    public const int DEFAULT = 0;
    public const int EDIT = 1;
    public const int CARD_LIST = 2;
    public const int TOP_RANKING = 3;
    public const int MY_RANKING = 4;
    public const int RANKING_REWARD = 5;
    public const int TROPHY_REWARD = 6;
    public const int HISTORY = 7;
    public const int BATTLE_PREPARE = 8;
    public PresetNavigator navigator;
    public VirtualCardTeamView teamView;

    /// <summary>
    /// Set while leaving the stage waits on the save prompt; cleared on discard, or by OnPVPUpdate
    /// when the save reply arrives.
    /// </summary>
    private bool isSwitchPending;

    public override bool SwitchPrepare()
    {
        // A second switch attempt while the prompt or save is outstanding is refused.
        if (isSwitchPending)
        {
            return false;
        }
        // Unsaved edits, other than a running simulation, trigger a prompt. Button 0 saves and
        // leaves isSwitchPending set until OnPVPUpdate; any other button discards the waves and
        // clears it. This attempt is refused either way, so a later attempt succeeds once the
        // waves are null.
        if (Context.Instance.PVPWaves != null && Context.Instance.PVPWaves.IsChanged && !Context.Instance.PVPWaves.IsSimulating)
        {
            isSwitchPending = true;
            MessageBox.ShowConfirmWindow(ConstData.GetSystemText(SystemTextID.SAVE_EDIT_CONFIRM), delegate(int index)
            {
                if (index == 0)
                {
                    Context.Instance.PVPWaves.Save();
                }
                else
                {
                    Context.Instance.PVPWaves = null;
                    Context.Instance.PVPWave = null;
                    isSwitchPending = false;
                }
            });
            return false;
        }
        return true;
    }

    protected override void Initialize()
    {
        Context.Instance.TrophyType = TrophyType.PVP;
        // Waves left over from a previous simulation are no longer simulating once the page is
        // entered again.
        if (Context.Instance.PVPWaves != null)
        {
            Context.Instance.PVPWaves.IsSimulating = false;
        }
        Context.Instance.CachedFellow = null;
        Menu.Show();
        Message.AddListener(MessageID.ChangePVPWaveCard, OnChangeWaveCard);
        Message.AddListener(MessageID.PVPSimulate, OnSimulate);
        Message.AddListener(MessageID.SelectPVPPlayer, OnSelectPlayer);
        Message.AddListener(MessageID.PVPHistroy, OnHistory);
        // Only the info handler is attached here; the query and update handlers are attached later
        // in the chain, which is why OnDestroy detaches all three.
        GameSystem.Service.OnPVPInfo += OnPVPInfo;
        GameSystem.Service.GetRankingInfo();
        GameSystem.Service.GetPVPInfo();
    }

    protected override void OnDestroy()
    {
        Message.RemoveListener(MessageID.ChangePVPWaveCard, OnChangeWaveCard);
        Message.RemoveListener(MessageID.PVPSimulate, OnSimulate);
        Message.RemoveListener(MessageID.SelectPVPPlayer, OnSelectPlayer);
        Message.RemoveListener(MessageID.PVPHistroy, OnHistory);
        if (GameSystem.IsAvailable)
        {
            GameSystem.Service.OnPVPInfo -= OnPVPInfo;
            GameSystem.Service.OnPVPQuery -= OnPVPQuery;
            GameSystem.Service.OnPVPUpdate -= OnPVPUpdate;
        }
        base.OnDestroy();
    }

    protected override void OnInitializeComplete()
    {
        // A missing boss means the info chain ended without a team (too few cards, or PVPInit
        // returned false), so a card-lack message is shown and any button leaves the stage.
        if (GameSystem.Service.PVPInfo.Boss == null)
        {
            var mb = MessageBox.Show(SystemTextID.YOUR_CARD_LACK);
            mb.callback = delegate(int index)
            {
                Message.Send(MessageID.Back);
            };
        }
        else
        {
            // Returning from a finished simulation reopens the wave editor.
            if (Context.Instance.PVPWaves != null && Context.Instance.PVPWaves.IsSimulateComplete)
            {
                navigator.Next(EDIT);
            }
            else
            {
                navigator.Next(DEFAULT);
            }
        }
    }

    protected override void OnBack()
    {
        // The team view gets the first chance to consume Back.
        if (teamView.Back())
        {
            return;
        }
        switch (navigator.current)
        {
            case DEFAULT:
                {
                    base.OnBack();
                }
                break;
            case CARD_LIST:
                {
                    navigator.Next(EDIT);
                }
                break;
            case EDIT:
                {
                    // Saving leaves navigation to OnPVPUpdate, which either rebuilds the editor or
                    // moves to DEFAULT; discarding drops the waves and goes to DEFAULT directly.
                    if (Context.Instance.PVPWaves != null && Context.Instance.PVPWaves.IsChanged)
                    {
                        MessageBox.ShowConfirmWindow(ConstData.GetSystemText(SystemTextID.SAVE_EDIT_CONFIRM), delegate(int index)
                        {
                            if (index == 0)
                            {
                                Context.Instance.PVPWaves.Save();
                            }
                            else
                            {
                                Context.Instance.PVPWaves = null;
                                navigator.Next(DEFAULT);
                            }
                        });
                    }
                    else
                    {
                        navigator.Next(DEFAULT);
                    }
                }
                break;
            case BATTLE_PREPARE:
                {
                    // A simulation was started from the editor, so Back returns there; otherwise
                    // the battle was against an opponent, and a revenge chosen from history
                    // returns to HISTORY.
                    if (Context.Instance.PVPWaves.IsSimulating)
                    {
                        Context.Instance.PVPWaves.IsSimulating = false;
                        navigator.Next(EDIT);
                    }
                    else
                    {
                        if (Context.Instance.PVPPlayer.IsRevenge)
                        {
                            navigator.Next(HISTORY);
                        }
                        else
                        {
                            navigator.Next(DEFAULT);
                        }
                    }
                }
                break;
            // Ranking, reward and history pages all return to the main page.
            default:
                {
                    navigator.Next(DEFAULT);
                }
                break;
        }
    }

    protected override void OnNext()
    {
        if (teamView.Next())
        {
            return;
        }
        // Next flips between paired pages; on the main and edit pages it shows the PVP
        // introduction instead.
        switch (navigator.current)
        {
            case DEFAULT:
            case EDIT:
                {
                    var mb = MessageBox.Show("GameScene/Quest/EventQuestInfoMessageBox", ConstData.GetSystemText(SystemTextID.EVENT_DESC_16));
                    mb.title = ConstData.GetSystemText(SystemTextID.PVP_INTRO_TITLE_1);
                    mb.pivot = UIWidget.Pivot.Left;
                }
                break;
            case RANKING_REWARD:
                {
                    navigator.Next(TROPHY_REWARD);
                }
                break;
            case TROPHY_REWARD:
                {
                    navigator.Next(RANKING_REWARD);
                }
                break;
            case TOP_RANKING:
                {
                    // The ranking tag is set before switching, so the list opened next shows the
                    // other ranking.
                    Context.Instance.RankingTag = RankingListView.TAG.MyRanking;
                    navigator.Next(MY_RANKING);
                }
                break;
            case MY_RANKING:
                {
                    Context.Instance.RankingTag = RankingListView.TAG.Top10;
                    navigator.Next(TOP_RANKING);
                }
                break;
        }
    }

    private void OnChangeWaveCard()
    {
        navigator.Next(CARD_LIST);
    }

    private void OnSimulate()
    {
        // Marking the waves as simulating makes Back from battle preparation return to the editor
        // and lets SwitchPrepare skip the save prompt.
        Context.Instance.PVPWaves.IsSimulating = true;
        QuestManager.Instance.PrepareQuest(Context.Instance.Quest);
        navigator.Next(BATTLE_PREPARE);
    }

    private void OnSelectPlayer()
    {
        // The waves are rebuilt from the opponent's data; Create leaves IsSelf false, so Save
        // never uploads them.
        Context.Instance.PVPWaves = PVPWaves.Create(Context.Instance.PVPPlayer.Origin.Waves);
        QuestManager.Instance.PrepareQuest(Context.Instance.Quest);
        navigator.Next(BATTLE_PREPARE);
    }

    private void OnHistory()
    {
        navigator.Next(HISTORY);
    }

    private void OnPVPInfo()
    {
        // One-shot: the handler detaches itself on its first call.
        GameSystem.Service.OnPVPInfo -= OnPVPInfo;
        if (GameSystem.Service.PVPInfo.Boss != null)
        {
            GameSystem.Service.OnPVPQuery += OnPVPQuery;
            GameSystem.Service.PVPQuery(isRefresh: false);
        }
        else
        {
            // With fewer than five cards, initialization completes with no boss. Otherwise PVPInit
            // is tried, and if it returns false the update handler is removed and initialization
            // completes the same way.
            if (GameSystem.Service.CardInfo.List.Count < 5)
            {
                InitializeComplete();
            }
            else
            {
                GameSystem.Service.OnPVPUpdate += OnPVPUpdate;
                if (!GameSystem.Service.PVPInit())
                {
                    GameSystem.Service.OnPVPUpdate -= OnPVPUpdate;
                    InitializeComplete();
                }
            }
        }
    }

    /// <summary>
    /// Builds the opponent list and resolves the PVP quest. The main quest is the first limited
    /// quest whose EventID matches the PVP event, falling back to the PVPMainQuestID table entry.
    /// The Quest becomes the first entry of that quest's list; if neither source yields a quest,
    /// the Quest is left unchanged.
    /// </summary>
    private void OnPVPQuery()
    {
        GameSystem.Service.OnPVPQuery -= OnPVPQuery;

        List<PVPPlayerItemData> data = new List<PVPPlayerItemData>();
        foreach (var origin in GameSystem.Service.PVPInfo.Players)
        {
            var item = new PVPPlayerItemData()
            {
                Origin = origin
            };
            data.Add(item);
        }
        Context.Instance.PVPPlayers = data;

        // Both values are reset first so values from an earlier visit do not carry over when no
        // PVP event exists.
        Context.Instance.EventScheduleID = 0;
        Context.Instance.MainQuest = null;
        if (GameSystem.Service.QuestInfo.PVP != null)
        {
            Context.Instance.EventScheduleID = GameSystem.Service.QuestInfo.PVP.EventID;
            foreach (var ql in GameSystem.Service.QuestInfo.SelectLimited())
            {
                if (ql.EventID != Context.Instance.EventScheduleID)
                {
                    continue;
                }
                Context.Instance.MainQuest = QuestManager.Instance.GetSpecial(ql.MainQuestID);
                break;
            }
        }
        if (Context.Instance.MainQuest == null)
        {
            Context.Instance.MainQuest = QuestManager.Instance.GetSpecial(ConstData.Tables.PVPMainQuestID);
        }
        if (Context.Instance.MainQuest != null)
        {
            Context.Instance.Quest = QuestItemData.Create(Context.Instance.MainQuest.List[0]);
        }

        // Attached from here on so that save replies during the page's life reach OnPVPUpdate.
        GameSystem.Service.OnPVPUpdate += OnPVPUpdate;
        InitializeComplete();
    }

    private void OnPVPUpdate()
    {
        // Before initialization, an update is the reply to PVPInit, so the chain continues with
        // the opponent query. After initialization, it is the reply to a save.
        if (!IsInitialized)
        {
            GameSystem.Service.OnPVPUpdate -= OnPVPUpdate;
            GameSystem.Service.OnPVPQuery += OnPVPQuery;
            GameSystem.Service.PVPQuery(isRefresh: false);
        }
        else
        {
            // IsSimulateComplete is read before the waves are cleared, because the branch below
            // depends on it.
            var refresh = Context.Instance.PVPWaves.IsSimulateComplete;
            Context.Instance.PVPWaves = null;
            Context.Instance.PVPWave = null;
            // A save started from SwitchPrepare only needs the pending flag cleared; no navigation
            // happens here.
            if (isSwitchPending)
            {
                isSwitchPending = false;
                return;
            }
            if (refresh)
            {
                PVPEditView view = navigator.currentObj.GetComponent<PVPEditView>();
                if (view != null)
                {
                    view.Rebuild();
                }
            }
            else
            {
                // Outside a simulation, a save made while on the editor sends the page back to
                // DEFAULT.
                if (navigator.current == EDIT)
                {
                    navigator.Next(DEFAULT);
                }
            }
        }
    }
}
