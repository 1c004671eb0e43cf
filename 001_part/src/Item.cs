/*
 * Shows an item's icon and a count text; an ItemID of 0 clears both.
 */
using UnityEngine;
using Veltetor.CSAGA;

public class Item : UIBase
{
    public TextureLoader icon;
    public UILabel count;
    public int ItemID;
    public string CountFormat;
    public int Count = -1;

    protected override void OnChange()
    {
        if (ItemID != 0)
        {
            var info = ConstData.Tables.Item[ItemID];
            icon.Load("ICON/" + info.s_ICON);

            // Count -1 shows how many the player owns, 0 shows no number, and any other value is
            // shown as given.
            if (Count == -1)
            {
                var count = GameSystem.Service.ItemInfo.Count(ItemID);
                UpdateCount(count.ToString());
            }
            else if (Count == 0)
            {
                UpdateCount(string.Empty);
            }
            else
            {
                UpdateCount(Count.ToString());
            }
        }
        else
        {
            icon.Unload();
            UpdateCount(string.Empty);
        }
    }

    private void UpdateCount(string text)
    {
        if (this.count != null)
        {
            // CountFormat wraps the text, e.g. "x{0}" with 5 gives "x5"; an empty format shows the
            // text as is.
            this.count.text = string.IsNullOrEmpty(CountFormat) ? text : string.Format(CountFormat, text);
        }
    }
}
