/*
 * The sync data that commands carry: each holds one change of the player's data.
 * Fields are written and read in the order they are declared.
 */
using System;
using System.Collections.Generic;

namespace Veltetor.CSAGA
{
    /// <summary>
    /// Carries an int key and a string, and is the only sync data here whose Type is
    /// SyncType.Advance; every other class in this file reports SyncType.Runtime.
    /// </summary>
    public class Backup : ISyncData
    {
        public int Key;
        public string Data;

        public SyncType Type
        {
            get { return SyncType.Advance; }
        }

        public void Serialize(IOutput output)
        {
            // Serialize and DeSerialize must stay in step: a field written but not read, or read
            // at another width, shifts every later read in the stream.
            output.Write(Key);
            output.Write(Data);
        }

        public void DeSerialize(IInput input)
        {
            Key = input.ReadInt32();
            Data = input.ReadString();
        }
    }

    public class SyncPlayer : ISyncData
    {
        /// <summary>
        /// May be null: SafeWrite and SafeRead put a presence flag before the value, and with
        /// InputStream a false flag reads back as default, leaving Diff null.
        /// </summary>
        public PropertyDiff Diff;

        public SyncType Type
        {
            get { return SyncType.Runtime; }
        }

        public void Serialize(IOutput output)
        {
            output.SafeWrite(Diff);
        }

        public void DeSerialize(IInput input)
        {
            Diff = input.SafeRead<PropertyDiff>();
        }
    }

    public class SyncCard : ISyncData
    {
        /// <summary>
        /// New cards come in full and changes to existing cards come as diffs; with InputStream
        /// each list is read after an int32 count, and a negative count gives a null list rather
        /// than an empty one.
        /// </summary>
        public List<Internal.CardObj> AddList;
        public List<CardDiff> UpdateList;

        public SyncType Type
        {
            get { return SyncType.Runtime; }
        }

        public void Serialize(IOutput output)
        {
            output.Write(AddList);
            output.Write(UpdateList);
        }

        public void DeSerialize(IInput input)
        {
            AddList = input.ReadList<Internal.CardObj>();
            UpdateList = input.ReadList<CardDiff>();
        }
    }

    public class SyncItem : ISyncData
    {
        /// <summary>
        /// Item objects travel as one list, with no separate add, delete or update parts.
        /// </summary>
        public List<Internal.ItemObj> List;

        public SyncType Type
        {
            get { return SyncType.Runtime; }
        }

        public void Serialize(IOutput output)
        {
            output.Write(List);
        }

        public void DeSerialize(IInput input)
        {
            List = input.ReadList<Internal.ItemObj>();
        }
    }

    public class SyncEquipment : ISyncData
    {
        public List<Internal.EquipmentObj> AddList;
        /// <summary>
        /// Read back with ReadInt64List, so this is a counted run of 64-bit values rather than full
        /// objects.
        /// </summary>
        public List<long> DeleteList;
        public List<EquipmentDiff> UpdateList;

        public SyncType Type
        {
            get { return SyncType.Runtime; }
        }

        public void Serialize(IOutput output)
        {
            // The lists go out as add, delete, update, and DeSerialize reads the same three in
            // that order.
            output.Write(AddList);
            output.Write(DeleteList);
            output.Write(UpdateList);
        }

        public void DeSerialize(IInput input)
        {
            AddList = input.ReadList<Internal.EquipmentObj>();
            DeleteList = input.ReadInt64List();
            UpdateList = input.ReadList<EquipmentDiff>();
        }
    }

    public class SyncLimitedQuest : ISyncData
    {
        public List<Internal.LimitedQuestObj> List;

        public SyncType Type
        {
            get { return SyncType.Runtime; }
        }

        public void Serialize(IOutput output)
        {
            output.Write(List);
        }

        public void DeSerialize(IInput input)
        {
            List = input.ReadList<Internal.LimitedQuestObj>();
        }
    }

    public class SyncEventPoint : ISyncData
    {
        public SyncType Type
        {
            get { return SyncType.Runtime; }
        }

