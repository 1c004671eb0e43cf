/*
 * A player's public snapshot. ID, Data (the serialized form) and UpdateTime describe the envelope
 * as the server lists it; Name, Favorite and Equipments are what Data holds once deserialized.
 */
using System;
using System.Collections.Generic;

namespace Veltetor.CSAGA.Internal
{
    public class SnapshotObj<T> : SerializableObject where T : CardObj, new()
    {
        public class Reference
        {
            public T Obj;
        }

        public string ID;
        public string Data;
        public DateTime UpdateTime = DateTime.MinValue;

        public string Name = string.Empty;
        public Reference Favorite = new Reference();
        public List<EquipmentObj> Equipments = new List<EquipmentObj>();

        protected override void Serialize(IOutput output)
        {
            output.Write(Name);
            output.Write(Favorite.Obj);
            output.Write(Equipments);
        }

        protected override void DeSerialize(IInput input)
        {
            Name = input.ReadString();
            Favorite = new Reference { Obj = input.Read<T>() };
            Equipments = input.ReadList<EquipmentObj>();
        }
    }
}
