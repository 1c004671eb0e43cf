using System;
using System.Collections.Generic;
using Veltetor;
using Veltetor.CSAGA;
using Veltetor.CSAGA.Commands;
using Xunit;

namespace Game.Tests
{
    public class CoreTests
    {
        class Record : SerializableObject
        {
            public int DataVersion;
            public string Name;
            public List<int> Values;
            public DateTime Time;

            public override int Version
            {
                get { return DataVersion; }
            }

            protected override void Serialize(IOutput output)
            {
                output.Write(Name);
                output.Write(Values);
                output.Write(Time);
            }

            protected override void DeSerialize(IInput input)
            {
                Name = input.ReadString();
                Values = input.ReadInt32List();
                Time = input.ReadDateTime();
            }
        }

        static Record Sample(int version)
        {
            Record r = new Record();
            r.DataVersion = version;
            r.Name = "ミナ";
            r.Values = new List<int> { 1, -2, 300000 };
            r.Time = new DateTime(2026, 12, 18, 12, 0, 0, DateTimeKind.Utc);
            return r;
        }

        [Fact]
        public void SerializableObjectRoundTripsAndRefusesOtherVersion()
        {
            string text = Sample(3).Serialize(4242);
            Assert.StartsWith("$03", text);
            Assert.NotEqual(Sample(3).Serialize(4243), text);

            Record same = new Record();
            same.DataVersion = 3;
            Assert.True(same.DeSerialize(text, 4242));
            Assert.False(same.IsEmpty);
            Assert.Equal("ミナ", same.Name);
            Assert.Equal(new List<int> { 1, -2, 300000 }, same.Values);
            Assert.Equal(Sample(3).Time, same.Time);

            Record older = new Record();
            Assert.False(older.DeSerialize(text, 4242));
            Assert.True(older.IsEmpty);
            Assert.Null(older.Name);
        }

        [Fact]
        public void RequestCommandRoundTripsThroughSerializer()
        {
            Serializer serializer = new Serializer();
            RandomShop.PurchaseRequest request = new RandomShop.PurchaseRequest();
            request.Index = 2;
            request.ID = 1301;

            ICommand copy = serializer.DeSerialize(serializer.Serialize(request));

            RandomShop.PurchaseRequest back = Assert.IsType<RandomShop.PurchaseRequest>(copy);
            Assert.Equal(2, back.Index);
            Assert.Equal(1301, back.ID);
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
            response.List = new List<ISyncData> { player, null, rescue };

            Gacha.DrawResponse back = (Gacha.DrawResponse)serializer.DeSerialize(serializer.Serialize(response));

            Assert.Equal(3, back.List.Count);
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
