/*
 * Reports whether an HTTP GET to a fixed address succeeds, passing true or false to a callback;
 * each check runs as a coroutine on the single kept component instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class InternetConnection : MonoBehaviour
{
	private static InternetConnection _instance;

	/// <summary>
	/// Needs Awake to have set _instance first; a null callback returns without starting a check.
	/// </summary>
	public static void Check(Action<bool> next)
	{
		if (next == null)
		{
			return;
		}
		_instance.StartCoroutine(CheckInternetConnection(next));
	}

	private void Awake()
	{
		if (_instance)
		{
			Destroy(gameObject);
		}
		else
		{
			_instance = this;
		}
	}

	private static IEnumerator CheckInternetConnection(Action<bool> next)
	{
		yield return new WaitForEndOfFrame();

		using (UnityWebRequest request = UnityWebRequest.Get("http://google.com"))
		{
			yield return request.SendWebRequest();
			next(request.error == null);
		}
	}
}
