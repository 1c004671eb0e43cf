/*
 * Builds one editor row per prolog slot of the given wave. PVPWaveItemData.Create pads Prologs to
 * three, so at least three rows appear. Each row shares the wave object, so edits land in it
 * directly.
 */
using UnityEngine;
using System.Collections.Generic;
using Veltetor.CSAGA;
using Veltetor;
using Veltetor.CSAGA.ConstData;

public class PVPPrologView : PVPEditSubView
{
    public ItemListBase itemList;

    protected override void Refresh(PVPWaveItemData data)
    {
        List<PVPPrologItemData> itemDatas = new List<PVPPrologItemData>(data.Prologs.Count);
        for (int i = 0; i < data.Prologs.Count; i++)
        {
            PVPPrologItemData itemData = new PVPPrologItemData();
            itemData.Wave = data;
            itemData.Index = i;
            itemDatas.Add(itemData);
        }
        itemList.Setup(itemDatas);
    }
}
