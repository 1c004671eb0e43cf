/*
 * Loads all constant data at once and exposes it through the static Instance. Load first creates
 * each Table<T> property by reflection and fills it from a file named after the property. It then
 * applies Scalar.txt entries to the single-value properties, or to fields of nested objects such
 * as CardSpaceCalc. Next it reads Variable.txt into a float map keyed by VariableID, and finally
 * system and error texts into id maps. Instance is assigned only after every step succeeds, so a
 * Load that throws leaves the previous Instance in place. The getters fall back to 0, an empty
 * string or the error code's name when an id is absent.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace Veltetor.CSAGA.ConstData
{
    /// <summary>
    /// Filled from Scalar.txt through dotted names such as CardSpaceCalc.Base, which SetScalar
    /// resolves to these public fields.
    /// </summary>
    public class PurchaseCalc
    {
        public int Base;
        public int Add;
        public int Limit;
        public int Cost;

        public PurchaseCalc() { }

        public int Count(int purchaseCount)
        {
            // Grows by Add for each earlier purchase and stops at Limit. With Base 50, Add 5 and
            // Limit 100, a purchaseCount of 3 gives 65, and 20 gives 150, which is capped to 100.
            return Math.Min(Base + Add * purchaseCount, Limit);
        }
    }

    public class Tables
    {
        /// <summary>
        /// Row shape shared by SystemText.txt and ErrorText.txt, where the id comes from the
        /// inherited n_ID.
        /// </summary>
        private class Text : ConstDataObject
        {
            public string s_TEXT;
        }

        /// <summary>
        /// Row shape for Scalar.txt. The value stays a string until SetScalar knows the target
        /// member's type.
        /// </summary>
        private class Scalar
        {
            public string s_NAME;
            public string s_VALUE;
        }

        /// <summary>
        /// Row shape for Variable.txt. s_NAME must be a VariableID member name, and f_VALUE is read
        /// as a float.
        /// </summary>
        private class Variable
        {
            public string s_NAME;
            public float f_VALUE;
        }

        /// <summary>
        /// Null until the first Load succeeds, and set only at the end of Load.
        /// </summary>
        public static Tables Instance { get; private set; }

        /// <summary>
        /// The three maps start empty, so a Tables built directly without Load answers every lookup
        /// with its fallback value.
        /// </summary>
        private Dictionary<int, string> systemTexts = new Dictionary<int, string>();
        private Dictionary<int, string> errorTexts = new Dictionary<int, string>();
        private Dictionary<VariableID, float> variables = new Dictionary<VariableID, float>();

        public Tables()
        {
            // Both objects must exist before Load applies scalars. SetScalar reads, for example,
            // CardSpaceCalc from the name CardSpaceCalc.Base and then sets Base on it, and a null
            // here would throw a NullReferenceException.
            CardSpaceCalc = new PurchaseCalc();
            RandomShopSlotCalc = new PurchaseCalc();
        }

        /// <summary>
        /// Each public Table&lt;T&gt; property is loaded from the file named after the property,
        /// not after the row type: Card reads Card.txt into CardData rows. Adding such a property
        /// therefore adds a file that must exist, since a missing one makes Load throw.
        /// </summary>
        public Table<Awaken> Awaken { get; private set; }
        public Table<AwakenText> AwakenText { get; private set; }
        public Table<CardData> Card { get; private set; }
        public Table<CardBalance> CardBalance { get; private set; }
        public Table<CardText> CardText { get; private set; }
        public Table<Challenge> Challenge { get; private set; }
        public Table<CoMission> CoMission { get; private set; }
        public Table<Drop> Drop { get; private set; }
        public Table<EventSchedule> EventSchedule { get; private set; }
        public Table<EventShow> EventShow { get; private set; }
        public Table<FaithResult> FaithResult { get; private set; }
        public Table<GachaList> GachaList { get; private set; }
        public Table<Interactive> Interactive { get; private set; }
        public Table<Item> Item { get; private set; }
        public Table<Mob> Mob { get; private set; }
        public Table<MobAI> MobAI { get; private set; }
        public Table<PlayerData> Player { get; private set; }
        public Table<QuestDesign> QuestDesign { get; private set; }
        public Table<QuestEvent> QuestEvent { get; private set; }
        public Table<QuestName> QuestName { get; private set; }
        public Table<Setup> Setup { get; private set; }
        public Table<SetupText> SetupText { get; private set; }
        public Table<Skill> Skill { get; private set; }
        public Table<SkillText> SkillText { get; private set; }
        public Table<Tactics> Tactics { get; private set; }
        public Table<TacticsText> TacticsText { get; private set; }
        public Table<Trophy> Trophy { get; private set; }
        public Table<TrophyText> TrophyText { get; private set; }

        /// <summary>
        /// Single values set from Scalar.txt by property name. A name with no entry keeps its
        /// default of 0, or null for the lists.
        /// </summary>
        public int TutorialQuestID { get; private set; }
        public int TutorialEventID1 { get; private set; }
        public int TutorialEventID2 { get; private set; }
        public int PVPQuestID { get; private set; }
        public int PVPMainQuestID { get; private set; }
        public int PVPBannerID { get; private set; }
        public int PVPBoostType { get; private set; }
        public int PVPBoostPower { get; private set; }
        public int FPMax { get; private set; }
        public int CardSpaceCost { get; private set; }
        public int CardSpaceAdd { get; private set; }
        public int ContinueCost { get; private set; }
        public int ChargeQuestCost { get; private set; }
        public int ChargeRescueCost { get; private set; }
        public int ChargeCrusadeCost { get; private set; }
        public int ChargeTPCost { get; private set; }
        public int RandomShopRefreshItemID { get; private set; }
        public int LuckItemID { get; private set; }
        public int DailyFavoriteKizuna { get; private set; }
        public int RankingPlayerLimit { get; private set; }
        public PurchaseCalc CardSpaceCalc { get; private set; }
        public PurchaseCalc RandomShopSlotCalc { get; private set; }
        /// <summary>
        /// List&lt;int&gt; scalars read a '|' list, so 11|12|13 becomes [11, 12, 13]; without a
        /// Scalar.txt entry they stay null.
        /// </summary>
        public List<int> FaithItemIDs { get; private set; }
        public int FaithMax { get; private set; }
        public List<int> FaithThresholds { get; private set; }
        public int AwakenCount { get; private set; }
        public int CrusadeMax { get; private set; }
        /// <summary>
        /// The one float scalar, parsed with the invariant culture, as in 0.25.
        /// </summary>
        public float CrusadeOwner { get; private set; }
        public int CrusadeInital { get; private set; }
        public int CrusadeScale { get; private set; }
        public int CrusadeAdd { get; private set; }
        public int TowerBonus { get; private set; }
        public int HelpMax { get; private set; }
        public int HelpInital { get; private set; }
        public int HelpScale { get; private set; }
        public int HelpAdd { get; private set; }
        public int DailyCounterTrophyID { get; private set; }
        public List<int> RegularGachaIDs { get; private set; }
        public List<int> ActivityGachaIDs { get; private set; }

        // Loads every table from the text files in path and makes the result the current Instance.
        public static Tables Load(string path)
        {
            Tables tables = new Tables();
            // Considers only public instance properties and picks those whose type is a
            // constructed Table<T>. Scalar and list properties are skipped here and set later from
            // Scalar.txt.
            foreach (PropertyInfo property in typeof(Tables).GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                Type type = property.PropertyType;
                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Table<>))
                {
                    object table = Activator.CreateInstance(type);
                    // Table.Load is internal, so it is found with NonPublic binding and invoked
                    // through reflection. An exception inside it, such as a FormatException from
                    // TableReader, arrives wrapped in a TargetInvocationException.
                    type.GetMethod("Load", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(table, new object[] { Path.Combine(path, property.Name + ".txt") });
                    property.SetValue(tables, table);
                }
            }
            // Scalars are applied after the tables, and each name is resolved against this object
            // by SetScalar. An unknown final name throws a FormatException.
            foreach (Scalar scalar in TableReader.Read<Scalar>(Path.Combine(path, "Scalar.txt")))
            {
                tables.SetScalar(scalar.s_NAME, scalar.s_VALUE);
            }
            foreach (Variable variable in TableReader.Read<Variable>(Path.Combine(path, "Variable.txt")))
            {
                // Enum.Parse is case-sensitive here, so a name that is not a VariableID member
                // throws. A repeated name keeps the last value in the file.
                tables.variables[(VariableID)Enum.Parse(typeof(VariableID), variable.s_NAME)] = variable.f_VALUE;
            }
            foreach (Text text in TableReader.Read<Text>(Path.Combine(path, "SystemText.txt")))
            {
                // A repeated id keeps the last text in the file, as it does for error texts below.
                tables.systemTexts[text.n_ID] = text.s_TEXT;
            }
            foreach (Text text in TableReader.Read<Text>(Path.Combine(path, "ErrorText.txt")))
            {
                tables.errorTexts[text.n_ID] = text.s_TEXT;
            }
            Instance = tables;
            return tables;
        }

        /// <summary>
        /// Walks a dotted name from this object. RandomShopSlotCalc.Limit reads the
        /// RandomShopSlotCalc property and then sets the Limit field on that object, while a plain
        /// name such as FPMax sets the property directly. Properties are tried before fields, and
        /// the text is converted with TableReader.Parse for the member's type.
        /// </summary>
        private void SetScalar(string name, string value)
        {
            object owner = this;
            string[] names = name.Split('.');
            for (int i = 0; i < names.Length - 1; i++)
            {
                // Each middle segment must be a public property whose current value is not null;
                // otherwise this line throws a NullReferenceException.
                owner = owner.GetType().GetProperty(names[i]).GetValue(owner);
            }
            string member = names[names.Length - 1];
            PropertyInfo property = owner.GetType().GetProperty(member);
            if (property != null)
            {
                // Reaches the private setters of Tables' own properties through reflection, so a
                // scalar can set values that outside code cannot.
                property.SetValue(owner, TableReader.Parse(property.PropertyType, value));
                return;
            }
            FieldInfo field = owner.GetType().GetField(member);
            if (field == null)
            {
                throw new FormatException("Scalar.txt: unknown scalar " + name);
            }
            field.SetValue(owner, TableReader.Parse(field.FieldType, value));
        }

        public int GetVariable(VariableID id)
        {
            // Truncates toward zero, so 2.9 gives 2 and -2.9 gives -2; a missing id gives 0.
            return (int)GetVariablef(id);
        }

        public float GetVariablef(VariableID id)
        {
            float value = 0;
            // TryGetValue leaves value at 0 when the id was not in Variable.txt.
            variables.TryGetValue(id, out value);
            return value;
        }

        public string GetSystemText(int id)
        {
            string text = null;
            if (systemTexts.TryGetValue(id, out text))
            {
                return text;
            }
            // An id absent from SystemText.txt yields an empty string, never null.
            return string.Empty;
        }

        public string GetSystemText(SystemTextID id)
        {
            // Casts the enum to its number, so SystemTextID values must equal the ids used in
            // SystemText.txt.
            return GetSystemText((int)id);
        }

        public string GetErrorText(ErrorCode code)
        {
            string text = null;
            if (errorTexts.TryGetValue((int)code, out text))
            {
                return text;
            }
            // Falls back to the enum's name, or to its number when the value has no named member.
            return code.ToString();
        }

        public string Format(string text, params object[] args)
        {
            // A null or empty text returns an empty string without calling string.Format, which
            // covers the fallback from GetSystemText.
            if (string.IsNullOrEmpty(text))
            {
                return string.Empty;
            }
            // Fills placeholders such as {0} from args; a placeholder index past the end of args
            // throws a FormatException.
            return string.Format(text, args);
        }
    }
}
