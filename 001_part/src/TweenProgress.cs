/*
 * Tweens a UIProgressBar value from its value at Begin to a target value; for example, going from
 * 0.2 to 1 it reads 0.6 at factor 0.5.
 */
using UnityEngine;

using Veltetor.CSAGA;

/// <summary>
/// Tween the UIProgress value.
/// </summary>

public class TweenProgress : UITweener
{
	float from, to;
	
	UIProgressBar progressBar;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		progressBar.value = Mathf.Lerp(from, to, factor);
	}


	static public TweenProgress Begin (UIProgressBar progressBar, float duration, float to)
	{
		TweenProgress comp = UITweener.Begin<TweenProgress>(progressBar.gameObject, duration);
		comp.progressBar = progressBar;
		comp.from = progressBar.value;
		comp.to = to;

		// A zero or negative duration jumps straight to the end value and disables the tween.
		if (duration <= 0f) {
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}
}
