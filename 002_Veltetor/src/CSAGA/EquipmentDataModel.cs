/*
 * Declares a callback that receives one long serial on equipment change.
 */
namespace Veltetor.CSAGA
{
	public delegate void EquipmentChangeDelegate(long serial);
}
