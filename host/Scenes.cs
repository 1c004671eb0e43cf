// The host's scene and prefab table: which scripts each scene object and prefab carries.
using System;
using System.Reflection;
using UnityEngine;

namespace Host
{
    public static class Scenes
    {
        private static readonly Assembly game = Assembly.Load("Game");

        private static readonly string[] MenuStages = { "Home", "QuestNavigator", "CardTeam", "Card", "CommonShop", "SocialShop", "IAPShop", "Gift", "Others" };
        private static readonly string[] HomeStages = { "QuestNavigator", "PVP", "CardTeam", "Card", "Equipment", "CommonShop", "RandomShop", "SocialShop", "IAPShop", "Gift", "Trophy", "Faith", "Tactic", "SocialList", "Gallery", "Item", "Others" };

        public static void Register()
        {
            Player.RegisterScene(0, "StartScene", delegate
            {
                Script(new GameObject("AppStartup"), "AppStartup");
            });
            Player.RegisterScene(1, "PreloadScene", delegate
            {
                GameObject essentials = new GameObject("Essentials");
                Component holder = Script(essentials, "Essentials");
                foreach (string manager in new string[] { "StageManager", "UIManager", "ResourceManager", "PatchManager", "SoundManager" })
                {
                    Script(essentials, manager);
                }
                Set(holder, "sceneTranslation", Resources.Load<GameObject>("Common/SceneTransition"));
                Set(holder, "loading", Resources.Load<GameObject>("Common/Loading"));
                Component preload = Script(new GameObject("Preload"), "Preload");
                Set(preload, "title", Script(new GameObject("Title"), "Title"));
            });
            Player.RegisterScene(2, "GameScene", delegate
            {
                Script(new GameObject("Report"), "Report");
                Script(new GameObject("EventPlayer3"), "EventPlayer3");
            });
            Player.RegisterScene(3, "QuestScene", delegate
            {
                Script(new GameObject("Report"), "Report");
                Script(new GameObject("EventPlayer3"), "EventPlayer3");
                Script(new GameObject("Quest"), "Quest");
                Script(new GameObject("Game"), "Game");
                Script(new GameObject("FightPlayManager"), "FightPlayManager");
                Script(new GameObject("QuestTray"), "QuestTray");
            });

            Prefab("Common/MessageBox", "MessageBox");
            Prefab("Common/ReportMessageBox", "MessageBox");
            Prefab("PreloadScene/UserTreaty", "MessageBox");
            Prefab("PreloadScene/CreatePlayerMessageBox", "CreatePlayerMessageBox");
            Prefab("Common/Connecting", "UIWidget");
            Prefab("Common/Loading", "UIWidget");
            Prefab("Common/SceneTransition", "UIWidget", "SceneTransition");
            Prefab("Common/DownloadProgress", "DownloadProgress");
            Prefab("Common/Headline", "Headline");
            Player.RegisterPrefab("Common/Menu", delegate(GameObject root)
            {
                Buttons(root, MenuStages);
            });

            Player.RegisterPrefab("GameScene/Home", delegate(GameObject root)
            {
                Script(root, "UIWidget");
                Buttons(root, HomeStages);
            });
            Stage("Card", null);
            Stage("CardEquipment", "CardEquipment");
            Stage("CardInfo", "CardInfo");
            Stage("CardTeamMemberBatchSelect", "CardTeamMemberBatchSelectPage");
            Stage("CardTeamMemberSelect", null);
            Stage("Equipment", "Equipment");
            Stage("EventPlayer", "EventPlayer");
            Stage("EventQuestList", null);
            Stage("FirstGacha", "FirstGacha");
            Stage("GachaDrawAnimation", "GachaDrawAnimation");
            Stage("Gallery", null);
            Stage("Gift", "GiftPage");
            Stage("Item", null);
            Navigated("Setup", "SetupPage", "GameScene/Setup/SetupList", "", "", "", "");
            Stage("PVP", "PVPPage");
            Stage("PointReward", "RankScoreReward");
            Stage("Quest", "QuestPage");
            Stage("QuestList", null);
            Stage("QuestSettlement", "QuestSettlement");
            Shop("RandomShop", "Random", "RandomShopRefresh", "RandomShopExpand");
            Stage("SocialPage", "SocialPage");
            Stage("RankingList", "RankingList");
            Stage("SocialMenu", null);
            Stage("QuestNavigator", "QuestNavigator");
            Stage("CardTeam", "CardTeam");
            Stage("CardAwakenConfirm", "CardAwakenConfirm");
            Shop("CommonShop", "CommonShop");
            Shop("SocialShop", "SocialShop");
            Stage("IAPShop", "IAPShopPage", "itemList", "Template/IAPItem");
            Stage("Trophy", "TrophyPage");
            Stage("RankingReward", "RankingReward");
            Navigated("Tactic", "TacticStage", "GameScene/Tactic/TacticList", "Title_Positive", "Title_Passive");
            Stage("Faith", "FaithPage");
            Stage("EpisodeReplay", "EpisodeReplay");

            Prefab("Common/AwakenInfo", "CardAwakenInfo");
            Prefab("Common/ItemInfo", "MessageBox");
            Prefab("Common/EquipmentInfo3", "MessageBox");
            Prefab("GameScene/Card/LuckInfo", "MessageBox");
            Prefab("GameScene/Setup/EditNameMessageBox", "EditNameMessageBox");
            Prefab("GameScene/Setup/PublishConfirmMessageBox", "PublishConfirmMessageBox");
            Prefab("GameScene/Setup/TutorialMessageBox", "TutorialMessageBox");
            Prefab("Setting/SystemSetting", "SystemSettingMessageBox");
            Prefab("GameScene/Faith/FaithProduceWindow", "FaithProduceWindow");
            Prefab("GameScene/Tactic/TacticConfirm", "TacticConfirm");
            Prefab("GameScene/Tactic/TacticInfo", "TacticInfo");
            Prefab("GameScene/Shop/ArticleInfo", "ArticleInfo");
            Prefab("GameScene/Quest/QuestDrop", "MessageBox", "QuestDrop");
            Prefab("GameScene/Quest/RescueInfoMessageBox", "MessageBox", "RescueInfoMessageBox");
            Prefab("GameScene/Quest/EventQuestInfoMessageBox", "MessageBox");
            Prefab("GameScene/Challenge/ChallengeRewardMsg", "MessageBox");
            Prefab("GameScene/Crusade/CrusadeSubmitWindow", "MessageBox");
            Prefab("GameScene/Quest/RescueInfo", "UIWidget", "RescueInfo");
            Prefab("GameScene/Quest/RankingInfo", "UIWidget", "RankingInfo");
            Prefab("GameScene/RankReward/RankingInfo", "UIWidget", "RankingInfo");
            Prefab("GameScene/Quest/InfinityInfo", "UIWidget");
            Prefab("GameScene/Quest/EventEmptyPrompt", "UIWidget");
            Prefab("GameScene/Quest/EventOverduePrompt", "UIWidget");
            Prefab("GameScene/Challenge/ChallengeRewardButton", "UIWidget");
            Prefab("Template/Item", "UIWidget", "Item");
            Prefab("Template/Unit", "UIWidget", "Unit");
            Prefab("GameScene/Card/Unit", "UIWidget", "Unit");

            // Each list's item prefab: its renderer.
            Prefab("Template/GiftItem", "UIWidget", "GiftItemRenderer");
            Prefab("Template/IAPItem", "UIWidget", "IAPItemRenderer");
            Prefab("Template/Article", "UIWidget", "ArticleItemRenderer");
            Prefab("Template/SetupItem", "UIWidget", "SetupItemRenderer");
            Prefab("Template/TacticItem", "UIWidget", "TacticItemRenderer");
            View("GameScene/Setup/SetupList", "SetupList", "Template/SetupItem");
            View("GameScene/Tactic/TacticList", "TacticList", "Template/TacticItem");
            Player.RegisterPrefab("GameScene/Gift/GiftList", delegate(GameObject root)
            {
                Rows(Script(root, "GiftList"), "Template/GiftItem");
            });
        }

