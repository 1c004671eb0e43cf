/*
 * On an NGUI click, destroys target, or this object itself when no target is set.
 */
using UnityEngine;

public class DestroyButton : MonoBehaviour {

	public GameObject target;
	void OnClick()
	{
		if(target == null){
			target = gameObject;
		}

		Destroy(target);
	}
}
