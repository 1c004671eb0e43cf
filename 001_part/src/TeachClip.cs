/*
 * Shows tutorial pages in a Navigator with previous, next and close buttons. TeachContent carries
 * a text and either a ready texture or a path that is loaded under TUTORIAL/. Init must be called
 * with the pages and a close callback, and Close runs that callback before destroying the clip.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Veltetor.CSAGA;
using Veltetor.CSAGA.ConstData;
using Veltetor.CSAGA.GameSource;

public class TeachContent
{
	public string text;
	public Texture2D texture;
	public string path;

	public TeachContent(string word)
	{
		text = word;
		texture = null;
	}

	public TeachContent(string word, Texture2D tex)
	{
		text = word;
		texture = tex;
	}

	//pic 形式为 aaa/bbb
	public TeachContent(string word, string pic)
	{
		text = word;
		texture = null;
		path = pic;
	}
}

public class TeachClip : MonoBehaviour
{
	public GameObject blocker;
	public GameObject closeBtn;
	public Navigator navigator;

	public GameObject leftArrow;
	public GameObject rightArrow;

	Action closeCallback;	// 关闭的回调
	private void Awake()
	{
		UIEventListener.Get(closeBtn).onClick = Close;

		UIEventListener.Get(leftArrow).onClick = Prev;
		UIEventListener.Get(rightArrow).onClick = Next;

		navigator.OnCurrentChange += OnChange;
	}

	public void Init(List<TeachContent> lst, Action callback)
	{
		closeCallback = callback;
		navigator.current = 0;
		navigator.Setup(lst);

		NGUITools.SetActive(leftArrow, false);
		// The clip opens on the first page, so the left arrow starts hidden and the right arrow
		// shows only when there is more than one page.
		NGUITools.SetActive(rightArrow, (lst.Count > 1));
	}

	void Close(GameObject btn)
	{
		if (closeCallback != null) {
			closeCallback();
		}

		Destroy(gameObject);
	}

	void Prev(GameObject btn)
	{
		navigator.Prev();
	}

	void Next(GameObject btn)
	{
		navigator.Next();
	}

	void OnChange(Navigator nav)
	{
		var total = nav.DataProvider.Count;
		// Example: with three pages, index 1 shows both arrows and index 2 shows only the left
		// arrow. With a single page the arrows keep the state Init gave them.
		if (total > 1) {
			NGUITools.SetActive(leftArrow, (nav.current > 0));
			NGUITools.SetActive(rightArrow, (nav.current < total - 1));
		}
	}
}

public class TeachItemRenderer : ItemRenderer<TeachContent>
{
	protected override void ApplyChange(TeachContent data)
	{
		var tex = GetComponent<UITexture>();

		if (tex != null) {
			// A supplied texture is used first; otherwise the texture is loaded from path.
			if (data.texture != null) {
				tex.mainTexture = data.texture;
			} else {
				Singleton<ResourceManager>.Instance.LoadTexture("TUTORIAL/" + data.path, tex);
			}
		}
	}
}
