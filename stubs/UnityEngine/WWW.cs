// Stand-in for the Unity engine: WWW/WWWForm doing real HTTP through HttpClient, and the Android
// Java bridge (no Java VM here: calls are written to the log).
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value)
		{
			fields.Add(new KeyValuePair<string, string>(fieldName, value));
		}
	}

	/// <summary>A GET, or a POST of form fields; the request is finished before the next frame runs.</summary>
	public class WWW
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(15) };
		static readonly List<WWW> pending = new List<WWW>();

		private readonly Task _task;
		private string _text = "";
		private string _error;

		public WWW(string url) : this(url, null)
		{
		}

		public WWW(string url, WWWForm form)
		{
			_task = Run(url, form);
			lock (pending) pending.Add(this);
		}

		async Task Run(string url, WWWForm form)
		{
			try
			{
				HttpResponseMessage r = form == null
					? await client.GetAsync(url).ConfigureAwait(false)
					: await client.PostAsync(url, new FormUrlEncodedContent(form.fields)).ConfigureAwait(false);
				_text = await r.Content.ReadAsStringAsync().ConfigureAwait(false);
				if (!r.IsSuccessStatusCode) _error = (int)r.StatusCode + " " + r.ReasonPhrase;
			}
			catch (Exception e)
			{
				_error = e.InnerException != null ? e.InnerException.Message : e.Message;
			}
		}

		/// <summary>Blocks until the requests started so far have answered, so runs repeat exactly.</summary>
		internal static void WaitForPending()
		{
			WWW[] all;
			lock (pending)
			{
				all = pending.ToArray();
				pending.Clear();
			}
			foreach (WWW w in all)
			{
				try
				{
					w._task.Wait();
				}
				catch (Exception)
				{
				}
			}
		}

		internal bool isDone { get { return _task.IsCompleted; } }
		public float progress { get { return isDone ? 1 : 0; } }
		public string text { get { return isDone ? _text : ""; } }
		public string error { get { return isDone ? _error : null; } }
	}

	public class AndroidJavaObject : IDisposable
	{
		internal readonly string _className;

		internal AndroidJavaObject(string className)
		{
			_className = className;
		}

		public void Call(string methodName, params object[] args)
		{
			Debug.Log("AndroidJavaObject " + _className + "." + methodName + "(" + string.Join(", ", args) + ")");
		}

		public void Dispose()
		{
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className)
		{
		}

		public T CallStatic<T>(string methodName, params object[] args)
		{
			Debug.Log("AndroidJavaClass " + _className + "." + methodName + "(" + string.Join(", ", args) + ")");
			return (T)(object)new AndroidJavaObject(_className);
		}
	}
}
