// The host's scenes and prefabs: the objects of each and the scripts they carry.
using System;
using System.Reflection;
using UnityEngine;

namespace Host
{
    public static class Scenes
    {
        /// <summary>
        /// Script looks a type name up in this assembly first, then in the one that holds UIWidget.
        /// </summary>
        private static readonly Assembly game = Assembly.Load("Game");

        /// <summary>
        /// Each name becomes a menu button through Buttons and must also be a member of the enum
        /// its switcher script takes.
        /// </summary>
        private static readonly string[] MenuStages = { "Home", "QuestNavigator", "CardTeam", "Card", "CommonShop", "SocialShop", "IAPShop", "Gift", "Others" };
        /// <summary>
        /// The home page's buttons, built the same way; this order is the order the children are
        /// created in.
        /// </summary>
        private static readonly string[] HomeStages = { "QuestNavigator", "PVP", "CardTeam", "Card", "Equipment", "CommonShop", "RandomShop", "SocialShop", "IAPShop", "Gift", "Trophy", "Faith", "Tactic", "SocialMenu", "Gallery", "Item", "Others", "ExpandCardSpace", "ChargeTalkPoint" };
        /// <summary>
        /// Stages listed here get a MessageButton instead of a SwitchStage in Buttons, so their
        /// names must parse in that script's enum instead.
        /// </summary>
        private static readonly string[] ShopMessages = { "RandomShop", "ExpandCardSpace", "ChargeTalkPoint" };

        /// <summary>
        /// Each name gets the prefab path FX/ plus the name, carrying an FXController.
        /// </summary>
        private static readonly string[] FX = { "UpgradeFX", "DowngradeFX", "ActionFX", "ChangeFX", "BuffFX", "DebuffFX", "StunFX", "HealFX", "HitFX", "CircleLightFX", "QTECheckFX", "BulletFX", "SpeedFX", "AddActionFX", "PassiveFX", "SoulFX" };

