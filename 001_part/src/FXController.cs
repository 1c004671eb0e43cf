/*
 * Activates the effect object; the owner overload also passes it to RecycleFX.
 */
using UnityEngine;

public class FXController : MonoBehaviour
{
	public string FXName;

	public void Play()
	{
		NGUITools.SetActive(gameObject, true);
	}

	public void Play(FightResLoader owner)
	{
		Play();
		owner.RecycleFX(this);
	}

	public void Fly(float duration, bool upToDown)
	{
	}
}
