// Stand-in for the Unity engine: Component, Behaviour and MonoBehaviour (coroutines, Invoke).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject _gameObject;

		public GameObject gameObject { get { return _gameObject; } }

		public Transform transform { get { return _gameObject.transform; } }

		public override string name
		{
			// A Unity component always has a GameObject. Here a component without one keeps its
			// own name.
			get { return _gameObject != null ? _gameObject.name : base.name; }
			set { if (_gameObject != null) _gameObject.name = value; else base.name = value; }
		}

		/// <summary>Legacy: the GameObject's active flag.</summary>
		public bool active
		{
			get { return _gameObject.active; }
			set { _gameObject.active = value; }
		}

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }

		public T GetComponent<T>() { return _gameObject.GetComponent<T>(); }
		public Component GetComponent(Type type) { return _gameObject.GetComponent(type); }
		public T GetComponentInChildren<T>() { return _gameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return _gameObject.GetComponentsInChildren<T>(); }

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			_gameObject.SendMessage(methodName, value, options);
		}

		public void SendMessageUpwards(string methodName, SendMessageOptions options)
		{
			_gameObject.SendMessageUpwards(methodName, null, options);
		}
	}

	public class Behaviour : Component
	{
		internal bool _enabled = true;

		public bool enabled
		{
			get { return _enabled; }
			set
			{
				if (_enabled == value) return;
				_enabled = value;
				Scene.RefreshComponent(this);
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool _ls_awoken;
		internal bool _ls_enabledCalled;
		internal bool _ls_started;

		// --- coroutines ---

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Scheduler.Start(this, routine, null);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			return StartCoroutine(methodName, null);
		}

		public Coroutine StartCoroutine(string methodName, object value)
		{
			object r = Messages.Invoke(this, methodName, value, true);
			IEnumerator routine = r as IEnumerator;
			if (routine == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			return Scheduler.Start(this, routine, methodName);
		}

		public void StopCoroutine(string methodName)
		{
			Scheduler.Stop(this, methodName);
		}

		// --- delayed calls ---

		public void Invoke(string methodName, float time)
		{
			Scheduler.AddInvoke(this, methodName, time, -1);
		}

		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			Scheduler.AddInvoke(this, methodName, time, repeatRate);
		}

		public void CancelInvoke()
		{
			Scheduler.CancelInvoke(this, null);
		}

		public void CancelInvoke(string methodName)
		{
			Scheduler.CancelInvoke(this, methodName);
		}

		public bool IsInvoking(string methodName)
		{
			return Scheduler.IsInvoking(this, methodName);
		}
	}
}