        /// <summary>
        /// Hands Player one builder per scene number and per prefab path; the builders fill the
        /// scripts' public fields by reflection, so every field name given here must exist on its
        /// script.
        /// </summary>
        public static void Register()
        {
            Player.RegisterScene(0, "StartScene", delegate
            {
                // Scene 0 holds only the AppStartup script, which Program waits on to reach scene
                // 1.
                Script(new GameObject("AppStartup"), "AppStartup");
            });
            Player.RegisterScene(1, "PreloadScene", delegate
            {
                GameObject essentials = new GameObject("Essentials");
                // The Essentials script and the five managers all sit on this one object.
                Component holder = Script(essentials, "Essentials");
                foreach (string manager in new string[] { "StageManager", "UIManager", "ResourceManager", "PatchManager", "SoundManager" })
                {
                    Script(essentials, manager);
                }
                // Set ignores a null load, so a prefab that is not found leaves the field unset.
                Set(holder, "sceneTranslation", Resources.Load<GameObject>("Common/SceneTransition"));
                Set(holder, "loading", Resources.Load<GameObject>("Common/Loading"));
                Component preload = Script(new GameObject("Preload"), "Preload");
                // The Title script sits on its own object and is linked into Preload's title
                // field.
                Set(preload, "title", Script(new GameObject("Title"), "Title"));
            });
            Player.RegisterScene(2, "GameScene", delegate
            {
                Script(new GameObject("Report"), "Report");
                // Scenes 2 and 3 each build their own event player.
                EventPlayer();
            });
            Player.RegisterScene(3, "QuestScene", delegate
            {
                Script(new GameObject("Report"), "Report");
                EventPlayer();
                Script(new GameObject("Quest"), "Quest");
                Script(new GameObject("Game"), "Game");
                GameObject fight = new GameObject("FightPlayManager");
                // FightPlayManager's chainObj link is a blank child of its object.
                Component play = Script(fight, "FightPlayManager");
                Set(play, "chainObj", Child(fight, "chainObj"));
                // The system button opens the Setting/BattleSetting prefab, registered below, as a
                // message box.
                Set(play, "systemButton", Button(fight, "systemButton", delegate { Message.Send(MessageID.ShowMessageBox, MessageBoxContext.Create("Setting/BattleSetting")); }));
                GameObject tray = new GameObject("QuestTray");
                // Added by type and captured, so the BattleState button calls this tray's handler
                // directly.
                QuestTray trayScript = tray.AddComponent<QuestTray>();
                // State calls the tray; speed and auto send their battle messages with no value.
                Button(tray, "BattleState", delegate { trayScript.OnStateIconClick(); });
                Button(tray, "BattleSpeed", delegate { Message.Send(MessageID.BattleSpeed); });
                Button(tray, "BattleAuto", delegate { Message.Send(MessageID.BattleAuto); });
            });

            // These three prefabs share one script type and differ only by path.
            Prefab("Common/MessageBox", "MessageBox");
            Prefab("Common/ReportMessageBox", "MessageBox");
            Prefab("PreloadScene/UserTreaty", "MessageBox");
            Prefab("PreloadScene/CreatePlayerMessageBox", "CreatePlayerMessageBox");
            Prefab("Common/Connecting", "UIWidget");
            Prefab("Common/Loading", "UIWidget");
            // Scripts are added in the order listed: UIWidget, then SceneTransition.
            Prefab("Common/SceneTransition", "UIWidget", "SceneTransition");
            Player.RegisterPrefab("Common/DownloadProgress", delegate(GameObject root)
            {
                DownloadProgress progress = root.AddComponent<DownloadProgress>();
                // The progress bar is a child of its own, linked into the script and started at 0.
                progress.progressBar = Child(root, "progressBar").AddComponent<UIProgressBar>();
                progress.progressBar.value = 0f;
            });
            Prefab("Common/Headline", "Headline");
            Player.RegisterPrefab("Common/Menu", delegate(GameObject root)
            {
                Buttons(root, MenuStages);
            });

            foreach (string fx in FX)
            {
                Prefab("FX/" + fx, "FXController");
            }
            // Each setting has an on toggle and an off toggle; both send the same message, and
            // Toggle decides the value.
            Player.RegisterPrefab("Setting/BattleSetting", delegate(GameObject root)
            {
                // The box links to all four toggles by field name.
                BattleSettingMessageBox box = root.AddComponent<BattleSettingMessageBox>();
                box.enableSkillCheck = Toggle(root, "enableSkillCheck", MessageID.BattleSkillCheck, true);
                box.disableSkillCheck = Toggle(root, "disableSkillCheck", MessageID.BattleSkillCheck, false);
                box.enableAuto = Toggle(root, "enableAuto", MessageID.BattleFX, true);
                box.disableAuto = Toggle(root, "disableAuto", MessageID.BattleFX, false);
                // BattleCancel sends its message with no value.
                Button(root, "BattleCancel", delegate { Message.Send(MessageID.BattleCancel); });
                // The Close child's DestroyButton gets the box's root object as its target.
                Set(Script(Child(root, "Close"), "DestroyButton"), "target", root);
            });
            Player.RegisterPrefab("GameScene/QuestSettlement", delegate(GameObject root)
            {
                Script(root, "UIWidget");
                Component settlement = Script(root, "QuestSettlement");
                // These three links are blank children that start inactive.
                foreach (string field in new string[] { "pointObj", "discoverObj", "manualIcon" })
                {
                    Set(settlement, field, Hidden(Child(root, field)));
                }
                // The icon is an inactive child with a widget of its own, linked as icon.
                GameObject icon = Hidden(Child(root, "icon"));
                Script(icon, "UIWidget");
                Set(settlement, "icon", icon);
                // Retry is an inactive child; its click casts the captured settlement script and
                // calls Retry.
                Set(settlement, "retryObj", Hidden(Button(root, "Retry", delegate { ((QuestSettlement)settlement).Retry(); })));
                // The item list is a child with the ItemList script whose rows are CardGrowItem
                // prefabs.
                Component list = Script(Child(root, "itemList"), "ItemList");
                Set(list, "prefab", Resources.Load<GameObject>("GameScene/Quest/CardGrowItem"));
                // Set directly rather than through Rows, so this list keeps 5 rows per page
                // instead of Rows' 10 and gets no scroll view.
                Set(list, "viewCount", 5);
                Set(settlement, "itemList", list);
            });
            Player.RegisterPrefab("GameScene/Quest/CardGrowItem", delegate(GameObject root)
            {
                // As in QuestSettlement, the row's icon is an inactive child with its own widget.
                Script(root, "UIWidget");
                GameObject icon = Hidden(Child(root, "icon"));
                Script(icon, "UIWidget");
                Set(Script(root, "CardGrowItemRenderer"), "icon", icon);
            });
            Prefab("GameScene/Card/Unit", "Unit");
            Player.RegisterPrefab("GameScene/Quest/QuestDrop", delegate(GameObject root)
            {
                Script(root, "MessageBox");
                Script(root, "QuestDrop");
                Script(root, "DestroyButton");
            });

            Player.RegisterPrefab("GameScene/Home", delegate(GameObject root)
            {
                Script(root, "UIWidget");
                Buttons(root, HomeStages);
            });
            Player.RegisterPrefab("GameScene/QuestNavigator", delegate(GameObject root)
            {
                Script(root, "UIWidget");
                // Parts fills the navigator's unset GameObject links before the two buttons are
                // made.
                QuestNavigator navigator = root.AddComponent<QuestNavigator>();
                Parts(navigator);
                // The buttons look the navigator up when clicked rather than capturing it.
                Button(root, "Regular", delegate { UnityEngine.Object.FindObjectOfType<QuestNavigator>().OnRegular(); });
                GameObject extra = Button(root, "Extra", delegate { UnityEngine.Object.FindObjectOfType<QuestNavigator>().OnExtra(); });
                // The Extra button also carries the collider and widget the navigator links to.
                navigator.extraCollider = extra.AddComponent<BoxCollider>();
                navigator.extraWidget = extra.AddComponent<UIWidget>();
            });
            Player.RegisterPrefab("GameScene/Quest", delegate(GameObject root)
            {
                Script(root, "UIWidget");
                QuestPage page = root.AddComponent<QuestPage>();
                page.nextButtonText = "Events";
                // Parts creates the difficulty child used next, which then gets its switch and
                // starts inactive.
                Parts(page);
                page.difficulty.AddComponent<DifficultySwitch>();
                page.difficulty.SetActive(false);
                page.nodePrefab = Resources.Load<GameObject>("GameScene/Quest/QuestNode");
                // The mover is a child with MapMover and a UITexture on the same object.
                page.mover = Child(root, "mover").AddComponent<MapMover>();
                page.mover.gameObject.AddComponent<UITexture>();
                // The chapter navigator loads ChapterItem as its prefab.
                page.navigator = Child(root, "navigator").AddComponent<ChapterNavigator>();
                page.navigator.prefab = Resources.Load<GameObject>("GameScene/Quest/ChapterItem");
                // Parts must run first: it creates prevBtn and nextBtn, which Call then wires to
                // the navigator's Prev and Next.
                Parts(page.navigator);
                Call(page.navigator.prevBtn, page.navigator, "Prev");
                Call(page.navigator.nextBtn, page.navigator, "Next");
                // The indicator is a child whose list rows are IndicatorItem prefabs.
                page.navigator.indicator = Child(page.navigator.gameObject, "indicator").AddComponent<Indicator>();
                ItemList(page.navigator.indicator, "Template/IndicatorItem");
                // A prefab's place in this list is its view number, so order matters; Quest/Empty,
                // Quest/EventQuest and Quest/Ranking fill more than one number.
                page.questList = Navigator(root, "questList", "Quest/Empty", "Quest/SubQuest", "Quest/EventList", "Quest/EventQuest", "Quest/EventQuest", "Quest/Prepare", "Quest/Empty", "Quest/Empty", "Quest/Empty", "Quest/Ranking", "Quest/Ranking", "Quest/RankingReward", "Quest/PointReward");
            });
            Player.RegisterPrefab("GameScene/PVP", delegate(GameObject root)
            {
                Script(root, "UIWidget");
                PVPPage page = root.AddComponent<PVPPage>();
                // Nine views by number, in this order; the Edit button below jumps to the one at
                // PVPPage.EDIT.
                page.navigator = Navigator(root, "navigator", "PVP/Players", "PVP/Edit", "Quest/Empty", "Quest/Ranking", "Quest/Ranking", "Quest/RankingReward", "Quest/PointReward", "PVP/History", "PVP/Prepare");
                Button(root, "Edit", delegate { UnityEngine.Object.FindObjectOfType<PVPPage>().navigator.Next(PVPPage.EDIT); });
                // The history button is named after MessageID.PVPHistroy and sends it.
                MessageButton(root, MessageID.PVPHistroy);
            });
            Player.RegisterPrefab("GameScene/PVP/Edit", delegate(GameObject root)
            {
                // The page's own list sits on the root; skills and prologs each get a child with a
                // list of their own.
                ItemList(root.AddComponent<PVPEditView>(), "Template/PVPWave");
                ItemList(Child(root, "skills").AddComponent<PVPSkillView>(), "Template/PVPSkill");
                ItemList(Child(root, "prologs").AddComponent<PVPPrologView>(), "Template/PVPProlog");
                // The simulate button sends MessageID.PVPSimulate.
                MessageButton(root, MessageID.PVPSimulate);
            });
            Prefab("Template/PVPWave", "UIWidget", "PVPWaveItemRenderer");
            Player.RegisterPrefab("Template/PVPSkill", delegate(GameObject root)
            {
                Script(root, "UIWidget");
                // The skill row's renderer gets its GameObject links as blank children.
                Parts(root.AddComponent<PVPSkillItemRenderer>());
            });
            Player.RegisterPrefab("Template/PVPProlog", delegate(GameObject root)
            {
                Script(root, "UIWidget");
                // Each prolog row holds a text input that its renderer links to.
                UIInput input = root.AddComponent<UIInput>();
                root.AddComponent<PVPPrologItemRenderer>().input = input;
                // UIInput.current is the input that fired, so each row reaches its own renderer
                // without a captured reference.
                EventDelegate.Add(input.onChange, delegate { UIInput.current.GetComponent<PVPPrologItemRenderer>().OnInputChange(); });
            });
            Player.RegisterPrefab("GameScene/PVP/Prepare", delegate(GameObject root)
            {
                Script(root, "UIWidget");
                // Prepare's button sends BeginQuest.
                MessageButton(root, MessageID.BeginQuest);
            });
            Player.RegisterPrefab("GameScene/PVP/Players", delegate(GameObject root)
            {
                // Player list rows are Template/PVPPlayer prefabs.
                ItemList(root.AddComponent<PVPPlayerList>(), "Template/PVPPlayer");
            });
            Player.RegisterPrefab("Template/PVPPlayer", delegate(GameObject root)
            {
                Script(root, "UIWidget");
                root.AddComponent<BoxCollider>();
                Script(root, "PVPPlayerItemRenderer");
            });
            Player.RegisterPrefab("GameScene/PVP/History", delegate(GameObject root)
            {
                // History rows come from Template/PVPHistory.
                PVPHistoryView view = root.AddComponent<PVPHistoryView>();
                ItemList(view, "Template/PVPHistory");
                // The empty-history object starts inactive.
                view.emptyObj = Child(root, "emptyObj");
                view.emptyObj.SetActive(false);
            });
            Player.RegisterPrefab("Template/PVPHistory", delegate(GameObject root)
            {
                Script(root, "UIWidget");
                root.AddComponent<BoxCollider>();
                Parts(root.AddComponent<PVPHistoryItemRenderer>());
            });
            Player.RegisterPrefab("GameScene/Quest/QuestNode", delegate(GameObject root)
            {
                Script(root, "UIWidget");
                root.AddComponent<BoxCollider>();
                root.AddComponent<UIToggle>();
                // Each node carries a toggle, and its renderer's links become children.
                Parts(root.AddComponent<QuestNode>());
            });
            Prefab("GameScene/Quest/ChapterItem", "UIWidget", "ChapterItemRenderer");
            Prefab("Template/IndicatorItem", "UIWidget", "IndicatorItem");
            Prefab("GameScene/Quest/Empty", "View");
            Player.RegisterPrefab("GameScene/Quest/Prepare", delegate(GameObject root)
            {
                Script(root, "View");
                Child(root, "BeginQuest").AddComponent<MessageButton>().messageId = MessageID.BeginQuest;
            });
            // Each call registers two prefabs, the view and its list; only the event quest list
            // gets true as its event flag.
            QuestList("SubQuest", "QuestItemList", false);
            QuestList("EventList", "SpecialQuestItemList", false);
            QuestList("EventQuest", "QuestItemList", true);
            Player.RegisterPrefab("GameScene/Quest/QuestItem", delegate(GameObject root)
            {
                Script(root, "UIWidget");
                // Parts fills the renderer's GameObject links, including challengeObj used next.
                QuestItemRenderer item = root.AddComponent<QuestItemRenderer>();
                Parts(item);
                // The three stars become children star0 to star2 of challengeObj.
                item.challengeList = new GameObject[] { Child(item.challengeObj, "star0"), Child(item.challengeObj, "star1"), Child(item.challengeObj, "star2") };
            });
            Player.RegisterPrefab("GameScene/Quest/Ranking", delegate(GameObject root)
            {
                ItemList(root.AddComponent<RankingListView>(), "Template/RankingItem");
            });
            Player.RegisterPrefab("Template/RankingItem", delegate(GameObject root)
            {
                Script(root, "UIWidget");
                Parts(root.AddComponent<RankingListItemRenderer>());
            });
            Player.RegisterPrefab("GameScene/Quest/RankingReward", delegate(GameObject root)
            {
                RankingRewardView view = root.AddComponent<RankingRewardView>();
                // Groups load Template/RankingGroup, which in turn loads Template/RankingDetail.
                view.itemPrefab = Resources.Load<GameObject>("Template/RankingGroup");
            });
            Player.RegisterPrefab("Template/RankingGroup", delegate(GameObject root)
            {
                Script(root, "UIWidget");
                root.AddComponent<UIDragScrollView>();
                // Each group renders its details from Template/RankingDetail.
                root.AddComponent<RankingGroupRenderer>().detailPrefab = Resources.Load<GameObject>("Template/RankingDetail");
            });
            Prefab("Template/RankingDetail", "UIWidget", "RankingDetailRenderer");
            Player.RegisterPrefab("GameScene/Quest/PointReward", delegate(GameObject root)
            {
                // Score rewards are listed as GiftItem rows.
                ItemList(root.AddComponent<ScoreRewardView>(), "Template/GiftItem");
            });
            // Arguments after the script name come in pairs: the list field, then its item prefab.
            Stage("Card", "CardListPage", "cardList", "Template/CardItem");
            // Stages without pairs get no lists; Parts still fills their GameObject links.
            Stage("CardEquipment", "CardEquipment");
            Stage("CardInfo", "CardInfo", delegate(Component info)
            {
                // The title is a child carrying CardTitle, with its own links filled by Part.
                Component title = Part(info.gameObject, "title", "CardTitle");
                // Part has just filled the title's lckObj and favoriteObj with children, so these
                // buttons call SetLock and SetFavorite on the title.
                Call((GameObject)Get(title, "lckObj"), title, "SetLock");
                Call((GameObject)Get(title, "favoriteObj"), title, "SetFavorite");
                // The profile part brings its own equipment and awaken lists.
                Profile(info.gameObject, "profile");
                // Each button is a child named after the method it calls on the card info script.
                foreach (string method in new string[] { "ShowLeaderSkill", "ShowSkill1", "ShowSkill2", "ShowAwaken", "ShowLuck" })
                {
                    Call(Part(info.gameObject, method, "UIButton").gameObject, info, method);
                }
                int[] groups = { 0, 1, 2, 3, -1 };
                foreach (int group in groups)
                {
                    // Stage ran Parts before this callback, so awaken already exists; the groups
                    // make children Awaken0 to Awaken3 and Awaken-1, the last holding group -1.
                    Set(Part((GameObject)Get(info, "awaken"), "Awaken" + group, "CardAwakenButton"), "group", group);
                }
            });
            Stage("CardTeamMemberBatchSelect", "CardTeamMemberBatchSelectPage", delegate(Component page)
            {
                Set(page, "multiple", true);
                Component confirm = Part(page.gameObject, "confirmButton", "UIButton");
                // Confirm is parsed by name in the game assembly's MessageID type.
                Set(Script(confirm.gameObject, "MessageButton"), "messageId", Enum.Parse(game.GetType("MessageID"), "Confirm"));
                // The confirm button's UIButton is linked as the page's confirmButton.
                Set(page, "confirmButton", confirm);
            }, "cardList", "Template/CardItem", "itemList", "Template/CardPreview");
            Stage("CardTeamMemberSelect", "CardTeamMemberSelect", "cardList", "Template/CardItem");
            Stage("Equipment", "EquipmentPage", "itemList", "Template/EquipmentItem");
            Stage("EventPlayer", "EventPlayer");
            // Script returns null for a null name, so this page is left with only a UIWidget.
            Stage("EventQuestList", null);
            Stage("FirstGacha", "FirstGacha");
            Stage("GachaDrawAnimation", "GachaDrawAnimation");
            Stage("Gallery", null);
            Stage("Gift", "GiftPage");
            Stage("Item", null);
            // Six steps, all showing SetupList; the empty texts become the enum's 0 value, so
            // every step's text is 0.
            Navigated("Setup", "SetupPage", "", "GameScene/Setup/SetupList", "", "", "", "");
            Stage("PointReward", "RankScoreReward");
            Stage("QuestList", null);
            // Random is parsed as the article list's tag; the two names become buttons sending
            // those messages.
            Shop("RandomShop", "Random", "RandomShopRefresh", "RandomShopExpand");
            Stage("SocialPage", "SocialPage");
            Stage("RankingList", "RankingList");
            Player.RegisterPrefab("GameScene/SocialMenu", delegate(GameObject root)
            {
                Script(root, "UIWidget");
                foreach (SocialMenuData.SOCIAL_ACTION action in new SocialMenuData.SOCIAL_ACTION[] { SocialMenuData.SOCIAL_ACTION.FOLLOW_LIST, SocialMenuData.SOCIAL_ACTION.FANS_LIST })
                {
                    // Button names come from the action's enum names, FOLLOW_LIST and FANS_LIST.
                    Button(root, action.ToString(), delegate
                    {
                        // Each foreach pass has its own action, so each button sets its own social
                        // action before switching to the social list.
                        Context.Instance.SocialAction = action;
                        Message.Send(MessageID.SwitchStage, StageID.SocialList);
                    });
                }
            });
            // The list pairs have already filled the indicator and navigator fields, so navigator
            // here is the Template/CardTeam list.
            Stage("CardTeam", "CardTeam", delegate(Component team)
            {
                Set(team, "subTotal", true);
                Component navigator = (Component)Get(team, "navigator");
                Parts(navigator);
                // A separate Indicator child under the navigator, with its own list of indicator
                // items, becomes the navigator's indicator.
                Component indicator = Part(navigator.gameObject, "indicator", "Indicator");
                Set(indicator, "itemList", List(indicator.gameObject, game.GetType("ItemList"), "itemList", "Template/IndicatorItem"));
                Set(navigator, "indicator", indicator);
                // Parts above made prevBtn and nextBtn children of the navigator, and Call wires
                // them here.
                Call((GameObject)Get(navigator, "prevBtn"), navigator, "Prev");
                Call((GameObject)Get(navigator, "nextBtn"), navigator, "Next");
            }, "indicator", "Template/CardTeamIndex", "navigator", "Template/CardTeam");
            Stage("CardAwakenConfirm", "CardAwakenConfirm", delegate(Component page)
            {
                // Five Item parts named itemArray0 to itemArray4 fill itemArray.
                Array(page, "itemArray", "Item", 5);
                // Two separate card profiles, awakenCurrent and awakenTarget, each with their own
                // lists.
                Set(page, "awakenCurrent", Profile(page.gameObject, "awakenCurrent"));
                Set(page, "awakenTarget", Profile(page.gameObject, "awakenTarget"));
            });
            Shop("CommonShop", "CommonShop");
            Shop("SocialShop", "SocialShop");
            Stage("IAPShop", "IAPShopPage", "itemList", "Template/IAPItem");
            Stage("Trophy", "TrophyPage");
            Player.RegisterPrefab("GameScene/RankingReward", delegate(GameObject root)
            {
                Script(root, "UIWidget");
                // Its groups use the same RankingGroup prefab as the quest ranking reward view.
                root.AddComponent<RankingReward>().itemPrefab = Resources.Load<GameObject>("Template/RankingGroup");
            });
            // Two steps, both showing TacticList, with texts Title_Positive and Title_Passive;
            // Switch is the stage's next button text.
            Navigated("Tactic", "TacticStage", "Switch", "GameScene/Tactic/TacticList", "Title_Positive", "Title_Passive");
            Stage("Faith", "FaithPage", delegate(Component page)
            {
                // Four Item parts, mtrlList0 to mtrlList3, fill mtrlList.
                Array(page, "mtrlList", "Item", 4);
                // Part returns a Component, so the bar is cast to set its value to 0.
                UIProgressBar bar = (UIProgressBar)Part(page.gameObject, "progressBar", "UIProgressBar");
                bar.value = 0f;
                Set(page, "progressBar", bar);
            }, "itemList", "Template/FaithItem");
            Stage("EpisodeReplay", "EpisodeReplay");

            Prefab("Common/AwakenInfo", "CardAwakenInfo");
            Prefab("Common/ItemInfo", "MessageBox");
            Prefab("Common/EquipmentInfo3", "MessageBox");
            Prefab("GameScene/Card/LuckInfo", "MessageBox");
            Prefab("GameScene/Setup/EditNameMessageBox", "EditNameMessageBox");
            Prefab("GameScene/Setup/PublishConfirmMessageBox", "PublishConfirmMessageBox");
            Prefab("GameScene/Setup/TutorialMessageBox", "TutorialMessageBox");
            Player.RegisterPrefab("Setting/SystemSetting", delegate(GameObject root)
            {
                SystemSettingMessageBox box = root.AddComponent<SystemSettingMessageBox>();
                // Sound and music are slider children linked into the box.
                box.sound = Child(root, "sound").AddComponent<UISlider>();
                box.music = Child(root, "music").AddComponent<UISlider>();
                // The handlers find the box when the slider changes rather than capturing it.
                EventDelegate.Add(box.sound.onChange, delegate { UnityEngine.Object.FindObjectOfType<SystemSettingMessageBox>().OnSoundValueChange(); });
                EventDelegate.Add(box.music.onChange, delegate { UnityEngine.Object.FindObjectOfType<SystemSettingMessageBox>().OnMusicValueChange(); });
            });
            Player.RegisterPrefab("GameScene/Faith/FaithProduceWindow", delegate(GameObject root)
            {
                FaithProduceWindow window = root.AddComponent<FaithProduceWindow>();
                Array(window, "mtrlList", "Item", 4);
                for (int i = 0; i < window.mtrlList.Length; i++)
                {
                    // Copying i gives each closure its own index, so the buttons send 0 to 3;
                    // capturing i would make every click see 4, its value after the loop.
                    int index = i;
                    EventDelegate.Add(window.mtrlList[i].gameObject.AddComponent<UIButton>().onClick, delegate { Message.Send(MessageID.SelectItem, index); });
                }
                // Increase and Decrease send the same message with +1 and -1.
                Button(root, "Increase", delegate { Message.Send(MessageID.Increase, 1); });
                Button(root, "Decrease", delegate { Message.Send(MessageID.Increase, -1); });
                // The slider is a child started at 0, whose change handler finds the window when
                // it fires.
                window.slider = Child(root, "slider").AddComponent<UISlider>();
                window.slider.value = 0f;
                EventDelegate.Add(window.slider.onChange, delegate { UnityEngine.Object.FindObjectOfType<FaithProduceWindow>().OnSliderValueChange(); });
            });
            Player.RegisterPrefab("GameScene/Tactic/TacticConfirm", delegate(GameObject root)
            {
                // The confirm's five items are named itemArray0 to itemArray4.
                Array(Script(root, "TacticConfirm"), "itemArray", "Item", 5);
            });
            Prefab("GameScene/Tactic/TacticInfo", "TacticInfo");
            Prefab("GameScene/Shop/ArticleInfo", "ArticleInfo");
            Prefab("GameScene/Quest/RescueInfoMessageBox", "MessageBox", "RescueInfoMessageBox");
            Prefab("GameScene/Quest/EventQuestInfoMessageBox", "MessageBox");
            Prefab("GameScene/Challenge/ChallengeRewardMsg", "MessageBox");
            Prefab("GameScene/Crusade/CrusadeSubmitWindow", "MessageBox");
            Player.RegisterPrefab("GameScene/Quest/RescueInfo", delegate(GameObject root)
            {
                Script(root, "UIWidget");
                // The rescue icon is a button whose click finds the RescueInfo script and calls
                // PopInfo.
                root.AddComponent<RescueInfo>().icon = Button(root, "RescueIcon", delegate { UnityEngine.Object.FindObjectOfType<RescueInfo>().PopInfo(); });
            });
            // Both paths get the same builder; its buttons find the RankingInfo script when
            // clicked.
            foreach (string path in new string[] { "GameScene/Quest/RankingInfo", "GameScene/RankReward/RankingInfo" })
            {
                Player.RegisterPrefab(path, delegate(GameObject root)
                {
                    Script(root, "UIWidget");
                    Script(root, "RankingInfo");
                    Button(root, "Ranking", delegate { UnityEngine.Object.FindObjectOfType<RankingInfo>().ShowRanking(); });
                    Button(root, "Reward", delegate { UnityEngine.Object.FindObjectOfType<RankingInfo>().ShowReward(); });
                });
            }
            Prefab("GameScene/Quest/InfinityInfo", "UIWidget");
            Prefab("GameScene/Quest/EventEmptyPrompt", "UIWidget");
            Prefab("GameScene/Quest/EventOverduePrompt", "UIWidget");
            Prefab("GameScene/Challenge/ChallengeRewardButton", "UIWidget");
            Prefab("Template/Item", "UIWidget", "Item");
            Prefab("Template/Unit", "UIWidget", "Unit");

            // Each list's item prefab: its renderer.
            Prefab("Template/GiftItem", "UIWidget", "GiftItemRenderer");
            Prefab("Template/CardItem", "UIWidget", "CardItemRenderer");
            Prefab("Template/CardPreview", "UIWidget");
            Prefab("Template/CardTeamIndex", "UIWidget", "CardTeamItemRenderer");
            Player.RegisterPrefab("Template/CardTeam", delegate(GameObject root)
            {
                Script(root, "UIWidget");
                // Unlike Template/CardTeamIndex, this row's renderer also gets its links as
                // children.
                Parts(Script(root, "CardTeamItemRenderer"));
            });
            Prefab("Template/EquipmentItem", "UIWidget", "EquipmentItemRenderer");
            Prefab("Template/AwakenItem", "UIWidget", "CardAwakenItemRenderer");
            Player.RegisterPrefab("Template/FaithItem", delegate(GameObject root)
            {
                Script(root, "UIWidget");
                Component item = Script(root, "FaithItemRenderer");
                Parts(item);
                // This type is named with its namespace, since Script's lookup needs the qualified
                // name.
                Component icon = Part(root, "icon", "Veltetor.CSAGA.UI.RewardIcon");
                Script(icon.gameObject, "UIWidget");
                Set(item, "icon", icon);
            });
            Player.RegisterPrefab("GameScene/Equipment/EquipSellMessageBox", delegate(GameObject root)
            {
                // The sell box's equipment list is a child named itemList.
                Set(Script(root, "EquipSellMessageBox"), "itemList", List(root, game.GetType("ItemList"), "itemList", "Template/EquipmentItem"));
            });
            Prefab("Template/IAPItem", "UIWidget", "IAPItemRenderer");
            Prefab("Template/Article", "UIWidget", "ArticleItemRenderer");
            Prefab("Template/SetupItem", "UIWidget", "SetupItemRenderer");
            Prefab("Template/TacticItem", "UIWidget", "TacticItemRenderer");
            // Both views list rows through View: an itemList child with ItemList.
            View("GameScene/Setup/SetupList", "SetupList", "Template/SetupItem");
            View("GameScene/Tactic/TacticList", "TacticList", "Template/TacticItem");
            Player.RegisterPrefab("GameScene/Gift/GiftList", delegate(GameObject root)
            {
                // Rows goes straight onto the GiftList script, with no separate itemList child.
                Rows(Script(root, "GiftList"), "Template/GiftItem");
            });
        }