        // A stage prefab: its class where the code has one, else a blank page. Its links to parts of the page
        // are blank children named after the link; a list given here shows its rows with that item prefab.
        private static void Stage(string name, string typeName, string list = null, string item = null)
        {
            Player.RegisterPrefab("GameScene/" + name, delegate(GameObject root)
            {
                Script(root, "UIWidget");
                Component stage = typeName != null ? Script(root, typeName) : null;
                if (stage == null)
                {
                    return;
                }
                foreach (FieldInfo field in stage.GetType().GetFields())
                {
                    if (field.FieldType == typeof(GameObject) && !field.Name.EndsWith("refab"))
                    {
                        GameObject part = new GameObject(field.Name);
                        part.transform.parent = root.transform;
                        field.SetValue(stage, part);
                    }
                }
                if (list != null)
                {
                    GameObject rows = new GameObject(list);
                    rows.transform.parent = root.transform;
                    Set(stage, list, Rows(Script(rows, "ItemList"), item));
                }
            });
        }

        // A stage whose navigator shows a view prefab at each step, and the step's text on its icon.
        private static void Navigated(string name, string typeName, string view, params string[] texts)
        {
            Player.RegisterPrefab("GameScene/" + name, delegate(GameObject root)
            {
                Script(root, "UIWidget");
                Component stage = Script(root, typeName);
                GameObject part = new GameObject("navigator");
                part.transform.parent = root.transform;
                Component navigator = Script(part, "PresetNavigator");
                GameObject iconPart = new GameObject("icon");
                iconPart.transform.parent = part.transform;
                Component icon = Script(iconPart, "ComplexIcon");
                Type textType = icon.GetType().GetField("texts").FieldType.GetElementType();
                GameObject[] prefabs = new GameObject[texts.Length];
                Array ids = Array.CreateInstance(textType, texts.Length);
                for (int i = 0; i < texts.Length; i++)
                {
                    prefabs[i] = Resources.Load<GameObject>(view);
                    ids.SetValue(texts[i].Length > 0 ? Enum.Parse(textType, texts[i]) : Enum.ToObject(textType, 0), i);
                }
                Set(navigator, "prefabs", prefabs);
                Set(icon, "texts", ids);
                Set(icon, "sprites", new string[texts.Length]);
                Set(navigator, "icon", icon);
                Set(stage, "navigator", navigator);
            });
        }

