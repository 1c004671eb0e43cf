/*
 * Turns the Setup table into a menu tree nested by main, sub and event codes, skipping banner
 * rows, and exposes the current node's children as a list. Next, Prev and Reset move the current
 * node and raise OnChange. The Memory node's children are rebuilt from chapters with cleared
 * quests on each Reset.
 */
using System.Collections.Generic;
using System.Linq;
using Veltetor.CSAGA;
using Veltetor.CSAGA.ConstData;
using Veltetor.CSAGA.Data;
using UnityEngine;

public enum SetupFunction
{
	None		= 0,
	System		= 1,
	Gallery		= 2,
	Item		= 3,
	Equipment	= 4,
	Name		= 5,
	Tutorial	= 6,
	Memory		= 7,
	HomePage	= 8,
	Link		= 9,
	Reset		= 10,
	Repair		= 11,
	Publish		= 12,
	Banner		= 1001,
}

/// <summary>
/// 设置目录数据提供者
/// </summary>
public class SetupDataProvider : IItemDataProvider<SetupData>
{
	SetupData root;
	/// <summary>
	/// The node whose children the provider exposes.
	/// </summary>
	SetupData current;
	/// <summary>
	/// The node whose function is Memory, set while the tree is built.
	/// </summary>
	SetupData memory;
	
	public event System.Action OnChange;
	
	public SetupData Current
	{
		get
		{
			return current;
		}
	}
	
	public int Count
	{
		get
		{
			return current.List != null ? current.List.Count : 0;
		}
	}
	
	public SetupData this[int index]
	{
		get
		{
			// A leaf with no child list reports 0 items and returns null.
			if(current.List == null) return null;
			return current.List[index];
		}
	}

	public
	SetupDataProvider()
	{
		GenerateData();
		current = root;
	}
	
	public
	void Reset()
	{
		current = root;
		RebuildMemoryList();
		TriggerOnChange();
	}
	
	public
	void Next(int index)
	{
		current = current.List[index];
		TriggerOnChange();
	}
	
	public
	bool Prev()
	{
		// The root has no owner, so Prev returns false there.
		if(current.Owner == null) return false;
		current = current.Owner;
		TriggerOnChange();
		return true;
	}

	void TriggerOnChange()
	{
		if(OnChange != null) OnChange();
	}

	void Print(SetupData root)
	{
		Debug.LogWarning(string.Format("---------- group = {0}, text = {1}, action = {2}", root.Group, root.Text, root.Action));
		if(root.List == null) return ;
		foreach(SetupData child in root.List)
		{
			Debug.Log(child.Text);
			Print(child);
		}
	}
	
	void GenerateData()
	{
		root = new SetupData();
		root.Layer = 0;
		root.Action = SetupData.ACTION.MENU;
		foreach(Setup setup in ConstData.Tables.Setup.Select())
		{
			if(setup.n_FUNCTION == (int)SetupFunction.Banner) continue ;
			Add(root, setup);
		}
	}
	
	void Add(SetupData parent, Setup origin)
	{
		if(parent.List == null) parent.List = new List<SetupData>();

		// The depth picks the code: main at 1, sub at 2, event at 3. Code 0 ends the path. For
		// main 2, sub 5, event 0: node 2 is made, the row re-added into it, node 5 made under it,
		// then the action of node 5 is set.
		int layer = parent.Layer + 1;
		int code = 0;
		switch(layer)
		{
			case 1: code = origin.n_MAIN; break;
			case 2: code = origin.n_SUB; break;
			case 3: code = origin.n_EVENT; break;
		}
		
		if(code != 0)
		{
			bool add_before = false;
			foreach(SetupData item in parent.List)
			{
				if(item.Group == code)
				{
					add_before = true;
					Add(item, origin);
					break;
				}
			}
			
			if(!add_before)
			{
				SetupData setup = new SetupData();
				setup.Origin = origin;
				setup.Owner = parent;
				setup.Layer = layer;
				setup.Group = code;
				setup.Action = SetupData.ACTION.MENU;
				parent.List.Add(setup);
				Add(parent, origin);
			}
		}
		else
		{
			// A node ends up as a message, a memory menu or a function entry according to its
			// Function.
			switch(parent.Function)
			{
			case SetupFunction.Tutorial:
				parent.Action = SetupData.ACTION.MESSAGE;
				break ;
			case SetupFunction.Memory:
				parent.Action = SetupData.ACTION.MENU;
				memory = parent;
				break ;
			default:
				parent.Action = SetupData.ACTION.FUNCTION;
				break ;
			}
		}
	}
	
	void RebuildMemoryList()
	{
		// Earlier chapter entries are discarded.
		memory.List = new List<SetupData>();
		AddChapter(memory);
	}
	
	void AddChapter(SetupData parent)
	{
		int layer = parent.Layer + 1;
		// Each chapter lists only interactives whose quest is cleared; the first becomes its own
		// Interactive, and chapters with none are left out. Both chapter sources are handled the
		// same way.
		foreach(Chapter chapter in Singleton<QuestManager>.Instance.ChaperList.Values.SelectMany(list => list))
		{
			SetupData data = new SetupData();
			data.Owner = parent;
			data.Layer = layer;
			data.Action = SetupData.ACTION.MENU;
			data.List = new List<SetupData>();
			foreach(Interactive interactive in chapter.MemoryList)
			{
				if(!GameSystem.Service.QuestInfo[interactive.n_QUEST].IsCleared) continue;
				if(data.Interactive == null) data.Interactive = interactive;
				
				AddMemory(data, interactive);
			}
			if(data.Interactive != null) parent.List.Add(data);
		}
		foreach(MemoryList chapter in Singleton<QuestManager>.Instance.MemoryList)
		{
			SetupData data = new SetupData();
			data.Owner = parent;
			data.Layer = layer;
			data.Action = SetupData.ACTION.MENU;
			data.List = new List<SetupData>();
			foreach(Interactive interactive in chapter.List)
			{
				if(!GameSystem.Service.QuestInfo[interactive.n_QUEST].IsCleared) continue;
				if(data.Interactive == null) data.Interactive = interactive;
				
				AddMemory(data, interactive);
			}
			if(data.Interactive != null) parent.List.Add(data);
		}
	}
	/// <summary>
	/// A leaf that runs a function for one interactive.
	/// </summary>
	void AddMemory(SetupData parent, Interactive interactive)
	{
		SetupData data = new SetupData();
		data.Owner = parent;
		data.Layer = parent.Layer + 1;
		data.Action = SetupData.ACTION.FUNCTION;
		data.Interactive = interactive;
		parent.List.Add(data);
	}
}
