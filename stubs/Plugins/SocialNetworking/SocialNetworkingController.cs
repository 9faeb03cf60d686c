// Stands in for SocialNetworkingController, the game's wrapper over the Facebook sign-in: signing in
// and out happen locally (no account is reached). A sign-in answers on the next frame: it succeeds once
// Init has been given an app id, and fails before that, as the SDK can't sign in without one.
using System;
using UnityEngine;

public static class SocialNetworkingController
{
	public static event Action OnSuccessedLogin;
	public static event Action OnFailedLogin;

	private static string _appId;
	private static bool _isLoggedIn;

	public static void Init(string appId)
	{
		_appId = appId;
	}

	public static bool IsLoggedIn()
	{
		return _isLoggedIn;
	}

	public static void LoginWithRequestedPermissions()
	{
		ServiceAnswers.NextFrame(() =>
		{
			_isLoggedIn = !string.IsNullOrEmpty(_appId);
			Debug.Log("SocialNetworking: login " + (_isLoggedIn ? "succeeded" : "failed"));
			Action answer = _isLoggedIn ? OnSuccessedLogin : OnFailedLogin;
			if (answer != null)
			{
				answer();
			}
		});
	}

	public static void Logout()
	{
		_isLoggedIn = false;
		Debug.Log("SocialNetworking: logged out");
	}
}
