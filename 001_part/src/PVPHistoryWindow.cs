/*
 * Shows the PVP history as a message box: once ready, it wraps each cached history record for the
 * item list, or shows the empty placeholder when there are none. It matches PVPHistoryView but
 * runs in OnReady and does not signal initialization completion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Veltetor;
using Veltetor.CSAGA;
using Veltetor.CSAGA.ConstData;
using Veltetor.CSAGA.Data;
using UnityEngine;

public class PVPHistoryWindow : MessageBox
{
    public ItemList itemList;
    public GameObject emptyObj;

    protected override void OnReady()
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
    }
}
