/*
 * Lists every skill of the given wave's origin as a selectable row. All rows are redrawn when a
 * skill is picked, so its partner dims, and when the service reports a skill reroll.
 */
using UnityEngine;
using System.Collections.Generic;
using Veltetor.CSAGA;
using Veltetor;
using Veltetor.CSAGA.ConstData;

public class PVPSkillView : PVPEditSubView
{
    public ItemListBase itemList;

    protected override void Refresh(PVPWaveItemData data)
    {
        List<PVPSkillItemData> itemDatas = new List<PVPSkillItemData>(data.Origin.Skills.Count);
        for (int i = 0; i < data.Origin.Skills.Count; i++)
        {
            PVPSkillItemData itemData = new PVPSkillItemData();
            itemData.Wave = data;
            itemData.Index = i;
            itemDatas.Add(itemData);
        }
        itemList.Setup(itemDatas);
    }

    protected override void Initialize()
    {
        Message.AddListener(MessageID.SelectPVPSkill, OnSelectSkill);
        GameSystem.Service.OnPVPRerollSkill += OnPVPRerollSkill;
        // Listeners are registered before base initialization runs.
        base.Initialize();
    }

    protected override void OnDestroy()
    {
        Message.RemoveListener(MessageID.SelectPVPSkill, OnSelectSkill);
        if (GameSystem.IsAvailable)
        {
            GameSystem.Service.OnPVPRerollSkill -= OnPVPRerollSkill;
        }
        base.OnDestroy();
    }

    private void OnPVPRerollSkill()
    {
        for (int i = 0; i < Context.Instance.PVPWaves.List.Count; i++)
        {
            // A reroll replaces each local wave's Origin with the server wave at the same
            // position, keeping the local Selections and Prologs. The server list needs at least
            // as many waves as the local list.
            Context.Instance.PVPWaves.List[i].Origin = GameSystem.Service.PVPInfo.Waves[i];
        }
        itemList.ForceRefresh();
    }

    private void OnSelectSkill()
    {
        itemList.ForceRefresh();
    }
}