        /// <summary>
        /// Serialize and DeSerialize do nothing, so this sync data has an empty payload and a read
        /// leaves the object as constructed.
        /// </summary>
        public void Serialize(IOutput output) { }

        public void DeSerialize(IInput input) { }
    }

    public class SyncRescue : ISyncData
    {
        public int Count;
        /// <summary>
        /// With InputStream this is read back through DateTime.FromBinary of a 64-bit value, which
        /// keeps its Kind.
        /// </summary>
        public DateTime UpdateTime;

        public SyncType Type
        {
            get { return SyncType.Runtime; }
        }

        public void Serialize(IOutput output)
        {
            output.Write(Count);
            // With InputStream the payload is 12 bytes: 4 for Count and 8 for UpdateTime.
            output.Write(UpdateTime);
        }

        public void DeSerialize(IInput input)
        {
            Count = input.ReadInt32();
            UpdateTime = input.ReadDateTime();
        }
    }

    public class SyncMission : ISyncData
    {
        public long Serial;
        public int Index;
        public int SubjectID;
        public int Count;

        public SyncType Type
        {
            get { return SyncType.Runtime; }
        }

        public void Serialize(IOutput output)
        {
            // With InputStream the payload is 20 bytes: 8 for Serial and 4 each for Index,
            // SubjectID and Count; reading Serial as an int32 would misalign the other three.
            output.Write(Serial);
            output.Write(Index);
            output.Write(SubjectID);
            output.Write(Count);
        }

        public void DeSerialize(IInput input)
        {
            Serial = input.ReadInt64();
            Index = input.ReadInt32();
            SubjectID = input.ReadInt32();
            Count = input.ReadInt32();
        }
    }

    public class SyncFavorite : ISyncData
    {
        public SyncType Type
        {
            get { return SyncType.Runtime; }
        }

        /// <summary>
        /// Empty payload, as in SyncEventPoint.
        /// </summary>
        public void Serialize(IOutput output) { }

        public void DeSerialize(IInput input) { }
    }

    public class SyncPlatform : ISyncData
    {
        public SyncType Type
        {
            get { return SyncType.Runtime; }
        }

        /// <summary>
        /// Empty payload, as in SyncEventPoint.
        /// </summary>
        public void Serialize(IOutput output) { }

        public void DeSerialize(IInput input) { }
    }

    public class SyncInfinity : ISyncData
    {
        public int EventID;
        public long Seed;
        public DateTime BeginTime;
        public int Point;
        public DateTime UpdateTime;

        public SyncType Type
        {
            get { return SyncType.Runtime; }
        }

        public void Serialize(IOutput output)
        {
            // With InputStream the payload is 4 + 8 + 8 + 4 + 8 = 32 bytes, in this order.
            output.Write(EventID);
            output.Write(Seed);
            output.Write(BeginTime);
            output.Write(Point);
            output.Write(UpdateTime);
        }

        public void DeSerialize(IInput input)
        {
            EventID = input.ReadInt32();
            Seed = input.ReadInt64();
            BeginTime = input.ReadDateTime();
            Point = input.ReadInt32();
            UpdateTime = input.ReadDateTime();
        }
    }

    public class SyncInfinityPoint : ISyncData
    {
        /// <summary>
        /// Point and UpdateTime have the same types and order as the last two fields of
        /// SyncInfinity.
        /// </summary>
        public int Point;
        public DateTime UpdateTime;

        public SyncType Type
        {
            get { return SyncType.Runtime; }
        }

        public void Serialize(IOutput output)
        {
            output.Write(Point);
            output.Write(UpdateTime);
        }

        public void DeSerialize(IInput input)
        {
            Point = input.ReadInt32();
            UpdateTime = input.ReadDateTime();
        }
    }

    public class SyncSocialPurchase : ISyncData
    {
        /// <summary>
        /// Read back as an int32 followed by a DateTime, the same layout as SyncInfinityPoint.
        /// </summary>
        public int AricleID;
        public DateTime Timestamp;