        // The event player, whose name and text show only while an event plays.
        private static void EventPlayer()
        {
            // The name and text labels start inactive.
            Component player = Script(new GameObject("EventPlayer3"), "EventPlayer3");
            Set(player, "nameLabel", Hidden(Child(player.gameObject, "nameLabel")).AddComponent<UILabel>());
            Set(player, "textLabel", Hidden(Child(player.gameObject, "textLabel")).AddComponent<UILabel>());
        }

        // A stage prefab: its class where the code has one, else a blank page. Its links to parts of the page
        // are blank children named after the link; each list given here (field, item prefab) shows its rows with
        // that item prefab; parts sets what else the page's prefab holds.
        private static void Stage(string name, string typeName, params string[] lists)
        {
            // Same as the overload below, with no parts callback.
            Stage(name, typeName, null, lists);
        }

        private static void Stage(string name, string typeName, Action<Component> parts, params string[] lists)
        {
            Player.RegisterPrefab("GameScene/" + name, delegate(GameObject root)
            {
                Script(root, "UIWidget");
                // Script also returns null for a name neither assembly holds, so such a page ends
                // here, the same as a null name.
                Component stage = typeName != null ? Script(root, typeName) : null;
                if (stage == null)
                {
                    return;
                }
                Parts(stage);
                // Lists are read two at a time, field then prefab; a last unpaired entry is
                // skipped. Example: four entries run i = 0 and i = 2.
                for (int i = 0; i + 1 < lists.Length; i += 2)
                {
                    // The list's component type is the declared type of the stage's field, and its
                    // child is named after the field.
                    Set(stage, lists[i], List(root, stage.GetType().GetField(lists[i]).FieldType, lists[i], lists[i + 1]));
                }
                if (parts != null)
                {
                    // The callback runs last, so it can read the children and lists made above.
                    parts(stage);
                }
            });
        }

