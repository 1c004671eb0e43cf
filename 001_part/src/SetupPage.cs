/*
 * Settings stage that builds a SetupData tree from the Setup table and walks it with a
 * PresetNavigator, with Context.SetupData as the current node. A clicked row becomes current and
 * triggers OnNext. Menus advance the navigator and stay current, while messages and functions act
 * and then restore the owner. OnBack climbs to the owner, or leaves the stage at the root. Memory
 * menus fill from cleared quests when first opened.
 */
using System.Collections.Generic;
using UnityEngine;
using Veltetor.CSAGA;
using Veltetor.CSAGA.Comm.Network;
using Veltetor.CSAGA.ConstData;

public class SetupPage : Stage
{
    public PresetNavigator navigator;

    private SetupData root;

    /// <summary>
    /// SetupList reads Context.SetupData, so the root is made current before navigator.Next.
    /// </summary>
    protected override void Initialize()
    {
        GenerateData();
        Singleton<Context>.Instance.SetupData = root;
        navigator.OnCurrentChange += OnCurrentChange;
        navigator.Next();
        base.Initialize();
    }

    protected override void OnDestroy()
    {
        navigator.OnCurrentChange -= OnCurrentChange;
        base.OnDestroy();
    }

    void OnCurrentChange(PresetNavigator obj)
    {
        // The root uses the static title. Other nodes show their text on one line, with newlines
        // turned into spaces.
        if (Singleton<Context>.Instance.SetupData == root)
        {
            titleFormat = TitleFormat.Static;
        }
        else
        {
            titleFormat = TitleFormat.Dynamic;
            titleText = Singleton<Context>.Instance.SetupData.Text.Replace("\n", " ");
        }
        UpdateHeadline();
    }

    protected override void OnNext()
    {
        var data = Singleton<Context>.Instance.SetupData;
        switch (data.Action)
        {
            case SetupData.ACTION.MENU:
                // An unlock-memory menu loads its children on first opening. It is not reloaded
                // once it has some, but stays empty and retries if nothing is cleared.
                if (data.Function == SetupFunction.UNLOCK_MEMORY && data.List.Count == 0)
                {
                    LoadMemoryList(Singleton<Context>.Instance.SetupData);
                }
                // Menus return without resetting the current node, so the next page lists this
                // node's children and OnBack can step back.
                navigator.Next();
                return;
            case SetupData.ACTION.MESSAGE:
                Singleton<Context>.Instance.TutorialID = data.Origin.n_ID;
                MessageBox.Show("GameScene/Setup/TutorialMessageBox", string.Empty);
                break;
            case SetupData.ACTION.FUNCTION:
                switch (data.Function)
                {
                    case SetupFunction.DELETE_ALL:
                        // Reloads the first scene without deleting files. ACCOUNT_RESET does the
                        // same after DeleteAllFiles, and only for confirm button 0.
                        Application.LoadLevel(0);
                        break;
                    case SetupFunction.GALLERY:
                        // Stage switches return early, which leaves the clicked node current.
                        Message.Send(MessageID.SwitchStage, StageID.Gallery);
                        return;
                    case SetupFunction.ITEM:
                        Message.Send(MessageID.SwitchStage, StageID.Item);
                        return;
                    case SetupFunction.EQUIPMENT:
                        Message.Send(MessageID.SwitchStage, StageID.Equipment);
                        return;
                    case SetupFunction.OPTION:
                        MessageBoxContext settingBox = MessageBox.Show("Setting/SystemSetting", string.Empty);
                        settingBox.enableCloseByClick = true;
                        break;
                    case SetupFunction.UNLOCK_MEMORY:
                        Message.Send(MessageID.PlayEvent, data.Interactive.n_ID);
                        break;
                    case SetupFunction.EDIT_COMMANDER_NAME:
                        var nameBox = MessageBox.ShowConfirmWindow("GameScene/Setup/EditNameMessageBox", GameSystem.Service.PlayerInfo.Name, null);
                        nameBox.enableCloseByClick = true;
                        nameBox.title = data.Text;
                        break;
                    case SetupFunction.ANNOUNCE:
                        Application.OpenURL(data.Origin.s_STRING);
                        break;
                    case SetupFunction.ACCOUNT_RESET:
                        MessageBox.ShowConfirmWindow(ConstData.GetSystemText(SystemTextID.hint_accountreset), index =>
                        {
                            if (index == 0)
							{
                                Singleton<PatchManager>.Instance.DeleteAllFiles();
                                Application.LoadLevel(0);
                            }
                        });
                        break;
                    case SetupFunction.ACCOUNT_PUBLISH:
                        MessageBoxContext publishBox = MessageBox.Show("GameScene/Setup/PublishConfirmMessageBox", string.Empty, SystemTextID.info_Accoun_publish, SystemTextID.url_Accoun_publish, SystemTextID.label_ok);
                        publishBox.title = data.Text;
                        publishBox.colors = new ButtonColor[] { ButtonColor.Green, ButtonColor.None, ButtonColor.Red };
                        break;
                    default:
                        MessageBox.Show(SystemTextID.wip);
                        break;
                }
                break;
            default:
                break;
        }
        // Messages and functions did not advance the navigator, so the owner becomes current
        // again.
        Singleton<Context>.Instance.SetupData = data.Owner;
    }

    protected override void OnBack()
    {
        var data = Singleton<Context>.Instance.SetupData;
        // At the root, Back leaves the stage. Deeper, the owner becomes current before the
        // navigator steps back.
        if (data == root)
        {
            base.OnBack();
        }
        else
        {
            Singleton<Context>.Instance.SetupData = data.Owner;
            navigator.Prev();
        }
    }