        public SyncType Type
        {
            get { return SyncType.Runtime; }
        }

        public void Serialize(IOutput output)
        {
            output.Write(AricleID);
            output.Write(Timestamp);
        }

        public void DeSerialize(IInput input)
        {
            AricleID = input.ReadInt32();
            Timestamp = input.ReadDateTime();
        }
    }

    public class SyncDailyFP : ISyncData
    {
        public SyncType Type
        {
            get { return SyncType.Runtime; }
        }

        /// <summary>
        /// Empty payload, as in SyncEventPoint.
        /// </summary>
        public void Serialize(IOutput output) { }

        public void DeSerialize(IInput input) { }
    }

    public class SyncDailyEventPoint : ISyncData
    {
        public SyncType Type
        {
            get { return SyncType.Runtime; }
        }

        /// <summary>
        /// Empty payload, as in SyncEventPoint.
        /// </summary>
        public void Serialize(IOutput output) { }

        public void DeSerialize(IInput input) { }
    }

    public class SyncQuestHistory : ISyncData
    {
        public SyncType Type
        {
            get { return SyncType.Runtime; }
        }

        /// <summary>
        /// Empty payload, as in SyncEventPoint.
        /// </summary>
        public void Serialize(IOutput output) { }

        public void DeSerialize(IInput input) { }
    }

    public class SyncCrusade : ISyncData
    {
        /// <summary>
        /// Same field types and layout as SyncRescue: an int32 count, then a DateTime.
        /// </summary>
        public int Count;
        public DateTime UpdateTime;

        public SyncType Type
        {
            get { return SyncType.Runtime; }
        }

        public void Serialize(IOutput output)
        {
            output.Write(Count);
            output.Write(UpdateTime);
        }

        public void DeSerialize(IInput input)
        {
            Count = input.ReadInt32();
            UpdateTime = input.ReadDateTime();
        }
    }

    public class SyncSharedQuest : ISyncData
    {
        public SyncType Type
        {
            get { return SyncType.Runtime; }
        }

        /// <summary>
        /// Empty payload, as in SyncEventPoint.
        /// </summary>
        public void Serialize(IOutput output) { }

        public void DeSerialize(IInput input) { }
    }

    public class SyncFaith : ISyncData
    {
        /// <summary>
        /// Faith objects travel as one counted list; with InputStream a negative count reads back
        /// as a null list.
        /// </summary>
        public List<Internal.FaithObj> List;

        public SyncType Type
        {
            get { return SyncType.Runtime; }
        }

        public void Serialize(IOutput output)
        {
            output.Write(List);
        }

        public void DeSerialize(IInput input)
        {
            List = input.ReadList<Internal.FaithObj>();
        }
    }

    public class SyncTactics : ISyncData
    {
        /// <summary>
        /// The whole payload is this one int32.
        /// </summary>
        public int TacticsID;

        public SyncType Type
        {
            get { return SyncType.Runtime; }
        }

        public void Serialize(IOutput output)
        {
            output.Write(TacticsID);
        }

        public void DeSerialize(IInput input)
        {
            TacticsID = input.ReadInt32();
        }
    }

    public class SyncChallenge : ISyncData
    {
        public SyncType Type
        {
            get { return SyncType.Runtime; }
        }

        /// <summary>
        /// Empty payload, as in SyncEventPoint.
        /// </summary>
        public void Serialize(IOutput output) { }

        public void DeSerialize(IInput input) { }
    }

    public class SyncQuest : ISyncData
    {
        /// <summary>
        /// Two int32 values, QuestID then Complex, 8 bytes in all with InputStream.
        /// </summary>
        public int QuestID;
        public int Complex;

        public SyncType Type
        {
            get { return SyncType.Runtime; }
        }

        public void Serialize(IOutput output)
        {
            output.Write(QuestID);
            output.Write(Complex);
        }

        public void DeSerialize(IInput input)
        {
            QuestID = input.ReadInt32();
            Complex = input.ReadInt32();
        }
    }
}
