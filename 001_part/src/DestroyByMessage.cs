/*
 * Destroys this object when any message in msgList arrives; it subscribes in Start and
 * unsubscribes in OnDestroy.
 */
using UnityEngine;

using Veltetor.CSAGA;

public class DestroyByMessage : MonoBehaviour
{
	public MessageID[] msgList;

	void Start()
	{
		foreach (var msg in msgList) {
			Message.AddListener(msg, OnMessage);
		}
	}

	void OnDestroy()
	{
		foreach (var msg in msgList) {
			Message.RemoveListener(msg, OnMessage);
		}
	}

	void OnMessage()
	{
		Destroy(gameObject);
	}
}
