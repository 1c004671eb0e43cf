/*
 * Shows one ranking bonus as an icon. OnChange looks up the drop entry by BonusLink and copies its
 * type, id, count, rarity and luck plus one onto the icon; a long press opens the icon's info.
 */
using UnityEngine;
using Veltetor.CSAGA.ConstData;

public class RankingDetailRenderer : UIBase
{
    public int BonusLink;
    public Icon icon;

	protected override void OnChange()
	{
        Drop bonus = ConstData.Tables.Drop[BonusLink];
        if(bonus != null)
        {
            icon.IconType = bonus.n_DROP_TYPE;
            icon.IconID = bonus.n_DROP_ID;
            icon.Count = bonus.n_COUNT;
            icon.Rare = bonus.n_RARE;
            icon.Luck = bonus.n_LUCK + 1;
            icon.ApplyChange();
        }
	}

    void OnLongPress()
    {
        icon.ShowInfo();
    }
}
