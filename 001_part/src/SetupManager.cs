/*
 * Holds the settings menu provider, made in Awake, and forwards page moves and Reset to it.
 * Current finds the SetupPage in the scene on first use and caches it.
 */
using UnityEngine;
using Veltetor.CSAGA;
using Veltetor.CSAGA.ConstData;

/// <summary>
/// 設定画面
/// </summary>
public class SetupManager : Singleton<SetupManager>
{
	SetupDataProvider dataProvider;
	public IItemDataProvider<SetupData> DataProvider { get { return dataProvider; } }
	public SetupData CurrentData { get { return dataProvider.Current; } }
	SetupPage current;
	public SetupPage Current
	{
		get
		{
			// Searches the scene only while no page is cached.
			if(current == null) current = GameObject.FindObjectOfType<SetupPage>();
			return current;
		}
	}

	public
	void Reset()
	{
		dataProvider.Reset();
	}
	
	public
	bool PrevPage()
	{
		return dataProvider.Prev();
	}
	
	public
	void NextPage(int index)
	{
		dataProvider.Next(index);
	}

	void Awake()
	{
		dataProvider = new SetupDataProvider();
	}
}
