/*
 * Static lookups over the constant tables loaded from the ConstData folder under streaming assets.
 * Reload must run before any lookup; it loads the tables, then initialises the calculator, and as
 * a coroutine yields once after both. The getters that read a table row return an empty string
 * when no row is found, and EventUtils maps an interactive ID to the event it calls, or null.
 */
using System.Collections;
using System.IO;
using UnityEngine;
using Veltetor.CSAGA;
using Veltetor.CSAGA.Calc;
using Veltetor.CSAGA.ConstData;

public static class ConstData
{
    public static Tables Tables
    {
        get
        {
            return Tables.Instance;
        }
    }

    public static IEnumerator Reload(MonoBehaviour owner)
    {
        Tables.Load(Path.Combine(Application.streamingAssetsPath, "ConstData"));
        Calculator.Initialize();
        yield return null;
    }

    public static string GetSystemText(int id)
    {
        return Tables.GetSystemText(id);
    }

    /// <summary>
    /// With no arguments the text is returned unformatted, so braces in it are not read as format
    /// items.
    /// </summary>
    public static string GetSystemText(SystemTextID id, params object[] args)
    {
        string text = Tables.GetSystemText(id);
        if (args == null || args.Length == 0)
        {
            return text;
        }
        return string.Format(text, args);
    }

    public static string GetChallengeText(int challengeId)
    {
        var row = Tables.Challenge[challengeId];
        return row != null ? row.s_TEXT : string.Empty;
    }

    public static string GetChaperName(int chapterNo, QuestType type)
    {
        // Names a chapter after the main quest name of the first design row with that type and
        // chapter.
        var row = Tables.QuestDesign.SelectFirst(o => o.n_QUEST_TYPE == type && o.n_CHAPTER == chapterNo);
        return row != null ? GetQuestName(row.n_ID) : string.Empty;
    }

    public static string GetCardPicPath(int cardId)
    {
        var row = Tables.Card[cardId];
        return row != null ? "CARD/CARD_" + row.s_FILENAME : string.Empty;
    }

    public static string GetEventName(int eventId)
    {
        var row = Tables.EventShow[eventId];
        return row != null ? row.s_NAME : string.Empty;
    }

    public static string GetEventText(int eventShowId)
    {
        var row = Tables.EventShow[eventShowId];
        return row != null ? row.s_TEXT : string.Empty;
    }

    public static string GetItemName(int itemId)
    {
        var row = Tables.Item[itemId];
        return row != null ? row.s_NAME : string.Empty;
    }

    public static string GetGroupText(int group)
    {
        // Only single-bit groups 1, 2, 4 and 8 have names, on four consecutive system texts; group
        // 4 is bit 2 and gives _16_GROUP1 + 2, while 3 or 16 give an empty string.
        for (int i = 0; i < 4; i++)
        {
            if (group == (1 << i))
            {
                return Tables.GetSystemText((int)SystemTextID._16_GROUP1 + i);
            }
        }
        return string.Empty;
    }

    public static string GetCardName(int cardId)
    {
        var row = Tables.CardText[cardId];
        return row != null ? row.s_NAME : string.Empty;
    }

    public static string GetQuestName(int questId)
    {
        var row = Tables.QuestName[questId];
        return row != null ? row.s_MAIN_NAME : string.Empty;
    }

    public static string GetSubQuestName(int questId)
    {
        var row = Tables.QuestName[questId];
        return row != null ? row.s_SUB_NAME : string.Empty;
    }
}

public static class EventUtils
{
    public static EventShow CallEvent(int interactiveId)
    {
        var row = ConstData.Tables.Interactive[interactiveId];
        return row != null ? ConstData.Tables.EventShow[row.n_CALL_EVENT] : null;
    }
}
