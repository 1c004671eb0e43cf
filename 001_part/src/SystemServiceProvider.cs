/*
 * Implements the platform service interface on Unity. HTTP goes to the shared provider and local
 * data maps onto PlayerPrefs. Read loads files from the streaming assets folder one after another
 * in a coroutine and reports each one through OnReadEnd.
 */
using UnityEngine;
using System.Collections;
using Veltetor;
using System;
using System.Text;
using Veltetor.Net;

public class SystemServiceProvider : ISystemServiceProvider
{
	public event Action<byte[]> OnReadEnd;

	public IHttpServiceProvider GetHttpServiceProvider()
	{
		return Singleton<HttpServiceProvider>.Instance;
	}

	public IWebSocketService CreateWebSocketService()
	{
		throw new NotImplementedException();
	}

	public void CleanNotification()
	{
	}

	public void AddNotification(string message, DateTime time, int number)
	{
	}

	public void SaveLocalData (string key, string value)
	{
		PlayerPrefs.SetString(key, value);
	}
	
	public void SaveLocalData (string key, int value)
	{
		PlayerPrefs.SetInt(key, value);
	}
	
	public void SaveLocalData (string key, float value)
	{
		PlayerPrefs.SetFloat(key, value);
	}

	public string LoadString(string key)
	{
		return PlayerPrefs.GetString(key);
	}
	
	public int LoadInt(string key)
	{
		return PlayerPrefs.GetInt(key);
	}
	
	public float LoadFloat(string key)
	{
		return PlayerPrefs.GetFloat(key);
	}

	public void ClearLocalData(string key)
	{
		PlayerPrefs.DeleteKey(key);
	}
	
	public void ClearLocalData()
	{
		PlayerPrefs.DeleteAll();
	}
	
	/// <summary>
	/// Priority 0 or below is logged as a warning, and anything higher as a normal log.
	/// </summary>
	public void ShowLog(int priority, string log)
	{
		if (priority <= 0)
		{
			Debug.LogWarning(log);
		}
		else
		{
			Debug.Log(log);
		}
	}

	/// <summary>
	/// Each read creates a new GUID, so repeated reads return different values.
	/// </summary>
	public string UUID
	{
		get
		{
			return Guid.NewGuid().ToString();
		}
	}

	public string DeviceID
	{
		get
		{
			return SystemInfo.deviceUniqueIdentifier;
		}
	}

	public string IAPName
	{
		get
		{
			return UIDefine.IAPName;
		}
	}

	/// <summary>
	/// Each argument is Base64 text, and its UTF-8 decoding is appended to the streaming assets
	/// path.
	/// </summary>
	public void Read(params string[] args)
	{
		Coroutine.Start(ReadRoutine(args));
	}

	IEnumerator ReadRoutine(string[] args)
	{
		foreach (string path in args)
		{
			WWW www = new WWW(Application.streamingAssetsPath + Encoding.UTF8.GetString(Convert.FromBase64String(path)));
			yield return www;
			// On error OnReadEnd receives the UTF-8 bytes of the encoded argument instead of file
			// contents. Either way it fires once per argument, in argument order, because each
			// request is awaited before the next one starts.
			if (!string.IsNullOrEmpty(www.error))
			{
				OnReadEnd(Encoding.UTF8.GetBytes(path));
			}
			else
			{
				OnReadEnd(www.bytes);
			}
			www.Dispose();
		}
	}
}
