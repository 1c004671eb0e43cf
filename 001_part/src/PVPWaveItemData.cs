/*
 * Editable copy of one server wave: its card, chosen skill indexes and prolog lines. Create copies
 * the lists, so edits stay off the server record until PVPWaves.Save sends them. Convert turns the
 * copy into a PVPMob with scaled battle stats.
 */
using Veltetor.CSAGA;
using Veltetor.CSAGA.ConstData;
using Veltetor.CSAGA.Data;
using Veltetor.CSAGA.Internal;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PVPWaveItemData
{
    public PVPWave Origin;
    public int Wave;
    public Card Card;
    public List<int> Selections;
    public List<string> Prologs;

    public PVPMob Convert()
    {
        PVPMob mob = new PVPMob();
        // Balance rows are keyed by Wave + 1, so the first wave (0) uses row 1.
        var balance = ConstData.Tables.CardBalance[Wave + 1];
        // External cards take luck and equipment from the wave record; the player's own cards use
        // the card's own luck and selected equipment.
        int luck = Card.Serial.IsExternal ? Origin.Luck : Card.Luck;
        var param = Card.Calc(Card.Exp, Card.Rare, luck);
        if (Card.Serial.IsExternal)
        {
            param.Append(Origin.Equipments);
        }
        else
        {
            param.Append(Card.SelectEquipment());
        }

        // Each multiplier is a percentage: the base plus a per-luck step times luck. For example,
        // a base of 100 with a step of 5 and luck 2 gives 110.
        int hpP = (balance.n_PVP_HP + balance.n_PVP_HPLUCK * luck);
        int revP = (balance.n_PVP_REV + balance.n_PVP_REVLUCK * luck);
        int atkP = (balance.n_PVP_ATK + balance.n_PVP_ATKLUCK * luck);
        float bonusP = 1;
        // During an active PVP event, a card whose group bits overlap the boost type gains
        // PVPBoostPower percent; for example, 20 makes bonusP 1.2.
        if (GameSystem.Service.QuestInfo.PVP != null
            && GameSystem.Service.QuestInfo.PVP.BeginTime < GameSystem.Service.CurrentTime
            && GameSystem.Service.QuestInfo.PVP.EndTime > GameSystem.Service.CurrentTime
            && (Card.Data.n_GROUP & ConstData.Tables.PVPBoostType) != 0)
        {
            bonusP += ConstData.Tables.PVPBoostPower / 100F;
        }
        mob.CardID = Card.ID;
        // Example: base HP 1000 with hpP 150 and bonusP 1.2 gives 1000 × 1.5 × 1.2, which floors
        // to 1800.
        mob.HP = Mathf.FloorToInt(param.HP * (hpP / 100F) * bonusP);
        mob.Rev = Mathf.FloorToInt(param.Rev * (revP / 100F) * bonusP);
        mob.Atk = Mathf.FloorToInt(param.Atk * (atkP / 100F) * bonusP);
        mob.Charge = param.Charge;
        mob.Skills = new List<int>(3);
        // Skill IDs follow the order of Selections, one per chosen index.
        foreach (int select in Selections)
        {
            mob.Skills.Add(Origin.Skills[select]);
        }
        // The mob shares this wave's prolog list rather than a copy.
        mob.Prologs = Prologs;
        return mob;
    }

    public static PVPWaveItemData Create(PVPWave origin)
    {
        PVPWaveItemData itemData = new PVPWaveItemData()
        {
            Origin = origin
        };
        // The card is looked up in the player's own card info by serial.
        itemData.Card = GameSystem.Service.CardInfo[origin.Card.Serial];
        itemData.Selections = new List<int>(origin.Selections);
        itemData.Prologs = new List<string>(origin.Prologs);
        // Pads to three prolog slots so the prolog editor always has three rows to fill.
        while (itemData.Prologs.Count < 3)
        {
            itemData.Prologs.Add(string.Empty);
        }
        return itemData;
    }
}
