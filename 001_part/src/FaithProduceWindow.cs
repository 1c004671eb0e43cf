/*
 * Lets the player choose how many of each of four materials to commit to a faith slot. The
 * selected material index and its count drive the slider, the Increase messages and the
 * per-material counts list. Each count change is clamped to what the player owns, capped by
 * FaithMax, and updates the estimated time from the first FaithResult row whose bounds fit.
 * OnSubmit sends the counts for the slot stored in Context.Instance.Faith.
 */
using System.Collections.Generic;
using UnityEngine;
using Veltetor;
using Veltetor.CSAGA;
using Veltetor.CSAGA.UI;

public class FaithProduceWindow : SubmitWindow
{
    public Item[] mtrlList;
    public UILabel itemName;
    public UILabel range;
    public UILabel time;
    public UISlider slider;

    private int current;
    private int count;
    private bool isRecrusive;

    private List<int> counts = new List<int>();

    protected override void OnReady()
    {
        for (int i = 0; i < 4; i++)
        {
            int mID = ConstData.Tables.FaithItemIDs[i];
            var item = mtrlList[i];
            item.ItemID = mID;
            item.CountFormat = "0";
            item.ApplyChange();

            counts.Add(0);
        }

        Message.AddListener(MessageID.SelectItem, OnSelectItem);
        Message.AddListener(MessageID.Increase, OnIncrease);
        UpdateItemName(0);
        UpdateTime();
    }

    protected override bool OnSubmit()
    {
        foreach (var v in counts)
        {
            if (v > 0)
            {
                // Submission needs at least one nonzero count, and the whole list, zeros included,
                // is sent.
                GameSystem.Service.FaithBeginProduce(Context.Instance.Faith.Index, counts);
                return true;
            }
        }
        return false;
    }

    protected override void OnDestroy()
    {
        Message.RemoveListener(MessageID.SelectItem, OnSelectItem);
        Message.RemoveListener(MessageID.Increase, OnIncrease);
        base.OnDestroy();
    }

    public void OnSliderValueChange()
    {
        if (isRecrusive)
        {
            return;
        }
        // Truncates: with ItemCount 7, a slider at 0.5 gives 3.
        UpdateCount((int)(slider.value * ItemCount));
    }

    void OnSelectItem(IMessage msg)
    {
        current = (int)msg.Data;
        count = counts[current];
        // The flag makes OnSliderValueChange ignore the change this write causes; Max(1, …) avoids
        // dividing by zero when none are owned.
        isRecrusive = true;
        slider.value = (float)(counts[current]) / Mathf.Max(1, ItemCount);
        isRecrusive = false;
        UpdateItemName(current);
    }

    void OnIncrease(IMessage msg)
    {
        int offset = (int)msg.Data;
        UpdateCount(count + offset);
    }

    void UpdateItemName(int index)
    {
        int mID = ConstData.Tables.FaithItemIDs[index];
        itemName.text = ConstData.GetItemName(mID);
        range.text = string.Format("(0~{0})", Mathf.Min(ConstData.Tables.FaithMax, GameSystem.Service.ItemInfo.Count(mID)));
    }

    void UpdateCount(int count)
    {

        // Clamps to 0..ItemCount: with ItemCount 7, a request of 9 becomes 7 and -2 becomes 0.
        this.count = Mathf.Min(ItemCount, Mathf.Max(0, count));


        counts[current] = this.count;
        var mtrl = mtrlList[current];

        if (this.count == 0)
        {
            // A zero count is shown through CountFormat "0" instead of setting Count.
            mtrl.CountFormat = "0";
        }
        else
        {
            mtrl.CountFormat = string.Empty;
            mtrl.Count = this.count;
        }
        mtrl.ApplyChange();

        UpdateTime();

        isRecrusive = true;
        slider.value = (float)this.count / Mathf.Max(1, ItemCount);
        isRecrusive = false;
    }

    /// <summary>
    /// Capped by FaithMax and by how many of the current material the player owns.
    /// </summary>
    int ItemCount
    {
        get
        {
            return Mathf.Min(ConstData.Tables.FaithMax, GameSystem.Service.ItemInfo.Count(ConstData.Tables.FaithItemIDs[current]));
        }
    }

    void UpdateTime()
    {
        bool isZero = true;
        foreach (var count in counts)
        {
            if (count == 0)
            {

            }
            else
            {
                isZero = false;
                break;
            }
        }

        if (isZero)
        {
            time.text = string.Format("{0} --:--", ConstData.GetSystemText(SystemTextID.FAITH_PRODUCE_LABEL));
            return;
        }

        var result = ConstData.Tables.FaithResult.SelectFirst(
        o =>
        {
            for (int i = 0; i < 4; i++)
            {
                int count = counts[i];
                int min = o.n_ITEMMIN[i];
                int max = o.n_ITEMMAX[i];
                // A bound that is not positive is skipped, so a row with all bounds 0 accepts any
                // counts.
                if ((min > 0 && count < min) || (max > 0 && count > max))
                {
                    return false;
                }
            }
            return true;
        });

        if(result == null)
        {
            // With no matching row, the entry indexed 1 supplies the time.
            result = ConstData.Tables.FaithResult[1];
        }

        int sec = result.n_TIME;
        int m = sec / 60;
        int s = sec % 60;
        // Seconds become mm:ss, so 125 gives 02:05.
        time.text = string.Format("{0} {1:00}:{2:00}", ConstData.GetSystemText(SystemTextID.FAITH_PRODUCE_LABEL), m, s);
    }
}
