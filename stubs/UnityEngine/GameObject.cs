// Stand-in for the Unity engine: GameObject (components, active flags, Find, messages).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> _components = new List<Component>();
		internal bool _activeSelf = true;
		internal bool _asset;
		internal bool _dontDestroy;
		private readonly Transform _transform;

		public int layer;
		public string tag = "Untagged";

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name)
		{
			this.name = name;
			_transform = new Transform();
			_transform._gameObject = this;
			_components.Add(_transform);
			Scene.objects.Add(this);
		}

		public Transform transform { get { return _transform; } }

		public GameObject gameObject { get { return this; } }

		/// <summary>Part of the loaded scene (not a prefab held by Resources).</summary>
		internal bool inScene { get { return !_destroyed && !_transform.root.gameObject._asset; } }

		public bool activeSelf { get { return _activeSelf; } }

		internal bool activeInHierarchy
		{
			get { return _activeSelf && (_transform._parent == null || _transform._parent.gameObject.activeInHierarchy); }
		}

		/// <summary>Legacy flag: reads as active in the hierarchy, writes this object only.</summary>
		public bool active
		{
			get { return activeInHierarchy; }
			set { SetActive(value); }
		}

		public void SetActive(bool value)
		{
			if (_activeSelf == value) return;
			_activeSelf = value;
			Scene.RefreshActivation(this);
		}

		public void SetActiveRecursively(bool state)
		{
			SetFlagRecursively(_transform, state);
			Scene.RefreshActivation(this);
		}

		static void SetFlagRecursively(Transform t, bool state)
		{
			t.gameObject._activeSelf = state;
			foreach (Transform c in t._children) SetFlagRecursively(c, state);
		}

		public static GameObject Find(string name)
		{
			foreach (GameObject go in Scene.objects.ToArray())
			{
				if (go._destroyed || !go.inScene || !go.activeInHierarchy) continue;
				if (name.IndexOf('/') < 0)
				{
					if (go.name == name) return go;
				}
				else if (go.transform.parent == null)
				{
					string n = name.TrimStart('/');
					int i = n.IndexOf('/');
					if (n.Substring(0, i) != go.name) continue;
					Transform t = go.transform.Find(n.Substring(i + 1));
					if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
				}
			}
			return null;
		}

		// --- components ---

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			Component c = (Component)Activator.CreateInstance(componentType, true);
			c._gameObject = this;
			_components.Add(c);
			foreach (object a in componentType.GetCustomAttributes(typeof(RequireComponent), true))
			{
				// Only the first type of each RequireComponent attribute is added in this stub.
				// Unity also adds the second and third types that the attribute can name.
				Type req = ((RequireComponent)a).m_Type0;
				if (req != null && GetComponent(req) == null) AddComponent(req);
			}
			Scene.RefreshComponent(c);
			return c;
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in _components)
			{
				if (!c._destroyed && type.IsInstanceOfType(c)) return c;
			}
			return null;
		}

		public T GetComponentInChildren<T>()
		{
			return (T)(object)FindInChildren(_transform, typeof(T));
		}

		static Component FindInChildren(Transform t, Type type)
		{
			if (!t.gameObject.activeInHierarchy) return null;
			Component c = t.gameObject.GetComponent(type);
			if (c != null) return c;
			foreach (Transform child in t._children.ToArray())
			{
				c = FindInChildren(child, type);
				if (c != null) return c;
			}
			return null;
		}

		public T[] GetComponentsInChildren<T>()
		{
			List<T> found = new List<T>();
			CollectInChildren(_transform, found);
			return found.ToArray();
		}

		static void CollectInChildren<T>(Transform t, List<T> found)
		{
			if (!t.gameObject.activeInHierarchy) return;
			foreach (Component c in t.gameObject._components)
			{
				if (!c._destroyed && c is T) found.Add((T)(object)c);
			}
			foreach (Transform child in t._children.ToArray()) CollectInChildren(child, found);
		}

		// --- legacy shortcuts ---

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public ParticleEmitter particleEmitter { get { return GetComponent<ParticleEmitter>(); } }

		// --- messages ---

		public void SendMessage(string methodName)
		{
			SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value)
		{
			SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = activeInHierarchy && Messages.Send(this, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool received = false;
			for (Transform t = _transform; t != null; t = t._parent)
			{
				if (t.gameObject.activeInHierarchy) received |= Messages.Send(t.gameObject, methodName, value);
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessageUpwards " + methodName + " has no receiver!");
		}

		internal static List<Transform> AllTransforms(Transform root)
		{
			List<Transform> all = new List<Transform>();
			Stack<Transform> todo = new Stack<Transform>();
			todo.Push(root);
			while (todo.Count > 0)
			{
				Transform t = todo.Pop();
				all.Add(t);
				for (int i = t._children.Count - 1; i >= 0; i--) todo.Push(t._children[i]);
			}
			return all;
		}
	}
}