        // A stage whose navigator shows a view prefab at each step, and the step's text on its icon.
        private static void Navigated(string name, string typeName, string next, string view, params string[] texts)
        {
            Player.RegisterPrefab("GameScene/" + name, delegate(GameObject root)
            {
                Script(root, "UIWidget");
                Component stage = Script(root, typeName);
                // Set skips null but not an empty string, so an empty next sets an empty text.
                Set(stage, "nextButtonText", next);
                // The navigator is a child named navigator, with an icon child of its own carrying
                // ComplexIcon.
                GameObject part = new GameObject("navigator");
                part.transform.parent = root.transform;
                Component navigator = Script(part, "PresetNavigator");
                GameObject iconPart = new GameObject("icon");
                iconPart.transform.parent = part.transform;
                Component icon = Script(iconPart, "ComplexIcon");
                // The element type of the icon's texts array, an enum, is read by reflection to
                // build the ids array.
                Type textType = icon.GetType().GetField("texts").FieldType.GetElementType();
                GameObject[] prefabs = new GameObject[texts.Length];
                System.Array ids = System.Array.CreateInstance(textType, texts.Length);
                for (int i = 0; i < texts.Length; i++)
                {
                    // Every step shows the same view prefab.
                    prefabs[i] = Resources.Load<GameObject>(view);
                    // An empty text stands for the enum's 0; any other must be a member name, or
                    // Enum.Parse throws.
                    ids.SetValue(texts[i].Length > 0 ? Enum.Parse(textType, texts[i]) : Enum.ToObject(textType, 0), i);
                }
                // There is one prefab per text, so the number of texts sets the number of steps.
                Set(navigator, "prefabs", prefabs);
                Set(icon, "texts", ids);
                // One null sprite name per step.
                Set(icon, "sprites", new string[texts.Length]);
                Set(navigator, "icon", icon);
                // The navigator is linked into the stage last, after its prefabs and icon are set.
                Set(stage, "navigator", navigator);
            });
        }

