/*
 * Runs coroutines and delayed callbacks on a hidden host object that is created on first use.
 * StopAll destroys that host, which stops every coroutine it runs, and the next Start builds a
 * fresh host.
 */
using System;
using System.Collections;
using UnityEngine;

using Veltetor.CSAGA.GameSource;

// 协同程序的MonoBehaviour类
public class Coroutine : MonoBehaviour
{
	private static Coroutine instance;

	// 返回协同管理器实例，若不存在会自动生成一个
	private static Coroutine Instance
	{
		get {
			if (instance == null) {
				instance = new GameObject("[AUTO]Coroutine").AddComponent<Coroutine>();
			}

			return instance;
		}
	}

	// 执行一个协同程序
	// routine:协同程序实例
	public static void Start(IEnumerator routine)
	{
		Instance.StartCoroutine(routine);
	}

	public static void DelayInvoke(Action callback)
	{
		Start(InvokeRoutine(callback));
	}

	public static void DelayInvoke(Action callback, float seconds)
	{
		Start(InvokeRoutine(callback, seconds));
	}

	// 延后执行的协同函数
	static IEnumerator InvokeRoutine(Action callback)
	{
		// Without a delay, the callback runs at the end of the current frame.
		yield return new WaitForEndOfFrame();
	
		callback();
	}

	static IEnumerator InvokeRoutine(Action callback, float seconds)
	{
		yield return new WaitForSeconds(seconds);

		callback();
	}

	// 中断协程管理器内的所有协程程序
	public static void StopAll()
	{
		if (instance != null) {
			Destroy(instance.gameObject);
		}
		instance = null;
	}
}