        // A view holding a list of rows.
        private static void View(string path, string typeName, string item)
        {
            Player.RegisterPrefab(path, delegate(GameObject root)
            {
                Set(Script(root, typeName), "itemList", List(root, "ItemList", item));
            });
        }

        // A shop page: the articles of one tag, and buttons that send the shop's messages.
        private static void Shop(string name, string tag, params string[] messages)
        {
            Player.RegisterPrefab("GameScene/" + name, delegate(GameObject root)
            {
                Script(root, "UIWidget");
                Component stage = Script(root, name == "SocialShop" ? name : "CommonShop");
                Component list = List(root, "ArticleList", "Template/Article");
                Set(list, "tag", Enum.Parse(list.GetType().GetField("tag").FieldType, tag));
                Set(stage, "itemList", list);
                foreach (string message in messages)
                {
                    GameObject button = new GameObject(message);
                    button.transform.parent = root.transform;
                    Script(button, "UIButton");
                    Component sender = Script(button, "MessageButton");
                    Set(sender, "messageId", Enum.Parse(sender.GetType().GetField("messageId").FieldType, message));
                }
            });
        }

        private static Component List(GameObject root, string typeName, string item)
        {
            GameObject rows = new GameObject("itemList");
            rows.transform.parent = root.transform;
            return Rows(Script(rows, typeName), item);
        }

        // A list's rows: its item prefab, the rows a page shows, and the scroll view (with its panel) that moves them.
        private static Component Rows(Component list, string item)
        {
            Set(list, "prefab", Resources.Load<GameObject>(item));
            Set(list, "viewCount", 8);
            GameObject view = new GameObject("scrollView");
            view.transform.parent = list.transform;
            Script(view, "UIPanel");
            Set(list, "scrollView", Script(view, "UIScrollView"));
            return list;
        }

        private static void Prefab(string path, params string[] typeNames)
        {
            Player.RegisterPrefab(path, delegate(GameObject root)
            {
                foreach (string typeName in typeNames)
                {
                    Script(root, typeName);
                }
            });
        }

        // One button per stage, each a SwitchStage with its StageID; the random shop's button asks the shop.
        private static void Buttons(GameObject root, string[] stages)
        {
            foreach (string stage in stages)
            {
                GameObject button = new GameObject(stage);
                button.transform.parent = root.transform;
                Script(button, "UIButton");
                Set(Script(button, "UILabel"), "text", stage);
                Component switcher = Script(button, stage == "RandomShop" ? "MessageButton" : "SwitchStage");
                FieldInfo field = switcher.GetType().GetFields()[0];
                field.SetValue(switcher, Enum.Parse(field.FieldType, stage));
            }
        }

        private static Component Script(GameObject go, string typeName)
        {
            Type type = game.GetType(typeName) ?? typeof(UIWidget).Assembly.GetType(typeName);
            return type != null ? go.AddComponent(type) : null;
        }

        private static void Set(Component owner, string field, object value)
        {
            if (owner != null && value != null)
            {
                owner.GetType().GetField(field).SetValue(owner, value);
            }
        }
    }
}