        // A view holding a list of rows.
        private static void View(string path, string typeName, string item)
        {
            Player.RegisterPrefab(path, delegate(GameObject root)
            {
                // The row list is a child named itemList carrying an ItemList script.
                Set(Script(root, typeName), "itemList", List(root, "ItemList", item));
            });
        }

        // A shop page: the articles of one tag, and buttons that send the shop's messages.
        private static void Shop(string name, string tag, params string[] messages)
        {
            Player.RegisterPrefab("GameScene/" + name, delegate(GameObject root)
            {
                Script(root, "UIWidget");
                // The shop page's script has the same name as its stage.
                Component stage = Script(root, name);
                // Articles come from Template/Article rows in an ArticleList.
                Component list = List(root, "ArticleList", "Template/Article");
                // The tag text is parsed in the declared enum type of the list's tag field.
                Set(list, "tag", Enum.Parse(list.GetType().GetField("tag").FieldType, tag));
                Set(stage, "itemList", list);
                foreach (string message in messages)
                {
                    GameObject button = new GameObject(message);
                    button.transform.parent = root.transform;
                    Script(button, "UIButton");
                    Component sender = Script(button, "MessageButton");
                    // Each message name must be a member of the messageId field's enum; the button
                    // object is named after it.
                    Set(sender, "messageId", Enum.Parse(sender.GetType().GetField("messageId").FieldType, message));
                }
            });
        }

