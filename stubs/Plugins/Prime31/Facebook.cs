// Stands in for the Prime31 Facebook plug-in (Prime31.Facebook): nothing leaves the machine; a post
// answers its callback, on the next frame, as posted.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
	public enum HTTPVerb
	{
		POST
	}

	public class Facebook
	{
		private static Facebook _instance = new Facebook();

		public static Facebook instance
		{
			get { return _instance; }
		}

		// Only a test sets it: the error that image uploads then answer with.
		public string postImageError;

		// The callbacks take (error, result): no error, and the post as the result.
		public void postImage(byte[] image, string message, Action<string, object> completionHandler)
		{
			Debug.Log("Facebook: image posted: " + message);
			string error = postImageError;
			ServiceAnswers.NextFrame(() => completionHandler(error, error == null ? "posted" : null));
		}

		public void graphRequest(string path, HTTPVerb verb, Dictionary<string, object> parameters, Action<string, object> completionHandler)
		{
			Debug.Log("Facebook: " + verb + " " + path + " posted");
			ServiceAnswers.NextFrame(() => completionHandler(null, "posted"));
		}
	}
}
