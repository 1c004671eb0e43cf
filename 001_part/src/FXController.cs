using UnityEngine;

// An effect object of the fight; FightResLoader keeps it and takes it back after playing.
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
