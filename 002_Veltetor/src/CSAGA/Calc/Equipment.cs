/*
 * Fills a piece of equipment with random stats taken from its item row. HP, attack and recovery
 * use a rate of 100, while charge and counter use the row's own percent rates. A counter that
 * rolls nonzero also gets one counter type drawn from the row's flagged types.
 */
using System;
using System.Collections.Generic;
using ConstData = Veltetor.CSAGA.ConstData;

namespace Veltetor.CSAGA.Calc
{
    public class Equipment : Calculator
    {
        public Equipment() { }

        public static T Generate<T>(int id) where T : Internal.EquipmentObj, new()
        {
            T equip = new T() { ID = id };
            Generate(equip);
            return equip;
        }

        public static void Generate<T>(T obj) where T : Internal.EquipmentObj
        {
            ConstData.Item rawdata = Tables.Item[obj.ID];
            // HP
            obj[PropertyID.Hp] = RandomProperty(100, rawdata.n_HP_MIN, rawdata.n_HP_MAX);
            // 攻击
            obj[PropertyID.Atk] = RandomProperty(100, rawdata.n_ATK_MIN, rawdata.n_ATK_MAX);
            // 恢复
            obj[PropertyID.Rev] = RandomProperty(100, rawdata.n_REV_MIN, rawdata.n_REV_MAX);
            // 必杀
            int chg = RandomProperty(rawdata.n_CHG_RATE, rawdata.n_CHG_MIN, rawdata.n_CHG_MAX);
            obj[PropertyID.Chg] = chg;
            // 反伤
            int counter = RandomProperty(rawdata.n_COUNTER_RATE, rawdata.n_COUNTER_MIN, rawdata.n_COUNTER_MAX);
            if (counter != 0)
            {
                List<int> counterTypes = new List<int>();
                // Flag k of n_COUNTER_TYPE becomes the value 2^k, so flags 0 and 2 give the
                // candidates 1 and 4, and one of them is stored; with no flags set neither Counter
                // nor CounterType is written.
                ComplexI32 counterTypeBits = new ComplexI32() { Value = rawdata.n_COUNTER_TYPE };
                for (int k = 0; k < 5; k++)
                {
                    if (counterTypeBits[k])
                    {
                        counterTypes.Add((int)Math.Pow(2, k));
                    }
                }
                if (counterTypes.Count > 0)
                {
                    obj[PropertyID.CounterType] = counterTypes[MathUtils.Random.Next(counterTypes.Count)];
                    obj[PropertyID.Counter] = counter;
                }
            }
        }

        /// <summary>
        /// rate is a percent chance to roll a value in min..max inclusive, hence max + 1; a failed
        /// roll or a rate of 0 gives 0.
        /// </summary>
        private static int RandomProperty(int rate, int min, int max)
        {
            if (rate > 0 && MathUtils.Random.Next(100) < rate)
            {
                return MathUtils.Random.Next(min, max + 1);
            }
            return 0;
        }
    }
}
