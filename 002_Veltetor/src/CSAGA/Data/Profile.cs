/*
 * The account kept on the device: the player's public ID.
 */
namespace Veltetor.CSAGA.Data
{
    public class Profile : LocalObject<Profile>
    {
        public string PublicID = string.Empty;

        internal override LocalKey LocalKey
        {
            get { return LocalKey.Profile; }
        }

        protected override void Serialize(IOutput output)
        {
            output.Write(PublicID);
        }

        protected override void DeSerialize(IInput input)
        {
            PublicID = input.ReadString();
        }
    }
}