        private static Component List(GameObject root, string typeName, string item)
        {
            // Always named itemList, unlike the overload below, which takes the name.
            GameObject rows = new GameObject("itemList");
            rows.transform.parent = root.transform;
            // Rows then sets the prefab and, where the class has those fields, viewCount and a
            // scroll view.
            return Rows(Script(rows, typeName), item);
        }

        private static Component Part(GameObject parent, string name, string typeName)
        {
            GameObject part = new GameObject(name);
            part.transform.parent = parent.transform;
            // The type must be found: a null script from Script would fail in Parts.
            Component script = Script(part, typeName);
            Parts(script);
            return script;
        }

        private static Component List(GameObject parent, Type type, string name, string item)
        {
            GameObject rows = new GameObject(name);
            rows.transform.parent = parent.transform;
            // AddComponent with a Type lets the caller pick the list class from a field's declared
            // type.
            return Rows(rows.AddComponent(type), item);
        }

        // A row of parts of one kind (an array link), named after the link and their place.
        private static void Array(Component owner, string field, string typeName, int count)
        {
            // Only the game assembly is searched here, unlike Script.
            Type type = game.GetType(typeName);
            System.Array parts = System.Array.CreateInstance(type, count);
            for (int i = 0; i < count; i++)
            {
                // Parts are named after the field and index: field mtrlList with count 4 gives
                // mtrlList0 to mtrlList3.
                parts.SetValue(Part(owner.gameObject, field + i, typeName), i);
            }
            // The array is set only after every part exists.
            Set(owner, field, parts);
        }

