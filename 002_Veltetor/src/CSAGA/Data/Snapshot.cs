/*
 * Binds the generic snapshot to Card, the form Fellow deserializes.
 */
using Veltetor.CSAGA.Internal;

namespace Veltetor.CSAGA.Data
{
	public class Snapshot : SnapshotObj<Card>
	{
	}
}
