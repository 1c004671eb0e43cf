using Veltetor.CSAGA.Data;
using Veltetor.CSAGA;
using UnityEngine;

/// <summary>
/// ギフト一覧
/// </summary>
public class GiftList : ItemList
{
	/// <summary>
	/// 開始
	/// </summary>
	protected override void OnStart()
	{
		base.OnStart();
	}
}
