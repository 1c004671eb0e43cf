/*
 * Groups the drop table by group id into weighted pools, draws a drop id from a pool at random,
 * and converts a drop row into a Gift. Setup fills the static pool map during
 * Calculator.Initialize, and Quest.Setup later takes its drop pools from it.
 */
using System.Collections.Generic;
using Veltetor.CSAGA.Data;
using ConstData = Veltetor.CSAGA.ConstData;

namespace Veltetor.CSAGA.Calc
{
    public class Drop : Calculator
    {
        public class DropGroup
        {
            private int weights;
            private List<ConstData.Drop> list = new List<ConstData.Drop>();

            public DropGroup() { }

            public ConstData.Drop First
            {
                get
                {
                    return list.Count > 0 ? list[0] : null;
                }
            }

            public void Add(ConstData.Drop drop)
            {
                weights += drop.n_VALUE;
                list.Add(drop);
            }

            /// <summary>
            /// Picks by cumulative weight: values 2, 0, 6 give weights 8, and a roll of 5 passes 2
            /// and 2 and stops at 8, choosing the third. A zero-value row is never picked by the
            /// loop. If the loop picks nothing the last row is returned, and an empty group gives
            /// null.
            /// </summary>
            public ConstData.Drop Next()
            {
                int random = MathUtils.Random.Next(weights);
                int known = 0;
                foreach (ConstData.Drop raw in list)
                {
                    known += raw.n_VALUE;
                    if (random < known)
                    {
                        return raw;
                    }
                }
                if (list.Count == 0)
                {
                    return null;
                }
                return list[list.Count - 1];
            }
        }

        private static Dictionary<int, DropGroup> drops;

        public Drop() { }

        public static DropGroup Get(int group)
        {
            return DictionaryUtils.SafeGetValueNullable(drops, group);
        }

        /// <summary>
        /// Returns 0 when the group is unknown or yields no row.
        /// </summary>
        public static int Next(int group)
        {
            DropGroup dropGroup = Get(group);
            if (dropGroup == null)
            {
                return 0;
            }
            ConstData.Drop drop = dropGroup.Next();
            return drop != null ? drop.n_ID : 0;
        }

        public static Gift ToGift( int dropId )
        {
            return ToGift( Tables.Drop[dropId] );
        }

        public static Gift ToGift(ConstData.Drop drop)
        {
            Gift gift = new Gift();
            gift.Type = drop.n_DROP_TYPE;
            if (gift.Type == DropType.Card)
            { // 格式为: 个数*1000 + 星级*100 + 突破级
                // Example: 2 cards of 3 stars at break level 1 give 2301; the fields stay apart
                // only while rare is below 10 and luck below 100.
                gift.Value1 = drop.n_COUNT * 1000 + drop.n_RARE * 100 + drop.n_LUCK;
            }
            else
            {
                gift.Value1 = drop.n_COUNT;
            }
            gift.Value2 = drop.n_DROP_ID;
            return gift;
        }

        internal static void Setup()
        {
            drops = new Dictionary<int, DropGroup>();
            foreach (ConstData.Drop raw in Tables.Drop.Select())
            {
                DropGroup dropGroup = DictionaryUtils.SafeGetValue(drops, raw.n_GROUP);
                dropGroup.Add(raw);
            }
        }
    }
}
