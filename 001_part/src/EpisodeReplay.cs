/*
 * Lists episodes as Interactive records through a plain list provider, with each row labelled by
 * the name of the event it calls.
 */
using System.Collections.Generic;
using UnityEngine;
using Veltetor.CSAGA.ConstData;

/// <summary>
/// エピソード再生ページ
/// </summary>
public class EpisodeReplay : Stage
{

}

public class EpisodeReplayData
{
	
}

public class EpisodeReplayDataProvider : IItemDataProvider<Interactive>
{
	List<Interactive> list;
	public EpisodeReplayDataProvider(List<Interactive> _list)
	{
		list = _list;
	}

	public event System.Action OnChange;

	public
	int Count
	{
		get
		{
			// A null list reports no items.
			return list == null ? 0 : list.Count;
		}
	}
	
	public
	Interactive this[int index]
	{
		get
		{
			// An index past the end yields null instead of throwing.
			if(index >= Count) return null;
			return list[index];
		}
	}
}

public class EpisodeReplayItemRenderer : ItemRenderer<Interactive>
{
	Interactive interactive;
	public UILabel nameLabel;

	protected override void ApplyChange(Interactive data)
	{
		interactive = data;
		// The label shows the name of the event this entry calls.
		nameLabel.text = ConstData.GetEventName(interactive.n_CALL_EVENT);
	}
	
	void OnClick()
	{
	}
}
