/*
 * Drops the object from y 620 to y -240 over one second along dropCurve, then shows and plays the
 * hidden light effect.
 */
using UnityEngine;

public class GemDropAnim : MonoBehaviour 
{
	public FXController light;
	public AnimationCurve dropCurve;

	void Start () 
	{
		Go ();
	}

	void Go()
	{
		transform.localPosition = new Vector3 (0, 620, 0);
		TweenY ty= TweenY.Begin (gameObject, 1f, -240f);
		ty.ignoreTimeScale = false;
		ty.animationCurve = dropCurve;
		EventDelegate.Set (ty.onFinished, DropEnd);

		NGUITools.SetActive (light.gameObject, false);
	}

	void DropEnd()
	{
		NGUITools.SetActive (light.gameObject, true); 
		light.Play ();

	}

	void Update () 
	{
		
	}
}
