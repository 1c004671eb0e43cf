/*
 * Trophy entries carry their group key, which TrophyInfo fills from the dictionary key.
 */
using System;
using Veltetor.CSAGA.Internal;

namespace Veltetor.CSAGA.Internal
{
	public class TrophyInfoObj<T> : DictionaryObj<T> where T : TrophyObj, new()
	{
	}
}

namespace Veltetor.CSAGA.Data
{
	public class Trophy : TrophyObj
	{
		public Int32 Group;
	}
}
