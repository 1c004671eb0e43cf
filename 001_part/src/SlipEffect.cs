/*
 * Moves this object with an NGUI TweenPosition from its current position, or from the from field
 * when a reset flag applies, to the to field after delay. It then calls onEnd and, if destroyOnEnd
 * is set, destroys itself. IsStarted becomes true once Start has run.
 */
using System;
using UnityEngine;

// 滑动效果只能作用于NGUI有效
public class SlipEffect : MonoBehaviour
{
	public Action onEnd;	// 结束回调

	public bool playOnStart;	// 是否在开始时播放
	public bool destroyOnEnd;	// 结束后销毁
	public bool resetOnPlay;	// 在播放开始时重置位置
	public bool resetOnStart;	// 在开始时重置位置

	public Vector3 from = Vector3.zero;
	public Vector3 to = Vector3.zero;
	public float duration = 0.2f;
	public float delay = 0f;

	GameObject cachedGameObject = null;

	public bool IsStarted
	{
		get;
		private set;
	}

	private void Awake()
	{
		cachedGameObject = gameObject;
	}

	private void Start()
	{
		if (resetOnStart) {
			transform.localPosition = from;
		}
		if (playOnStart) {
			Play();
		}

		IsStarted = true;
	}

	public void Play()
	{
		if (cachedGameObject == null) {
			return;
		}
		var onFinished = new EventDelegate(OnTweenFinished);
		// The finish handler is one-shot, so each Play reports its end once.
		onFinished.oneShot = true;
		if (resetOnPlay) {
			transform.localPosition = from;
		}
		var tween = TweenPosition.Begin(gameObject, duration, to);
		tween.delay = delay;
		tween.AddOnFinished(onFinished);
	}

	void OnTweenFinished()
	{
		if (onEnd != null) {
			onEnd();
		}

		if (destroyOnEnd) {
			// Clearing the cache makes any later Play call return at once.
			cachedGameObject = null;
			Destroy(gameObject);
		}
	}
}
