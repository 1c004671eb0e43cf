/*
 * A store product: store ID, name, price text and bonus gems.
 */
namespace Veltetor.CSAGA.Internal
{
    /// <summary>
    /// Holds a store product's ID, display name, price text and bonus count.
    /// </summary>
    public class IAPProductObj : ISerializable
    {
        public string ProductID = string.Empty;
        public string ProductName = string.Empty;
        /// <summary>
        /// The price is kept as text as received, not as a number, so it is shown as is rather than
        /// calculated with.
        /// </summary>
        public string Price = string.Empty;
        public int Bonus;

        public void Serialize(IOutput output)
        {
            // Three strings then one int; DeSerialize must read them in the same order.
            output.Write(ProductID);
            output.Write(ProductName);
            output.Write(Price);
            output.Write(Bonus);
        }

        public void DeSerialize(IInput input)
        {
            ProductID = input.ReadString();
            ProductName = input.ReadString();
            Price = input.ReadString();
            Bonus = input.ReadInt32();
        }
    }
}
