/*
 * Builds the history list from the service's cached PVP history, wrapping each record in a
 * PVPHistoryItemData; when there are no records it shows the empty placeholder instead of the
 * list.
 */
using Veltetor.CSAGA;
using Veltetor.CSAGA.Data;
using System.Collections.Generic;
using UnityEngine;

public class PVPHistoryView : View
{
    public ItemList itemList;
    public GameObject emptyObj;

    protected override void Initialize()
    {
        List<PVPHistoryItemData> dataList = new List<PVPHistoryItemData>(GameSystem.Service.PVPInfo.HistoryList.Count);
        foreach (var origin in GameSystem.Service.PVPInfo.HistoryList)
        {
            var data = new PVPHistoryItemData()
            {
                Origin = origin
            };
            dataList.Add(data);
        }
        if (dataList.Count > 0)
        {
            itemList.Setup(dataList);
        }
        else
        {
            emptyObj.SetActive(true);
        }
        // Reached on both branches, so the view finishes initializing even with an empty history.
        InitializeComplete();
    }
}
