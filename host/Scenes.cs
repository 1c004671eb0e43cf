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
            Stage("Card", "CardListPage", "cardList", "Template/CardItem");
            Stage("CardEquipment", "CardEquipment");
            Stage("CardInfo", "CardInfo", delegate(Component info)
            {
                Component title = Part(info.gameObject, "title", "CardTitle");
                Call((GameObject)Get(title, "lckObj"), title, "SetLock");
                Call((GameObject)Get(title, "favoriteObj"), title, "SetFavorite");
                Profile(info.gameObject, "profile");
                foreach (string method in new string[] { "ShowLeaderSkill", "ShowSkill1", "ShowSkill2", "ShowAwaken", "ShowLuck" })
                {
                    Call(Part(info.gameObject, method, "UIButton").gameObject, info, method);
                }
                int[] groups = { 0, 1, 2, 3, -1 };
                foreach (int group in groups)
                {
                    Set(Part((GameObject)Get(info, "awaken"), "Awaken" + group, "CardAwakenButton"), "group", group);
                }
            });
            Stage("CardTeamMemberBatchSelect", "CardTeamMemberBatchSelectPage", delegate(Component page)
            {
                Set(page, "multiple", true);
                Component confirm = Part(page.gameObject, "confirmButton", "UIButton");
                Set(Script(confirm.gameObject, "MessageButton"), "messageId", Enum.Parse(game.GetType("MessageID"), "Confirm"));
                Set(page, "confirmButton", confirm);
            }, "cardList", "Template/CardItem", "itemList", "Template/CardPreview");
            Stage("CardTeamMemberSelect", "CardTeamMemberSelect", "cardList", "Template/CardItem");
            Stage("Equipment", "EquipmentPage", "itemList", "Template/EquipmentItem");
            Stage("EventPlayer", "EventPlayer");
            Stage("EventQuestList", null);
            Stage("FirstGacha", "FirstGacha");
            Stage("GachaDrawAnimation", "GachaDrawAnimation");
            Stage("Gallery", null);
            Stage("Gift", "Gift");
            Stage("Item", null);
            Stage("Setup", "SetupPage");
            Stage("PVP", "PVPPage");
            Stage("PointReward", "RankScoreReward");
            Stage("Quest", "QuestPage");
            Stage("QuestList", null);
            Stage("QuestSettlement", "QuestSettlement");
            Stage("RandomShop", null);
            Stage("SocialPage", "SocialPage");
            Stage("RankingList", "RankingList");
            Stage("SocialMenu", null);
            Stage("QuestNavigator", "QuestNavigator");
            Stage("CardTeam", "CardTeam", delegate(Component team)
            {
                Set(team, "subTotal", true);
                Component navigator = (Component)Get(team, "navigator");
                Links(navigator);
                Component indicator = Part(navigator.gameObject, "indicator", "Indicator");
                Set(indicator, "itemList", List(indicator.gameObject, game.GetType("ItemList"), "itemList", "Template/IndicatorItem"));
                Set(navigator, "indicator", indicator);
                Call((GameObject)Get(navigator, "prevBtn"), navigator, "Prev");
                Call((GameObject)Get(navigator, "nextBtn"), navigator, "Next");
            }, "indicator", "Template/CardTeamIndex", "navigator", "Template/CardTeam");
            Stage("CardAwakenConfirm", "CardAwakenConfirm", delegate(Component page)
            {
                Array(page, "itemArray", "Item", 5);
                Set(page, "awakenCurrent", Profile(page.gameObject, "awakenCurrent"));
                Set(page, "awakenTarget", Profile(page.gameObject, "awakenTarget"));
            });
            Stage("CommonShop", "CommonShop");
            Stage("SocialShop", "SocialShop");
            Stage("IAPShop", "IAPShopPage", "itemList", "Template/IAPItem");
            Stage("Trophy", "TrophyPage");
            Stage("RankingReward", "RankingReward");
            Stage("Tactic", "TacticStage");
            Stage("Faith", "FaithPage", delegate(Component page)
            {
                Array(page, "mtrlList", "Item", 4);
            }, "itemList", "Template/FaithItem");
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
            Prefab("Template/CardItem", "UIWidget", "CardItemRenderer");
            Prefab("Template/CardPreview", "UIWidget");
            Prefab("Template/IndicatorItem", "UIWidget", "IndicatorItem");
            Prefab("Template/CardTeamIndex", "UIWidget", "CardTeamItemRenderer");
            Player.RegisterPrefab("Template/CardTeam", delegate(GameObject root)
            {
                Script(root, "UIWidget");
                Links(Script(root, "CardTeamItemRenderer"));
            });
            Prefab("Template/EquipmentItem", "UIWidget", "EquipmentItemRenderer");
            Prefab("Template/AwakenItem", "UIWidget", "CardAwakenItemRenderer");
            Player.RegisterPrefab("Template/FaithItem", delegate(GameObject root)
            {
                Script(root, "UIWidget");
                Component item = Script(root, "FaithItemRenderer");
                Links(item);
                Component icon = Part(root, "icon", "Veltetor.CSAGA.UI.RewardIcon");
                Script(icon.gameObject, "UIWidget");
                Set(item, "icon", icon);
            });
            Player.RegisterPrefab("GameScene/Equipment/EquipSellMessageBox", delegate(GameObject root)
            {
                Set(Script(root, "EquipSellMessageBox"), "itemList", List(root, game.GetType("ItemList"), "itemList", "Template/EquipmentItem"));
            });
            Prefab("Template/IAPItem", "UIWidget", "IAPItemRenderer");
            Player.RegisterPrefab("GameScene/Gift/GiftList", delegate(GameObject root)
            {
                Rows(Script(root, "GiftList"), "Template/GiftItem");
            });
        }

        // A stage prefab: its class where the code has one, else a blank page. Its links to parts of the page
        // are blank children named after the link; each list given here (field, item prefab) shows its rows with
        // that item prefab; parts sets what else the page's prefab holds.
        private static void Stage(string name, string typeName, params string[] lists)
        {
            Stage(name, typeName, null, lists);
        }

        private static void Stage(string name, string typeName, Action<Component> parts, params string[] lists)
        {
            Player.RegisterPrefab("GameScene/" + name, delegate(GameObject root)
            {
                Script(root, "UIWidget");
                Component stage = typeName != null ? Script(root, typeName) : null;
                if (stage == null)
                {
                    return;
                }
                Links(stage);
                for (int i = 0; i + 1 < lists.Length; i += 2)
                {
                    Set(stage, lists[i], List(root, stage.GetType().GetField(lists[i]).FieldType, lists[i], lists[i + 1]));
                }
                if (parts != null)
                {
                    parts(stage);
                }
            });
        }

        // The links of a part to its GameObjects: blank children named after the link.
        private static void Links(Component owner)
        {
            foreach (FieldInfo field in owner.GetType().GetFields())
            {
                if (field.FieldType == typeof(GameObject) && !field.Name.EndsWith("refab") && field.GetValue(owner) == null)
                {
                    GameObject part = new GameObject(field.Name);
                    part.transform.parent = owner.transform;
                    field.SetValue(owner, part);
                }
            }
        }

        private static Component Part(GameObject parent, string name, string typeName)
        {
            GameObject part = new GameObject(name);
            part.transform.parent = parent.transform;
            Component script = Script(part, typeName);
            Links(script);
            return script;
        }

        private static Component List(GameObject parent, Type type, string name, string item)
        {
            GameObject rows = new GameObject(name);
            rows.transform.parent = parent.transform;
            Component list = rows.AddComponent(type);
            Set(list, "viewCount", 10);
            return Rows(list, item);
        }

        // A row of parts of one kind (an array link), named after the link and their place.
        private static void Array(Component owner, string field, string typeName, int count)
        {
            Type type = game.GetType(typeName);
            System.Array parts = System.Array.CreateInstance(type, count);
            for (int i = 0; i < count; i++)
            {
                parts.SetValue(Part(owner.gameObject, field + i, typeName), i);
            }
            Set(owner, field, parts);
        }

        // A button whose click calls a method of the part it belongs to.
        private static void Call(GameObject button, Component target, string method)
        {
            Component message = Script(button, "UIButtonMessage");
            Set(message, "target", target.gameObject);
            Set(message, "functionName", method);
        }

        // A card's profile with its equipment and awaken lists.
        private static Component Profile(GameObject parent, string name)
        {
            Component profile = Part(parent, name, "CardProfile");
            Set(profile, "equipments", List(profile.gameObject, game.GetType("ItemList"), "equipments", "Template/EquipmentItem"));
            Set(profile, "awakens", List(profile.gameObject, game.GetType("ItemList"), "awakens", "Template/AwakenItem"));
            return profile;
        }

        // A list's rows: its item prefab, and the scroll view (with its panel) that moves them.
        private static Component Rows(Component list, string item)
        {
            Set(list, "prefab", Resources.Load<GameObject>(item));
            if (list.GetType().GetField("scrollView") == null)
            {
                return list;
            }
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

        // One button per stage, each a SwitchStage with its StageID.
        private static void Buttons(GameObject root, string[] stages)
        {
            foreach (string stage in stages)
            {
                GameObject button = new GameObject(stage);
                button.transform.parent = root.transform;
                Script(button, "UIButton");
                Set(Script(button, "UILabel"), "text", stage);
                Component switcher = Script(button, "SwitchStage");
                Set(switcher, "stageId", Enum.Parse(switcher.GetType().GetField("stageId").FieldType, stage));
            }
        }

        private static Component Script(GameObject go, string typeName)
        {
            Type type = game.GetType(typeName) ?? typeof(UIWidget).Assembly.GetType(typeName);
            return type != null ? go.AddComponent(type) : null;
        }

        private static object Get(Component owner, string field)
        {
            return owner.GetType().GetField(field).GetValue(owner);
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