        // A button whose click calls a method of the part it belongs to.
        private static void Call(GameObject button, Component target, string method)
        {
            Component message = Script(button, "UIButtonMessage");
            // The target's object and the method name as text are what the button message holds.
            Set(message, "target", target.gameObject);
            Set(message, "functionName", method);
        }

        // A card's profile with its equipment and awaken lists.
        private static Component Profile(GameObject parent, string name)
        {
            Component profile = Part(parent, name, "CardProfile");
            // Both lists use the game assembly's ItemList class, as children named equipments and
            // awakens.
            Set(profile, "equipments", List(profile.gameObject, game.GetType("ItemList"), "equipments", "Template/EquipmentItem"));
            Set(profile, "awakens", List(profile.gameObject, game.GetType("ItemList"), "awakens", "Template/AwakenItem"));
            return profile;
        }

        // A list's rows: its item prefab, the rows a page shows, and the scroll view (with its panel) that moves them.
        private static Component Rows(Component list, string item)
        {
            // Set ignores a prefab that loads as null.
            Set(list, "prefab", Resources.Load<GameObject>(item));
            // viewCount is set to 10 only on list classes that declare that field.
            if (list.GetType().GetField("viewCount") != null)
            {
                Set(list, "viewCount", 10);
            }
            // List classes without a scrollView field get no scroll view object.
            if (list.GetType().GetField("scrollView") == null)
            {
                return list;
            }
            // The scroll view is a child of the list's own object.
            GameObject view = new GameObject("scrollView");
            view.transform.parent = list.transform;
            // The UIPanel goes on before the UIScrollView, on the same child.
            Script(view, "UIPanel");
            Set(list, "scrollView", Script(view, "UIScrollView"));
            return list;
        }

        private static void Prefab(string path, params string[] typeNames)
        {
            Player.RegisterPrefab(path, delegate(GameObject root)
            {
                // Scripts are added in the order given; a name Script cannot find adds nothing.
                foreach (string typeName in typeNames)
                {
                    Script(root, typeName);
                }
            });
        }

