/*
 * Lays out tracked child objects on a grid of cellWidth by cellHeight, filling maxPerLine cells
 * along the arrangement axis before it starts a new line. Children enter the list through AddChild
 * and leave through RemoveChild or RemoveAllChildren, which also destroy them. Sort reorders the
 * list and calls ApplyChange(true). OnChange places every listed child in list order and keeps its
 * z.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Veltetor.CSAGA;

// 按行列排列子物体的容器
public class ArrangedContainer : UIBase
{
	public enum ARRANGEMENT
	{
		Horizontal,
		Vertical
	}

	public enum DIRECTION
	{
		TopLeft,
		TopRight,
		BottomLeft,
		BottomRight
	}

	public float cellWidth;
	public float cellHeight;
	public Vector2 startPos = Vector2.zero;	// 容器起始位置

	// 属性参数
	public ARRANGEMENT arrangement;	
	public int maxPerLine;
	public DIRECTION direction;
	public bool alignCenter;
	public bool flexible;

	/// <summary>
	/// Only objects added through AddChild are positioned or destroyed here; other transform
	/// children are left alone.
	/// </summary>
	List<GameObject> children = new List<GameObject>();

	// 添加新孩子
	public T AddChild<T>() where T : Component
	{
		var child = NGUITools.AddChild<T>(gameObject);
		children.Add(child.gameObject);

		return child;
	}

	public void AddChild(GameObject go)
	{
		UIUtils.SetIdentity(gameObject, go);
		children.Add(go);
	}

	// 移除孩子
	public void RemoveChild(GameObject obj)
	{
		if (children.Remove(obj)) {
			NGUITools.Destroy(obj);
		}
	}
	
	// 移除所有孩子
	public void RemoveAllChildren()
	{
		if (children.Count == 0) {
			return;
		}

		foreach (var child in children) {
			NGUITools.Destroy(child);
		}

		//这个列表是管理状态的唯一值，销毁后应不保留列表
		children = new List<GameObject>();
	}

	// 重新排序
	public void Sort(Comparison<GameObject> comparison)
	{
		children.Sort(comparison);
		ApplyChange(true);
	}
	
	// 重新排序
	public void Sort(IComparer<GameObject> comparison)
	{
		children.Sort(comparison);
		ApplyChange(true);
	}

	protected override void OnChange()
	{
		base.OnChange();

		Vector2 offset = new Vector2(startPos.x, startPos.y);
		// Centering shifts the start back by half the span of one line. For example, take a
		// horizontal layout with maxPerLine 3, flexible set, five children and cellWidth 100:
		// min(3,5)=3 cells give a span of 2*100, so offset.x -= 100 and the first row sits at
		// -100, 0 and 100.
		if (alignCenter) {
			var totalChildren = 0;
			if (maxPerLine > 0) {
				if (flexible) {
					totalChildren = Mathf.Min(maxPerLine, children.Count);
				} else {
					totalChildren = maxPerLine;
				}
			} else {
				totalChildren = children.Count;
			}
			if (totalChildren > 0) {
				totalChildren--;
			}
			if (arrangement == ARRANGEMENT.Horizontal) {
				offset.x -= cellWidth * totalChildren / 2;
			} else {
				offset.y += cellHeight * totalChildren / 2;
			}
		}

		var x = 0;
		var y = 0;
	
		var gap = CalcCellGap();
		foreach (var node in children) {
			var tran = node.transform;
			var oldZ = tran.localPosition.z;
			// A vertical arrangement swaps the roles, so the in-line index moves along y and the
			// line index moves along x.
			Vector3 pos = (arrangement == ARRANGEMENT.Horizontal) ? new Vector3(gap.x * x + offset.x, gap.y * y + offset.y, oldZ) : new Vector3(gap.x * y + offset.x, gap.y * x + offset.y, oldZ);
			tran.localPosition = pos;

			// With maxPerLine at 0 or below the line never wraps, so all children share one line.
			if (++x >= maxPerLine && maxPerLine > 0) {
				x = 0;
				++y;
			}	
		}
	}

	// 计算每个cell之间的相对距离
	private Vector2 CalcCellGap()
	{
		switch (direction) {
		case DIRECTION.TopLeft:
			return new Vector2(cellWidth, -cellHeight);
		case DIRECTION.TopRight:
			return new Vector2(-cellWidth, -cellHeight);
		case DIRECTION.BottomLeft:
			return new Vector2(cellWidth, cellHeight);
		case DIRECTION.BottomRight:
			return new Vector2(-cellWidth, cellHeight);
		default:
			return new Vector2(cellWidth, -cellHeight);
		}
	}
}
