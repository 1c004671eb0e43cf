/*
 * Defines the serialization contracts: ISerializable objects write themselves to an IOutput and
 * rebuild themselves from an IInput. ISerializer<T> converts whole values to and from byte arrays,
 * streams or these two interfaces. The quest interfaces extend ISerializable so quests, results
 * and event results travel through the same path.
 */
using System.Collections.Generic;
using System.IO;
using System;
using Veltetor;

namespace Veltetor
{
    public interface ISerializable
    {
        void Serialize(IOutput output);
        void DeSerialize(IInput input);
    }

    /// <summary>
    /// Each read here has a matching write on IOutput, so a DeSerialize should read values in the
    /// same order and with the same types that its Serialize wrote them.
    /// </summary>
    public interface IInput
    {
        short ReadInt16();
        int ReadInt32();
        long ReadInt64();
        float ReadFloat();
        string ReadString();
        byte ReadByte();
        byte[] ReadByteArray();
        bool ReadBoolean();
        DateTime ReadDateTime();
        List<int> ReadInt32List();
        List<long> ReadInt64List();
        List<string> ReadStringList();
        /// <summary>
        /// The new() constraint lets implementations construct T before calling its DeSerialize.
        /// </summary>
        T Read<T>() where T : ISerializable,new();

        /// <summary>
        /// Matches IOutput.SafeWrite, just as Read matches Write(ISerializable).
        /// </summary>
        T SafeRead<T>() where T : ISerializable, new();

        List<T> ReadList<T>() where T : ISerializable,new();

        Dictionary<int, int> ReadInt32Dictionary();
        Dictionary<int, T> ReadInt32Dictionary<T>() where T : ISerializable, new();
        Dictionary<long, T> ReadInt64Dictionary<T>() where T : ISerializable, new();

        /// <summary>
        /// Unlike Read and ReadList, the dynamic reads require only IDynamicSerializable and no
        /// new() constraint.
        /// </summary>
        List<T> ReadDynamicList<T>() where T : IDynamicSerializable;
        T ReadDynamic<T>() where T : IDynamicSerializable;
    }

    public interface IOutput
    {
        void Write(string val);
        void Write(short val);
        void Write(int val);        
        void Write(long val);
        void Write(float val);
        void Write(byte val);
        void Write(byte[] val);
        void Write(bool val);
        void Write(DateTime val);
        void Write(List<int> val);
        void Write(List<long> val);
        void Write(List<string> val);
        void Write(ISerializable val);

        void SafeWrite(ISerializable val);

        void Write<T>(List<T> val) where T : ISerializable;

        void Write(Dictionary<int, int> val);
        void Write<T>(Dictionary<int, T> val) where T:ISerializable;
        void Write<T>(Dictionary<long, T> val) where T:ISerializable;

        void DynamicWrite<T>(List<T> val) where T : IDynamicSerializable;
        void DynamicWrite<T>(T val) where T : IDynamicSerializable;
    }

    /// <summary>
    /// Offers three targets in each direction: a byte array, a Stream, or the IOutput and IInput
    /// abstractions.
    /// </summary>
    public interface ISerializer<T>
    {
        byte[] Serialize(T data);

        void Serialize(T data, Stream output);

        void Serialize(T data, IOutput output);

        T DeSerialize(byte[] rawdata);

        T DeSerialize(Stream input);

        T DeSerialize(IInput input);
    }

    /// <summary>
    /// Bundles a finish flag, the quest it belongs to and the per-event results.
    /// </summary>
    public interface IQuestResult:ISerializable
    {
        bool IsFinish
        { 
            get; 
        }

        IQuest Quest
        {
            get;
        }

        List<IQuestEventResult> Results
        {
            get;
        }
    }

    public interface IQuest:ISerializable
    {
        int Rounds
        {
            get;
        }
    }

    /// <summary>
    /// Serializable both through ISerializable and IDynamicSerializable, so results can be written
    /// with Write or DynamicWrite.
    /// </summary>
    public interface IQuestEventResult:ISerializable, IDynamicSerializable
    {
        IQuestEvent Event
        {
            get;
        }
        bool IsSucc
        {
            get;
        }
        bool Continue
        {
            get;
        }
    }
}
