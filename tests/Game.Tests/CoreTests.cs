/*
 * Checks two serialization paths of the game model. A QuestInfo read from text carrying an extra
 * leading prefix must fail and stay empty. A Gacha.DrawResponse whose list holds different
 * ISyncData kinds and a null must come back through Serializer with each entry's type and values
 * intact.
 */
using System;
using System.Collections.Generic;
using Veltetor;
using Veltetor.CSAGA;
using Veltetor.CSAGA.Commands;
using Veltetor.CSAGA.Data;
using Xunit;

namespace Game.Tests
{
    public class CoreTests
    {
        [Fact]
        public void SerializableObjectRefusesOtherVersion()
        {
            // The quest model needs the tables and game service that ModelWorld.Start sets up,
            // even though no table rows are used here.
            ModelWorld.Start();
            QuestInfo info = new QuestInfo();
            info.ApplyChange(new SyncRescue { Count = 13, UpdateTime = new DateTime(2026, 12, 18, 12, 0, 0) });
            string text = info.Serialize();

            QuestInfo other = new QuestInfo();
            // Prefixing the serialized text makes the read fail, and the asserts below show that a
            // failed read leaves no partial state: IsEmpty holds and RescueCount stays 0.
            Assert.False(other.DeSerialize("$03" + text));
            Assert.True(other.IsEmpty);
            Assert.Equal(0, other.RescueCount);
        }

        [Fact]
        public void ResponseCarriesDynamicSyncList()
        {
            Serializer serializer = new Serializer();
            PropertyDiff diff = new PropertyDiff();
            diff.Add(PropertyID.Gem, 50, 45);
            diff.Add(PropertyID.Gem, 45, 40);
            SyncPlayer player = new SyncPlayer();
            player.Diff = diff;
            SyncRescue rescue = new SyncRescue();
            rescue.Count = 3;
            rescue.UpdateTime = new DateTime(2026, 12, 18, 9, 30, 0, DateTimeKind.Utc);
            Gacha.DrawResponse response = new Gacha.DrawResponse();
            // The null in the middle must survive in place, so the rescue entry is still found at
            // index 2 after the round trip.
            response.List = new List<ISyncData> { player, null, rescue };

            Gacha.DrawResponse back = (Gacha.DrawResponse)serializer.DeSerialize(serializer.Serialize(response));

            Assert.Equal(3, back.List.Count);
            // The two Gem diffs, 50→45 and 45→40, merge into a single entry that keeps the first
            // origin (50) and the summed change (-10).
            KeyValuePair<PropertyID, ValuePair> gem = Assert.Single(Assert.IsType<SyncPlayer>(back.List[0]).Diff.Select());
            Assert.Equal(PropertyID.Gem, gem.Key);
            Assert.Equal(50, gem.Value.OriginValue);
            Assert.Equal(-10, gem.Value.Diff);
            Assert.Null(back.List[1]);
            SyncRescue rescueBack = Assert.IsType<SyncRescue>(back.List[2]);
            Assert.Equal(3, rescueBack.Count);
            Assert.Equal(rescue.UpdateTime, rescueBack.UpdateTime);
        }
    }
}
