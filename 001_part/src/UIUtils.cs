/*
 * UI helpers. One set formats time spans as hours:minutes, with optional seconds, and cuts player
 * names to ten characters. Another computes a player's progress toward the next rank from the
 * Player table.
 */
using System;
using UnityEngine;
using Veltetor.CSAGA.ConstData;

public static class UIUtils
{
    const int PLAYER_NAME_LENGTH = 10;

    public static void SetIdentity(GameObject parent, GameObject child)
    {
        Singleton<UIManager>.Instance.SetIdentity(parent, child);
    }

    public static string FormatRemainTime(DateTime end, bool withSeconds)
    {
        TimeSpan span = end - GameSystem.Service.CurrentTime;
        if (span < TimeSpan.Zero)
        {
            // End times in the past show 0:00 instead of a negative span.
            span = TimeSpan.Zero;
        }
        return FormatSpan(span, withSeconds);
    }

    public static string FormatTimeDiff(DateTime now, DateTime then, bool withSeconds)
    {
        return FormatSpan(now - then, withSeconds);
    }

    static string FormatSpan(TimeSpan span, bool withSeconds)
    {
        // Hours are the full total, not the day part: 1 day, 2 h 5 min 9 s gives 26:05, or
        // 26:05:09 with seconds.
        string text = string.Format("{0}:{1:00}", (int)span.TotalHours, span.Minutes);
        return withSeconds ? text + string.Format(":{0:00}", span.Seconds) : text;
    }

    public static string RestrictPlayerName(string name)
    {
        // Line breaks are removed before the length check, so they do not count toward the ten
        // characters.
        name = name.Replace("\n", string.Empty).Replace("\r", string.Empty);
        return name.Length > PLAYER_NAME_LENGTH ? name.Substring(0, PLAYER_NAME_LENGTH) : name;
    }
}

public static class PlayerUIUtils
{
    // The share of the way from the current rank's exp to the next rank's.
    public static float GetRankExpProgress(int exp)
    {
        int lv = 1;
        PlayerData current = ConstData.Tables.Player[lv];
        PlayerData next = ConstData.Tables.Player[lv + 1];
        // Climbs while exp reaches the next threshold. With thresholds 0, 100, 250 and exp 160, it
        // stops at current 100 and next 250, giving 60/150 = 0.4.
        while (next != null && exp >= next.n_EXP)
        {
            current = next;
            next = ConstData.Tables.Player[++lv + 1];
        }
        if (next == null)
        {
            // No next rank in the table means the bar is full.
            return 1f;
        }
        int from = current != null ? current.n_EXP : 0;
        return (float)(exp - from) / (next.n_EXP - from);
    }
}
