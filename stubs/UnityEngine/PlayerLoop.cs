// Stand-in for the Unity engine: the player loop that the start and the tests run frame by frame,
// the scene's object list, message delivery by name, coroutines and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>Runs frames: Start, Update, Invoke, coroutines, LateUpdate, then end-of-frame destroys and level loads.</summary>
	public static class PlayerLoop
	{
		/// <summary>Seconds of game time per frame (fixed, so that runs repeat exactly).</summary>
		public static float frameTime = 0.02f;

		/// <summary>Exceptions thrown by scripts during messages, coroutines and invokes (also logged).</summary>
		public static readonly List<Exception> exceptions = new List<Exception>();

		public static void RunFrame()
		{
			Time.frameCount++;
			// Each frame advances by the fixed frameTime, scaled by timeScale, so runs repeat
			// exactly. In Unity, deltaTime is the measured duration of the last frame.
			Time.deltaTime = frameTime * Time.timeScale;
			Time.time += Time.deltaTime;

			WWW.WaitForPending();
			Scene.CallStarts();
			foreach (MonoBehaviour b in Scene.LiveBehaviours())
			{
				if (Scene.IsLive(b)) Messages.Invoke(b, "Update", null, false);
			}
			Scheduler.RunInvokes();
			Scheduler.RunCoroutines();
			// This stub sends trigger messages once per frame, after Update, the invokes and the
			// coroutines have run. In Unity, the physics step that delivers trigger messages runs
			// before Update.
			Physics.SendTriggers();
			foreach (MonoBehaviour b in Scene.LiveBehaviours())
			{
				if (Scene.IsLive(b)) Messages.Invoke(b, "LateUpdate", null, false);
			}
			Scene.EndOfFrame();
			Input.keysUp.Clear();
		}

		public static void RunFrames(int n)
		{
			for (int i = 0; i < n; i++) RunFrame();
		}

		/// <summary>Runs frames until done() holds; false if it still does not after maxFrames.</summary>
		public static bool RunUntil(Func<bool> done, int maxFrames)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (done()) return true;
				RunFrame();
			}
			return done();
		}

		/// <summary>Drops every object (kept ones too), registered resources, timers and settings.</summary>
		public static void Reset()
		{
			foreach (GameObject go in Scene.objects.ToArray())
			{
				go._destroyed = true;
				foreach (Component c in go._components) c._destroyed = true;
			}
			Scene.objects.Clear();
			Scene.destroyQueue.Clear();
			Scheduler.Clear();
			Resources.Clear();
			Application.ResetState();
			Input.touches = new Touch[0];
			Input.inputString = "";
			Input.keysUp.Clear();
			Time.time = 0;
			Time.deltaTime = 0;
			Time.frameCount = 0;
			Time.timeScale = 1;
			Random.Reset();
			PlayerPrefs.Reload();
			exceptions.Clear();
		}

		/// <summary>Sends OnApplicationPause(paused) to every live script, as the device does when the app is left or resumed.</summary>
		public static void SendApplicationPause(bool paused)
		{
			foreach (MonoBehaviour b in Scene.LiveBehaviours()) Messages.Invoke(b, "OnApplicationPause", paused, false);
		}

		/// <summary>Sends OnApplicationQuit to every live script.</summary>
		public static void SendApplicationQuit()
		{
			foreach (MonoBehaviour b in Scene.LiveBehaviours()) Messages.Invoke(b, "OnApplicationQuit", null, false);
		}

		internal static void Report(Exception e)
		{
			if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
			exceptions.Add(e);
			Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
		}
	}

	/// <summary>The loaded scene: every GameObject, their life-cycle messages, destroys and level loads.</summary>
	static class Scene
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Object> destroyQueue = new List<Object>();

		internal static bool IsLive(Component c)
		{
			if (c._destroyed) return false;
			GameObject go = c._gameObject;
			if (go == null || !go.inScene || !go.activeInHierarchy) return false;
			Behaviour b = c as Behaviour;
			return b == null || b._enabled;
		}

		internal static List<MonoBehaviour> LiveBehaviours()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in objects.ToArray())
			{
				foreach (Component c in go._components.ToArray())
				{
					MonoBehaviour b = c as MonoBehaviour;
					if (b != null && b._ls_started && IsLive(b)) list.Add(b);
				}
			}
			return list;
		}

		/// <summary>Awake/OnEnable/OnDisable for one component after its object or flag changed.</summary>
		internal static void RefreshComponent(Component c)
		{
			MonoBehaviour b = c as MonoBehaviour;
			if (b == null || b._destroyed) return;
			GameObject go = b._gameObject;
			bool objectLive = go.inScene && go.activeInHierarchy;
			if (objectLive && !b._ls_awoken)
			{
				b._ls_awoken = true;
				Messages.Invoke(b, "Awake", null, false);
				if (b._destroyed) return;
			}
			bool live = objectLive && b._enabled && !b._destroyed;
			if (live && !b._ls_enabledCalled)
			{
				b._ls_enabledCalled = true;
				Messages.Invoke(b, "OnEnable", null, false);
			}
			else if (!live && b._ls_enabledCalled)
			{
				b._ls_enabledCalled = false;
				Messages.Invoke(b, "OnDisable", null, false);
			}
			if (!objectLive) Scheduler.Stop(b, null);
		}

		/// <summary>Re-evaluates every component under go after an active flag or parent changed.</summary>
		internal static void RefreshActivation(GameObject go)
		{
			foreach (Transform t in GameObject.AllTransforms(go.transform))
			{
				foreach (Component c in t.gameObject._components.ToArray()) RefreshComponent(c);
			}
		}

		internal static void CallStarts()
		{
			for (int pass = 0; pass < 100; pass++)
			{
				bool any = false;
				foreach (GameObject go in objects.ToArray())
				{
					foreach (Component c in go._components.ToArray())
					{
						MonoBehaviour b = c as MonoBehaviour;
						if (b == null || b._ls_started || !b._ls_awoken || !IsLive(b)) continue;
						b._ls_started = true;
						any = true;
						object r = Messages.Invoke(b, "Start", null, false);
						if (r is IEnumerator) Scheduler.Start(b, (IEnumerator)r, null);
					}
				}
				if (!any) return;
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj._destroyed) return;
			GameObject go = obj as GameObject;
			if (go != null)
			{
				List<Transform> all = GameObject.AllTransforms(go.transform);
				all.Reverse();
				foreach (Transform t in all)
				{
					GameObject g = t.gameObject;
					foreach (Component c in g._components.ToArray()) DestroyComponent(c, false);
					g._destroyed = true;
					objects.Remove(g);
				}
				Transform tr = go.transform;
				if (tr._parent != null) tr._parent._children.Remove(tr);
				return;
			}
			Component comp = obj as Component;
			if (comp != null)
			{
				if (comp is Transform) DestroyNow(comp.gameObject);
				else DestroyComponent(comp, true);
				return;
			}
			obj._destroyed = true;
		}

		static void DestroyComponent(Component c, bool detach)
		{
			if (c._destroyed) return;
			MonoBehaviour b = c as MonoBehaviour;
			if (b != null)
			{
				if (b._ls_enabledCalled)
				{
					b._ls_enabledCalled = false;
					Messages.Invoke(b, "OnDisable", null, false);
				}
				if (b._ls_awoken) Messages.Invoke(b, "OnDestroy", null, false);
				Scheduler.Stop(b, null);
				Scheduler.CancelInvoke(b, null);
			}
			c._destroyed = true;
			if (detach && c._gameObject != null) c._gameObject._components.Remove(c);
		}

		internal static void EndOfFrame()
		{
			while (destroyQueue.Count > 0)
			{
				Object[] queue = destroyQueue.ToArray();
				destroyQueue.Clear();
				foreach (Object o in queue) DestroyNow(o);
			}
			Application.LoadPendingLevel();
		}

		/// <summary>Destroys every scene object not kept by DontDestroyOnLoad.</summary>
		internal static void UnloadScene()
		{
			foreach (GameObject go in objects.ToArray())
			{
				if (go._destroyed || go.transform._parent != null || !go.inScene || go._dontDestroy) continue;
				DestroyNow(go);
			}
		}
	}

	/// <summary>Finds and calls script methods by name, as SendMessage and the engine's messages do.</summary>
	static class Messages
	{
		static readonly Dictionary<(Type, string), MethodInfo[]> cache = new Dictionary<(Type, string), MethodInfo[]>();

		static MethodInfo[] Find(Type type, string name)
		{
			MethodInfo[] found;
			if (cache.TryGetValue((type, name), out found)) return found;
			List<MethodInfo> list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition) list.Add(m);
				}
				if (list.Count > 0) break;
			}
			found = list.ToArray();
			cache[(type, name)] = found;
			return found;
		}

		static bool Fits(ParameterInfo p, object value, out object arg)
		{
			arg = value;
			if (value == null) return !p.ParameterType.IsValueType;
			if (p.ParameterType.IsInstanceOfType(value)) return true;
			if (p.ParameterType.IsPrimitive && value is IConvertible)
			{
				try
				{
					arg = Convert.ChangeType(value, p.ParameterType);
					return true;
				}
				catch (Exception)
				{
				}
			}
			return false;
		}

		/// <summary>Calls the method named on the object; its return value, or null.</summary>
		internal static object Invoke(object target, string name, object value, bool logMissing)
		{
			MethodInfo[] ms = Find(target.GetType(), name);
			MethodInfo chosen = null;
			object[] args = null;
			foreach (MethodInfo m in ms)
			{
				ParameterInfo[] ps = m.GetParameters();
				object arg;
				if (ps.Length == 1 && Fits(ps[0], value, out arg))
				{
					chosen = m;
					args = new object[] { arg };
					break;
				}
			}
			if (chosen == null)
			{
				foreach (MethodInfo m in ms)
				{
					if (m.GetParameters().Length == 0)
					{
						chosen = m;
						break;
					}
				}
			}
			if (chosen == null && value == null)
			{
				foreach (MethodInfo m in ms)
				{
					chosen = m;
					Type pt = m.GetParameters()[0].ParameterType;
					args = new object[] { pt.IsValueType ? Activator.CreateInstance(pt) : null };
					break;
				}
			}
			if (chosen == null)
			{
				if (logMissing) Debug.LogError("Method '" + name + "' not found on " + target.GetType().Name);
				return null;
			}
			try
			{
				return chosen.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				PlayerLoop.Report(e);
				return null;
			}
		}

		internal static bool Has(object target, string name)
		{
			return Find(target.GetType(), name).Length > 0;
		}

		/// <summary>Delivers a message to every enabled script on the object that has the method.</summary>
		internal static bool Send(GameObject go, string name, object value)
		{
			bool received = false;
			foreach (Component c in go._components.ToArray())
			{
				MonoBehaviour b = c as MonoBehaviour;
				if (b == null || b._destroyed || !Has(b, name)) continue;
				received = true;
				Invoke(b, name, value, false);
			}
			return received;
		}
	}

	/// <summary>Coroutines and Invoke timers of the scripts.</summary>
	static class Scheduler
	{
		class Routine
		{
			public MonoBehaviour owner;
			public string name;
			public Stack<IEnumerator> stack = new Stack<IEnumerator>();
			public Coroutine handle;
			public float resumeTime;
			public WWW waitWWW;
			public Coroutine waitCoroutine;
			public int lastStepFrame = -1;
		}

		class Timer
		{
			public MonoBehaviour owner;
			public string name;
			public float time;
			public float repeat;
		}

		static readonly List<Routine> routines = new List<Routine>();
		static readonly List<Timer> timers = new List<Timer>();

		internal static void Clear()
		{
			routines.Clear();
			timers.Clear();
		}

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string name)
		{
			Routine r = new Routine { owner = owner, name = name, handle = new Coroutine() };
			r.stack.Push(routine);
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				r.handle.done = true;
				return r.handle;
			}
			// It joins the running list only after its first step, so StopCoroutine in that step does not find it.
			Step(r, true);
			if (!r.handle.done) routines.Add(r);
			return r.handle;
		}

		internal static void Stop(MonoBehaviour owner, string name)
		{
			foreach (Routine r in routines.ToArray())
			{
				if (r.owner == (object)owner && (name == null || r.name == name))
				{
					routines.Remove(r);
					r.handle.done = true;
				}
			}
		}

		static bool Waiting(Routine r)
		{
			if (r.waitWWW != null && !r.waitWWW.isDone) return true;
			if (r.waitCoroutine != null && !r.waitCoroutine.done) return true;
			return Time.time < r.resumeTime;
		}

		static void Step(Routine r, bool first = false)
		{
			r.lastStepFrame = Time.frameCount;
			r.waitWWW = null;
			r.waitCoroutine = null;
			r.resumeTime = 0;
			while (r.stack.Count > 0)
			{
				IEnumerator e = r.stack.Peek();
				bool more;
				try
				{
					more = e.MoveNext();
				}
				catch (Exception ex)
				{
					PlayerLoop.Report(ex);
					Finish(r);
					return;
				}
				if (!first && !routines.Contains(r)) return;
				if (!more)
				{
					r.stack.Pop();
					continue;
				}
				object cur = e.Current;
				if (cur is WaitForSeconds) r.resumeTime = Time.time + ((WaitForSeconds)cur).seconds;
				else if (cur is WWW) r.waitWWW = (WWW)cur;
				else if (cur is Coroutine) r.waitCoroutine = (Coroutine)cur;
				else if (cur is IEnumerator)
				{
					r.stack.Push((IEnumerator)cur);
					continue;
				}
				return;
			}
			Finish(r);
		}

		static void Finish(Routine r)
		{
			routines.Remove(r);
			r.handle.done = true;
		}

		internal static void RunCoroutines()
		{
			foreach (Routine r in routines.ToArray())
			{
				if (!routines.Contains(r)) continue;
				if (r.owner._destroyed || !r.owner.gameObject.activeInHierarchy)
				{
					Finish(r);
					continue;
				}
				if (r.lastStepFrame == Time.frameCount || Waiting(r)) continue;
				Step(r);
			}
		}

		internal static void AddInvoke(MonoBehaviour owner, string name, float time, float repeat)
		{
			timers.Add(new Timer { owner = owner, name = name, time = Time.time + time, repeat = repeat });
		}

		internal static void CancelInvoke(MonoBehaviour owner, string name)
		{
			timers.RemoveAll(t => t.owner == (object)owner && (name == null || t.name == name));
		}

		internal static bool IsInvoking(MonoBehaviour owner, string name)
		{
			return timers.Any(t => t.owner == (object)owner && t.name == name);
		}

		internal static void RunInvokes()
		{
			foreach (Timer t in timers.OrderBy(x => x.time).ToArray())
			{
				if (!timers.Contains(t)) continue;
				if (t.owner._destroyed)
				{
					timers.Remove(t);
					continue;
				}
				if (t.time > Time.time) continue;
				if (t.repeat > 0) t.time += t.repeat;
				else timers.Remove(t);
				Messages.Invoke(t.owner, t.name, null, true);
			}
		}
	}
}
