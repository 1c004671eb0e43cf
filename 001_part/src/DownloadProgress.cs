/*
 * Moves a progress bar toward the overall patch download fraction and destroys itself when
 * DownloadEnd arrives.
 */
using UnityEngine;

using Veltetor.CSAGA;

public class DownloadProgress : MonoBehaviour
{
	public UIProgressBar progressBar;
	
	void Start()
	{
		Message.AddListener(MessageID.DownloadEnd, OnDownloadEnd);
		Message.AddListener(MessageID.DownloadProgress, OnDownloadProgress);
	}

	private float progress;
	private float current;

	void FixedUpdate()
	{
		float result = 1;
		if(Singleton<PatchManager>.Instance.DownloadedFileCount < Singleton<PatchManager>.Instance.TotalFileCount)
			result = (Singleton<PatchManager>.Instance.DownloadedFileCount + progress) / Singleton<PatchManager>.Instance.TotalFileCount;
		current = result;
		// The bar only rises, by at most twice the frame time per step, and it snaps to the target
		// when the gap is smaller than that step.
		if (current <= progressBar.value)
			return;

		float delta = current - progressBar.value;
		float tStep = Time.deltaTime*2;
		if(delta < tStep)
			progressBar.value = current;
		else
			progressBar.value += tStep;
		
	}

	void OnDestroy()
	{
		Message.RemoveListener(MessageID.DownloadEnd, OnDownloadEnd);
		Message.RemoveListener(MessageID.DownloadProgress, OnDownloadProgress);
	}

	void OnDownloadProgress(IMessage msg)
	{
		progress = (float)msg.Data;
	}

	void OnDownloadEnd()
	{
		Destroy(gameObject);
	}
}
