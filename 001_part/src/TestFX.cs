/*
 * Plays the assigned FX each time OnClick is invoked.
 */
using UnityEngine;

public class TestFX : MonoBehaviour 
{

	public FXController fx;

	public void OnClick()
	{
		fx.Play ();
	}
		
}