        // One button per stage, each a SwitchStage with its StageID; the shop's buttons (random shop, card space,
        // talk points) ask the shop.
        private static void Buttons(GameObject root, string[] stages)
        {
            foreach (string stage in stages)
            {
                GameObject button = new GameObject(stage);
                button.transform.parent = root.transform;
                Script(button, "UIButton");
                // Each button shows its stage name as its label text.
                Set(Script(button, "UILabel"), "text", stage);
                // Example: RandomShop is in ShopMessages and gets a MessageButton, while Card gets
                // a SwitchStage.
                Component switcher = Script(button, System.Array.IndexOf(ShopMessages, stage) >= 0 ? "MessageButton" : "SwitchStage");
                FieldInfo field = switcher.GetType().GetFields()[0];
                // The stage name is parsed into the type of the script's first public field, so it
                // must be a member of that enum.
                field.SetValue(switcher, Enum.Parse(field.FieldType, stage));
            }
        }

        // The parts a script links to: a blank child named after each link.
        private static void Parts(Component owner)
        {
            foreach (FieldInfo field in owner.GetType().GetFields())
            {
                // Only unset GameObject fields whose name does not end in refab, so prefab, Prefab
                // and nodePrefab are left for loaded prefabs; links set before Parts runs are
                // kept.
                if (field.FieldType == typeof(GameObject) && !field.Name.EndsWith("refab") && field.GetValue(owner) == null)
                {
                    field.SetValue(owner, Child(owner.gameObject, field.Name));
                }
            }
        }

        // A script's list (its itemList link) with that item prefab.
        private static void ItemList(Component owner, string item)
        {
            // Always a new child named itemList with an ItemList script, linked into the owner's
            // itemList field.
            Set(owner, "itemList", Rows(Script(Child(owner.gameObject, "itemList"), "ItemList"), item));
        }

        // A page's view navigator: one view prefab for each of the page's view numbers, and its icon for each.
        private static PresetNavigator Navigator(GameObject root, string field, params string[] names)
        {
            // The navigator is a child named after the page's field.
            PresetNavigator navigator = Child(root, field).AddComponent<PresetNavigator>();
            navigator.prefabs = new GameObject[names.Length];
            for (int i = 0; i < names.Length; i++)
            {
                navigator.prefabs[i] = Resources.Load<GameObject>("GameScene/" + names[i]);
            }
            navigator.icon = Child(navigator.gameObject, "icon").AddComponent<ComplexIcon>();
            // Sprites and texts get one slot per view, left at null and at the enum's default.
            navigator.icon.sprites = new string[names.Length];
            navigator.icon.texts = new SystemTextID[names.Length];
            return navigator;
        }

        // A quest view: the view and the list it makes, whose rows are quest items.
        private static void QuestList(string name, string typeName, bool isEvent)
        {
            Player.RegisterPrefab("GameScene/Quest/" + name, delegate(GameObject root)
            {
                // Example: SubQuest makes GameScene/Quest/SubQuest, whose QuestListView loads
                // GameScene/Quest/SubQuestList.
                Set(Script(root, "QuestListView"), "prefab", Resources.Load<GameObject>("GameScene/Quest/" + name + "List"));
            });
            Player.RegisterPrefab("GameScene/Quest/" + name + "List", delegate(GameObject root)
            {
                Component list = Script(root, typeName);
                ItemList(list, "GameScene/Quest/QuestItem");
                // Only list scripts that are a QuestItemList get the event flag and a ranking
                // loader.
                QuestItemList quests = list as QuestItemList;
                if (quests != null)
                {
                    // isEventQuestList takes the flag passed to QuestList; the ranking loader is a
                    // child of the list's root with auto off.
                    quests.isEventQuestList = isEvent;
                    quests.rankingInfo = Child(root, "rankingInfo").AddComponent<RankingInfoLoader>();
                    quests.rankingInfo.auto = false;
                }
            });
        }

        private static GameObject Child(GameObject parent, string name)
        {
            // Every call makes a new object, even when the parent already has a child of that
            // name.
            GameObject child = new GameObject(name);
            child.transform.parent = parent.transform;
            return child;
        }

        // A button that sends its message.
        private static void MessageButton(GameObject parent, MessageID id)
        {
            // The button object is named after the message it sends.
            GameObject button = Child(parent, id.ToString());
            button.AddComponent<UIButton>();
            button.AddComponent<MessageButton>().messageId = id;
        }

        private static GameObject Hidden(GameObject go)
        {
            go.SetActive(false);
            // Returns the same object so calls can be chained.
            return go;
        }

        // A button whose click does what the prefab's button calls.
        private static GameObject Button(GameObject parent, string name, EventDelegate.Callback onClick)
        {
            GameObject button = Child(parent, name);
            EventDelegate.Add(button.AddComponent<UIButton>().onClick, onClick);
            return button;
        }

        // A toggle of the battle settings whose click sends its message with 1 when the option is then on, else 0.
        private static UIToggle Toggle(GameObject parent, string name, MessageID id, bool enables)
        {
            GameObject go = Child(parent, name);
            UIToggle toggle = go.AddComponent<UIToggle>();
            // When clicked, the toggle is read back from the box's field of the same name, so name
            // must match a field. Example: enableAuto on with enables true sends 1; disableAuto on
            // with enables false sends 0.
            EventDelegate.Add(go.AddComponent<UIButton>().onClick, delegate { Message.Send(id, ((UIToggle)Get(UnityEngine.Object.FindObjectOfType<BattleSettingMessageBox>(), name)).value == enables ? 1 : 0); });
            return toggle;
        }

        private static Component Script(GameObject go, string typeName)
        {
            // Assembly.GetType takes namespace-qualified names, so short names match only types
            // outside any namespace; a name found in neither assembly gives null.
            Type type = game.GetType(typeName) ?? typeof(UIWidget).Assembly.GetType(typeName);
            return type != null ? go.AddComponent(type) : null;
        }

        private static object Get(Component owner, string field)
        {
            // The field must exist; otherwise GetField returns null and the call throws.
            return owner.GetType().GetField(field).GetValue(owner);
        }

        private static void Set(Component owner, string field, object value)
        {
            // A null owner or value makes this a no-op; a missing field name still throws.
            if (owner != null && value != null)
            {
                owner.GetType().GetField(field).SetValue(owner, value);
            }
        }
    }
}
