/*
 * The enabled tactics IDs.
 */
using System.Collections.Generic;

namespace Veltetor.CSAGA.Internal
{
    /// <summary>
    /// Holds a plain list of tactics IDs as one serializable object.
    /// </summary>
    public class TacticsInfoObj : SerializableObject
    {
        public List<int> List = new List<int>();

        protected override void Serialize(IOutput output)
        {
            output.Write(List);
        }

        protected override void DeSerialize(IInput input)
        {
            // Replaces the list entirely with the loaded one rather than adding to it.
            List = input.ReadInt32List();
        }
    }
}
