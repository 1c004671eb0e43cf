/*
 * Shows a 1-based number for a chosen card: the position of data in Context.Selections when data
 * is set, otherwise the position of Serial in Context.Cards. All live tips sit in a static list,
 * so when one is destroyed the rest recompute their numbers.
 */
using UnityEngine;
using System.Collections.Generic;

public class CardChosenTip : UIBase
{
    public UILabel label;
	public object data;
	public Veltetor.Serial Serial = Veltetor.Serial.Empty;

    static List<CardChosenTip> instances = new List<CardChosenTip>();

    protected override void OnStart()
    {
        base.OnStart();
        instances.Add(this);
        ApplyChange();
    }

    protected override void OnDestroy()
    {
        instances.Remove(this);
        foreach (CardChosenTip c in instances)
        {
            c.ApplyChange();
        }
        base.OnDestroy();
    }

    protected override void OnChange()
    {
        int index = 0;
        if (data != null)
        {
            // IndexOf gives -1 when the item is absent, so an unlisted card shows 0.
            index = Singleton<Context>.Instance.Selections.IndexOf(data) + 1;
        }
        else
        {
            index = Singleton<Context>.Instance.Cards.IndexOf(Serial) + 1;
        }
        if (label != null)
        {
            label.text = index.ToString();
        }
    }
}
