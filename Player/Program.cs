// The start: builds the first scene, "initialization", runs the player loop until the game loads the
// next level and a few frames more, and prints the log. Exit code 1 if a script threw or no level was
// loaded.
// Setting: the save server's address (ServerSyncController.serverAPI) from the first argument or the
// environment variable CAFE_SERVER_API, e.g. http://127.0.0.1:8080/ for stubs/GameServer; without it
// the code's own address stays, which does not answer here, and the game takes its offline branch.
using System;
using UnityEngine;

namespace Boot
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			string serverAPI = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("CAFE_SERVER_API");
			Debug.Log("Data folder: " + Application.persistentDataPath);

			InitializationScene.Build(serverAPI);
			bool loaded = InitializationScene.Run();

			Debug.Log("Level: " + Application.loadedLevelName + " after " + Time.frameCount + " frames, "
				+ PlayerLoop.exceptions.Count + " script exceptions");
			return loaded && PlayerLoop.exceptions.Count == 0 ? 0 : 1;
		}
	}
}
