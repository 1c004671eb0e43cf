/*
 * Faith entry list with the time the produced material was last claimed.
 */
using System;

namespace Veltetor.CSAGA.Internal
{
    public class FaithInfoObj<T> : ListObj<T> where T : FaithObj, new()
    {
        public DateTime ClaimTime = DateTime.MinValue;

        public FaithInfoObj()
            : base()
        {
        }

        protected override void Serialize(IOutput output)
        {
            base.Serialize(output);
            output.Write(ClaimTime);
        }

        protected override void DeSerialize(IInput input)
        {
            base.DeSerialize(input);
            ClaimTime = input.ReadDateTime();
        }
    }
}
