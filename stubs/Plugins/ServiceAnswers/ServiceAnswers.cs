// Not a plug-in: the helper by which the service stand-ins (Muneris, Prime31, SocialNetworkingController)
// answer on the next frame, as the native plug-ins they replace answer later through Unity's message
// queue. The callers rely on that order: they set their flags and show their loading dialogs right
// after making the request.
using System;
using System.Collections.Generic;
using UnityEngine;

internal class ServiceAnswers : MonoBehaviour
{
	private static ServiceAnswers _instance;

	private List<Action> _pending = new List<Action>();

	public static void NextFrame(Action answer)
	{
		if (_instance == null)
		{
			GameObject go = new GameObject("ServiceAnswers");
			DontDestroyOnLoad(go);
			_instance = go.AddComponent<ServiceAnswers>();
		}
		_instance._pending.Add(answer);
	}

	private void Update()
	{
		// Answers queued while these run wait for the next frame.
		Action[] now = _pending.ToArray();
		_pending.Clear();
		foreach (Action answer in now)
		{
			answer();
		}
	}
}
