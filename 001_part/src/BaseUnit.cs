/*
 * Models a battle unit's base stats, its bonus-scaled final stats and its timed buffs.
 * AddProbBonus raises BonusCount toward MAX_BONUS_COUNT and recomputes FinalHP, FinalATK and
 * FinalREV from Hp, Atk and Rev. BuffDict holds at most one buff per ID: AddBuff inserts or
 * replaces, and ConsumeBuff and CureStun drop entries whose TimeLeft reaches zero. MAX_BONUS_COUNT
 * and BONUS_EFFECT are protected and are not set here, but the bonus math reads both.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public abstract class BaseUnit
{
    public enum SIDE
    {
        ALLY,
        ENEMY
    }
    public enum ELEMENT
    {
        /// <summary>
        /// Each value is a distinct bit, so elements can be OR-combined into a mask.
        /// </summary>
        FIRE = (1 << 0),
        WATER = (1 << 1),
        WIND = (1 << 2),
        LIGHT = (1 << 3),
        DARK = (1 << 4),
        NONE = (1 << 5)
    }
    public int CardID;
    public int Index;//位置
    public SIDE Side;
    public int Hp;
    public int MaxHp;
    public int Atk;
    public int Rev;
    public float Spd;

    //追加
    public int BonusCount;
    public int FinalHP;//最终值，加入追加影响,不随战斗过程更改
    public int FinalATK;
    public int FinalREV;


    public ELEMENT Element;
    public int Type;
    public string texName;
    public Dictionary<int, Buff> BuffDict = new Dictionary<int, Buff>(); //buffId->buff
    // 反击时追加伤害比率 为了性能仅在列表里索引时使用
    public Dictionary<int, float> CounterBonusDict = new Dictionary<int, float>();
    // buff时间延长比率
    public Dictionary<int, float> BuffExtendDict = new Dictionary<int, float>();

    protected int MAX_BONUS_COUNT;
    protected float BONUS_EFFECT;
    protected BaseUnit()
    {
    }

    /// <summary>
    /// 追加
    /// </summary>
    /// <param name="count"></param>
    /// <returns>当面次数已达最大返回false,否则true</returns>
    public bool AddProbBonus(int count)
    {
        // Only an exact match with the cap rejects the call; count is then added unchecked and
        // clamped below.
        if (BonusCount == MAX_BONUS_COUNT)
            return false;

        BonusCount += count;
        //已达最大
        if (BonusCount > MAX_BONUS_COUNT)
            BonusCount = MAX_BONUS_COUNT;
        // BONUS_EFFECT is a percent per bonus: with BONUS_EFFECT 10 and BonusCount 3, mag is 1.3
        // and Hp 1000 gives FinalHP 1300; the int casts truncate.
        float mag = 1 + BonusCount * BONUS_EFFECT / 100;
        FinalHP = (int)(Hp * mag);
        FinalATK = (int)(Atk * mag);
        FinalREV = (int)(Rev * mag);

        return true;
    }

    public void AddBuff(Buff b)
    {
        //加上效果延长比率
        if (BuffExtendDict.ContainsKey(b.BuffID))
        {
            // The extension scales b before the replace check, so b's TimeLeft changes even if b
            // is then rejected; a ratio of 0.5 turns 10 into 15.
            b.TimeLeft *= (1 + BuffExtendDict[b.BuffID]);
        }
        if (BuffDict.ContainsKey(b.BuffID))
        {
            Buff srcBuff = BuffDict[b.BuffID];
            // A tie in ReplaceValue lets the newer buff win.
            if (b.ReplaceValue >= srcBuff.ReplaceValue)
                BuffDict[b.BuffID] = b;
        }
        else
            BuffDict.Add(b.BuffID, b);


    }

    public Buff GetBuff(int id)
    {
        if (BuffDict.ContainsKey(id))
        {
            return BuffDict[id];
        }
        return null;
    }

    //事件发生+sec
    public bool ConsumeBuff(float sec)
    {


        bool retb = false;
        // Expired IDs are removed after the loop because changing a Dictionary while enumerating
        // its Values throws.
        List<int> removeList = new List<int>();
        foreach (Buff v in BuffDict.Values)
        {
            v.TimeLeft -= sec;
            if (v.TimeLeft <= 0)
            {
                removeList.Add(v.BuffID);
                retb = true;
            }

        }

        for (int i = 0; i < removeList.Count; ++i)
        {
            int buffID = removeList[i];
            BuffDict.Remove(buffID);
        }

        // True when at least one buff expired on this call.
        return retb;
    }


    /// <summary>
    /// 解除眩晕
    /// </summary>
    /// <param name="sec"></param>
    /// <returns></returns>
    public bool CureStun(float sec)
    {
        bool retb = false;
        Buff b = GetBuff((int)BuffID.ABNORMAL_5);
        if (b != null)
        {
            retb = true;
            // The method returns true whenever this buff exists, even if time remains after the
            // reduction.
            b.TimeLeft -= sec;
            if (b.TimeLeft <= 0)
                BuffDict.Remove(b.BuffID);
        }
        return retb;
    }
    public int GetBuffCount()
    {
        int count = 0;
        foreach (Buff v in BuffDict.Values)
        {
            // IDs below 100 count as buffs here; GetDebuffCount counts IDs 100 and above.
            if (v.BuffID < 100)
            {
                if (v.TimeLeft > 0)
                    count++;
            }
        }
        return count;
    }

    public int GetDebuffCount()
    {
        int count = 0;
        foreach (Buff v in BuffDict.Values)
        {
            if (v.BuffID >= 100)
            {
                if (v.TimeLeft > 0)
                    count++;
            }
        }
        return count;
    }
}