    void GenerateData()
    {
        // The root is a layer-0 menu with no row, and every non-HIDDEN Setup row is threaded into
        // it.
        root = new SetupData();
        root.Layer = 0;
        root.Action = SetupData.ACTION.MENU;

        foreach (var item in ConstData.Tables.Setup.Select())
        {
            if ((SetupFunction)item.n_FUNCTION == SetupFunction.HIDDEN) continue;

            Add(root, item);
        }
       
    }

    /// <summary>
    /// Only memories of cleared quests are loaded, per chapter and per QuestManager memory entry.
    /// The first cleared memory creates a menu group under parent that holds that same memory.
    /// Every cleared one, the first included, becomes a leaf in the group, and groups with none
    /// cleared are not created. The result is sorted.
    /// </summary>
    void LoadMemoryList(SetupData parent)
    {
        foreach (var item in Singleton<QuestManager>.Instance.ChaperList)
        {
            foreach (var chapter in item.Value)
            {
                SetupData group = null;
                foreach (var iOrigin in chapter.MemoryList)
                {
                    if (!GameSystem.Service.QuestInfo[iOrigin.n_QUEST].IsCleared) continue;
                    if (group == null)
                    {
                        group = AddMemory(parent, iOrigin);
                        group.Action = SetupData.ACTION.MENU;
                    }
                    AddMemory(group, iOrigin);
                }
            }
        }
        foreach (var item in Singleton<QuestManager>.Instance.MemoryList)
        {
            SetupData group = null;
            foreach (var iOrigin in item.List)
            {
                if (!GameSystem.Service.QuestInfo[iOrigin.n_QUEST].IsCleared) continue;
                if (group == null)
                {
                    group = AddMemory(parent, iOrigin);
                    group.Action = SetupData.ACTION.MENU;
                }
                AddMemory(group, iOrigin);
            }
        }
        Sort(parent);
    }

    /// <summary>
    /// Threads one Setup row down the tree. The row's value for the next depth (n_MAIN at layer 1,
    /// n_SUB at 2, n_EVENT at 3) picks the child with that Group, and recursion continues there. A
    /// zero value, or a depth past 3, ends the row at parent. Example: n_MAIN 2, n_SUB 5, n_EVENT 0
    /// goes root, then group 2, then group 5, and that layer-2 node becomes a leaf.
    /// </summary>
    void Add(SetupData parent, Setup origin)
    {
        if (parent.List == null)
        {
            parent.List = new List<SetupData>();
        }
        
        int nextLayer = parent.Layer + 1;
        int group = 0;
        switch (nextLayer)
        {
            case 1:
                group = origin.n_MAIN;
                break;
            case 2:
                group = origin.n_SUB;
                break;
            case 3:
                group = origin.n_EVENT;
                break;
            default:
                break;
        }
        // A missing group child is created with this row as its Origin. Add then runs again on the
        // same parent, finds that child and descends.
        if (group != 0)
        {
            bool found = false;
            foreach (var item in parent.List)
            {
                if (item.Group != group) continue;
                found = true;
                Add(item, origin);
                break;
            }
            if (!found)
            {
                var child = new SetupData();
                child.Origin = origin;
                child.Owner = parent;
                child.Layer = nextLayer;
                child.Group = group;
                child.Action = SetupData.ACTION.MENU;
                parent.List.Add(child);

                Add(parent, origin);
            }
        }
        else
        {
            // parent.Function comes from the row that created that node. Tutorials become message
            // boxes, memory entries stay menus, and others run a function.
            switch (parent.Function)
            {
                case SetupFunction.TUTORIAL:
                    parent.Action = SetupData.ACTION.MESSAGE;
                    break;
                case SetupFunction.UNLOCK_MEMORY:
                    parent.Action = SetupData.ACTION.MENU;
                    break;
                default:
                    parent.Action = SetupData.ACTION.FUNCTION;
                    break;
            }
        }
    }

    /// <summary>
    /// Creates a function leaf one layer below parent for a memory entry, creating parent's List on
    /// first use.
    /// </summary>
    SetupData AddMemory(SetupData parent, Veltetor.CSAGA.ConstData.Interactive interactive)
    {
        var item = new SetupData();
        item.Owner = parent;
        item.Layer = parent.Layer + 1;
        item.Action = SetupData.ACTION.FUNCTION;
        item.Interactive = interactive;
        if (parent.List == null)
        {
            parent.List = new List<SetupData>();
        }
        parent.List.Add(item);
        return item;
    }

    /// <summary>
    /// Sorts siblings and then each subtree. The order is by Layer, then by fewer children first
    /// when both have children (3 before 5), then by further child keys, and finally by Setup row
    /// id or memory id.
    /// </summary>
    void Sort(SetupData data)
    {
        if (data.List == null) return;

        data.List.Sort(delegate(SetupData x, SetupData y)
        {
            int result = x.Layer - y.Layer;
            if (result != 0) return result;
            if (x.List != null && y.List != null)
            {
                result = x.List.Count - y.List.Count;
                if (result != 0) return result;
                var listX = x.List;
                var listY = y.List;
                result = listX[0].Function - listX[listX.Count - 1].Function;
                if (result != 0) return result;
                result = listY[0].Function - listY[listY.Count - 1].Function;
                if (result != 0) return result;
            }
            return x.Origin != null ? x.Origin.n_ID - y.Origin.n_ID : x.Interactive.n_ID - y.Interactive.n_ID;
        });
        foreach (var item in data.List)
        {
            Sort(item);
        }
    }
}
