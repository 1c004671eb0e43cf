/*
 * Declares callback signatures for account publish and account transfer begin notifications.
 */
namespace Veltetor.CSAGA
{
    public delegate void AccountPublishDelegate(string token);

	public delegate void AccountTransferBeginDelegate(string publicId, string name,int rank, int gem);
}
