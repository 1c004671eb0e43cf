/*
 * Keeps small settings and lookups in PlayerPrefs as one string per key. Create loads the stored
 * text through Read when the key holds a value, and Save stores Write's output under the same key.
 * Numbers use the invariant culture, so they read back the same on any device locale. AutoCache
 * and QuestCache save right after each change to val.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using Veltetor.CSAGA;
using Veltetor.CSAGA.ConstData;

public abstract class LocalCache
{
    private string storageKey;
    private bool isEmpty = true;

    public bool IsEmpty
    {
        get { return isEmpty; }
    }

    /// <summary>
    /// A missing key gives null from GetString, so the cache keeps its field defaults and IsEmpty
    /// stays true. Any stored text, even an empty one, goes to Read.
    /// </summary>
    public static U Create<U>(string key) where U : LocalCache, new()
    {
        U cache = new U();
        cache.storageKey = key;
        string text = PlayerPrefs.GetString(key, null);
        if (text != null)
        {
            cache.Read(text);
            cache.isEmpty = false;
        }
        return cache;
    }

    /// <summary>
    /// Marks the cache non-empty, so IsEmpty turns false even if nothing had been stored before.
    /// </summary>
    protected void Save()
    {
        PlayerPrefs.SetString(storageKey, Write());
        isEmpty = false;
    }

    protected abstract void Read(string text);

    protected abstract string Write();

    protected static string Join(IEnumerable<int> values)
    {
        List<string> cells = new List<string>();
        foreach (int value in values)
        {
            cells.Add(value.ToString(CultureInfo.InvariantCulture));
        }
        return string.Join("|", cells.ToArray());
    }

    /// <summary>
    /// Inverse of Join: [3, 10] joins to "3|10" and splits back. Empty cells are skipped, so an
    /// empty text gives an empty list, and a cell that is not an integer throws.
    /// </summary>
    protected static List<int> Split(string text)
    {
        List<int> values = new List<int>();
        foreach (string cell in text.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries))
        {
            values.Add(int.Parse(cell, CultureInfo.InvariantCulture));
        }
        return values;
    }
}

public class BattleSetting : LocalCache
{
    public bool Auto;
    public float Speed = 1f;
    public bool SkillCheck = true;
    public bool FXEnabled = true;

    /// <summary>
    /// Hides the protected base Save with a public one, so outside callers can persist changes.
    /// </summary>
    public new void Save()
    {
        base.Save();
    }

    protected override void Read(string text)
    {
        // Expects the four cells Write makes, e.g. "1|1.5|1|0" for auto on, speed 1.5, skill check
        // on and FX off. Fewer cells throw.
        string[] cells = text.Split('|');
        Auto = cells[0] == "1";
        Speed = float.Parse(cells[1], CultureInfo.InvariantCulture);
        SkillCheck = cells[2] == "1";
        FXEnabled = cells[3] == "1";
    }

    protected override string Write()
    {
        return (Auto ? "1" : "0") + "|" + Speed.ToString(CultureInfo.InvariantCulture) + "|" + (SkillCheck ? "1" : "0") + "|" + (FXEnabled ? "1" : "0");
    }
}

public class SystemSetting : LocalCache
{
    public float SoundVolume = 1f;
    public float MusicVolume = 1f;

    public new void Save()
    {
        base.Save();
    }

    /// <summary>
    /// Expects the two cells Write makes, e.g. "0.8|1".
    /// </summary>
    protected override void Read(string text)
    {
        string[] cells = text.Split('|');
        SoundVolume = float.Parse(cells[0], CultureInfo.InvariantCulture);
        MusicVolume = float.Parse(cells[1], CultureInfo.InvariantCulture);
    }

    protected override string Write()
    {
        return SoundVolume.ToString(CultureInfo.InvariantCulture) + "|" + MusicVolume.ToString(CultureInfo.InvariantCulture);
    }
}

public class AutoCache : LocalCache<List<int>>
{
    public bool Contains(int questId)
    {
        return val.Contains(questId);
    }

    /// <summary>
    /// Saves only when the ID is new, and Remove saves only when an ID was removed, so repeated
    /// calls write nothing.
    /// </summary>
    public void Add(int questId)
    {
        if (!val.Contains(questId))
        {
            val.Add(questId);
            Save();
        }
    }

    public void Remove(int questId)
    {
        if (val.Remove(questId))
        {
            Save();
        }
    }

    protected override void Read(string text)
    {
        val = Split(text);
    }

    protected override string Write()
    {
        return Join(val);
    }
}

public class QuestCache : LocalCache<Dictionary<string, int>>
{
    public int Get(QuestType type, int chapter)
    {
        int questId;
        return val.TryGetValue((int)type + "/" + chapter, out questId) ? questId : 0;
    }

    public int GetLastQuestID(QuestType type)
    {
        return Get(type, -1);
    }

    /// <summary>
    /// Each Set also writes the type's "-1" entry, which GetLastQuestID reads. Example: a type with
    /// value 2, chapter 3 and quest 105 sets both "2/3" and "2/-1" to 105. Get returns 0 for any
    /// unseen key.
    /// </summary>
    public void Set(QuestType type, int chapter, int questId)
    {
        val[(int)type + "/" + chapter] = questId;
        val[(int)type + "/-1"] = questId;
        Save();
    }

    /// <summary>
    /// Text is "key=value" pairs joined by ';', as Write makes them. A pair without '=' or with a
    /// non-integer value throws.
    /// </summary>
    protected override void Read(string text)
    {
        val = new Dictionary<string, int>();
        foreach (string cell in text.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
        {
            string[] pair = cell.Split('=');
            val[pair[0]] = int.Parse(pair[1], CultureInfo.InvariantCulture);
        }
    }

    protected override string Write()
    {
        List<string> cells = new List<string>();
        foreach (KeyValuePair<string, int> pair in val)
        {
            cells.Add(pair.Key + "=" + pair.Value.ToString(CultureInfo.InvariantCulture));
        }
        return string.Join(";", cells.ToArray());
    }
}

public class FavoriteCard : LocalCache<long>
{
    protected override void Read(string text)
    {
        val = long.Parse(text, CultureInfo.InvariantCulture);
    }

    protected override string Write()
    {
        return val.ToString(CultureInfo.InvariantCulture);
    }
}

public class PublicID : LocalCache<string>
{
    protected override void Read(string text)
    {
        val = text;
    }

    protected override string Write()
    {
        return val;
    }
}

public class SortCache : LocalCache<SortMethod>
{
    protected override void Read(string text)
    {
        // Stores the enum as its integer value.
        val = (SortMethod)int.Parse(text, CultureInfo.InvariantCulture);
    }

    protected override string Write()
    {
        return ((int)val).ToString(CultureInfo.InvariantCulture);
    }
}
