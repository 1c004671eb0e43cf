/*
 * Declares a callback that receives a list of Reward values on claim.
 */
using System.Collections.Generic;

namespace Veltetor.CSAGA
{
	public delegate void CooperateMissionClaimDelegate(List<Reward> list);
}
