/*
 * Lists a copy of the current setup node's children, so that node's List must not be null.
 */
using System.Collections.Generic;
using UnityEngine;
using Veltetor.CSAGA;
using Veltetor.CSAGA.Internal;
using Veltetor.CSAGA.Data;

public class SetupList : MonoBehaviour
{
	public ItemList itemList;

	// Use this for initialization
	void Start ()
	{
		var list = new List<SetupData>(Singleton<Context>.Instance.SetupData.List);
		
		itemList.Setup(list);
	}
}
