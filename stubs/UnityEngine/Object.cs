// Stand-in for the Unity engine: UnityEngine.Object, with Unity's null for destroyed objects,
// Instantiate (clones a GameObject tree), Destroy (at the end of the frame) and the Find calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class Object
	{
		internal bool _destroyed;
		internal bool _pendingDestroy;
		private string _name = "";

		public virtual string name
		{
			get { return _name; }
			set { _name = value; }
		}

		static bool IsNull(Object o)
		{
			return ReferenceEquals(o, null) || o._destroyed;
		}

		public static implicit operator bool(Object exists)
		{
			return !IsNull(exists);
		}

		public static bool operator ==(Object x, Object y)
		{
			bool xn = IsNull(x), yn = IsNull(y);
			if (xn || yn) return xn && yn;
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y)
		{
			return !(x == y);
		}

		public override bool Equals(object other)
		{
			Object o = other as Object;
			if (o == null && other != null && !(other is Object)) return false;
			return this == o;
		}

		public override int GetHashCode()
		{
			return RuntimeHelpers.GetHashCode(this);
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		// --- creation and destruction ---

		public static Object Instantiate(Object original)
		{
			return Cloner.Clone(original, null, null);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Cloner.Clone(original, position, rotation);
		}

		public static void Destroy(Object obj)
		{
			if (IsNull(obj) || obj._pendingDestroy) return;
			obj._pendingDestroy = true;
			Scene.destroyQueue.Add(obj);
		}

		public static void DestroyImmediate(Object obj)
		{
			if (IsNull(obj)) return;
			Scene.DestroyNow(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if (go == null && target is Component) go = ((Component)target).gameObject;
			if (go == null) return;
			// For an object that has a parent, the flag goes on the root of its hierarchy here, so
			// the whole tree is kept. Unity applies DontDestroyOnLoad only to root objects, or to
			// components on them, and logs a warning for a child object.
			go.transform.root.gameObject._dontDestroy = true;
		}

		// --- finding ---

		public static Object FindObjectOfType(Type type)
		{
			Object[] all = FindObjectsOfType(type);
			return all.Length > 0 ? all[0] : null;
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in Scene.objects.ToArray())
			{
				if (go._destroyed || !go.inScene || !go.activeInHierarchy) continue;
				if (type.IsAssignableFrom(typeof(GameObject)))
				{
					found.Add(go);
					continue;
				}
				foreach (Component c in go._components)
				{
					if (!c._destroyed && type.IsInstanceOfType(c)) found.Add(c);
				}
			}
			return found.ToArray();
		}

		public static Object[] FindSceneObjectsOfType(Type type)
		{
			return FindObjectsOfType(type);
		}
	}

	/// <summary>Copies a GameObject tree as Unity's Instantiate does.</summary>
	static class Cloner
	{
		public static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			if (ReferenceEquals(original, null) || original._destroyed)
				throw new ArgumentException("The Object you want to instantiate is null.");

			GameObject root = original as GameObject;
			if (root == null && original is Component) root = ((Component)original).gameObject;
			if (root == null)
			{
				// An asset (material, texture...): a shallow copy.
				Object copy = (Object)MemberwiseCloneOf(original);
				copy._pendingDestroy = false;
				copy.name = original.name + "(Clone)";
				return copy;
			}

			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			List<Component[]> pairs = new List<Component[]>();
			GameObject clone = CloneTree(root, map, pairs);
			clone.name = root.name + "(Clone)";
			foreach (Component[] p in pairs)
				CopyFields(p[0], p[1], map);

			if (position.HasValue) clone.transform.position = position.Value;
			if (rotation.HasValue) clone.transform.rotation = rotation.Value;

			Scene.RefreshActivation(clone);
			object result;
			map.TryGetValue(original, out result);
			return (Object)result;
		}

		static object MemberwiseCloneOf(object o)
		{
			MethodInfo mc = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
			return mc.Invoke(o, null);
		}

		static GameObject CloneTree(GameObject src, Dictionary<object, object> map, List<Component[]> pairs)
		{
			GameObject dst = new GameObject(src.name);
			dst._activeSelf = src._activeSelf;
			dst.layer = src.layer;
			dst.tag = src.tag;
			map[src] = dst;
			Transform st = src.transform, dt = dst.transform;
			map[st] = dt;
			dt._localPosition = st._localPosition;
			dt._localRotation = st._localRotation;
			dt._localScale = st._localScale;
			foreach (Component c in src._components.ToArray())
			{
				if (c is Transform || c._destroyed) continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				n._gameObject = dst;
				dst._components.Add(n);
				map[c] = n;
				pairs.Add(new Component[] { c, n });
			}
			foreach (Transform child in st._children.ToArray())
			{
				if (child._destroyed) continue;
				GameObject cc = CloneTree(child.gameObject, map, pairs);
				cc.transform._parent = dt;
				dt._children.Add(cc.transform);
			}
			return dst;
		}

		static void CopyFields(object src, object dst, Dictionary<object, object> map)
		{
			for (Type t = src.GetType(); t != null && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
			{
				bool engineType = t.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!engineType && !IsSerialized(f)) continue;
					if (engineType && f.Name.StartsWith("_ls_")) continue;
					object val = CloneValue(f.GetValue(src), map);
					if (val != Skip) f.SetValue(dst, val);
				}
			}
		}

		static readonly object Skip = new object();

		static bool IsSerialized(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) return false;
			if (typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
			return f.IsPublic || f.IsDefined(typeof(SerializeField), false);
		}

		static object CloneValue(object v, Dictionary<object, object> map)
		{
			if (v == null) return null;
			Type t = v.GetType();
			if (v is Object)
			{
				object m;
				return map.TryGetValue(v, out m) ? m : v;
			}
			if (t.IsPrimitive || t.IsEnum || v is string || v is decimal) return v;
			if (v is Delegate) return Skip;
			if (t.IsArray)
			{
				Array a = (Array)v;
				// Here a multidimensional array is copied whole, and its elements are not remapped
				// to the clones. Unity does not serialize multidimensional arrays, so in a Unity
				// clone such a field keeps its initial value.
				if (a.Rank != 1) return a.Clone();
				Array n = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) n.SetValue(Plain(CloneValue(a.GetValue(i), map)), i);
				return n;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList src = (IList)v;
				IList n = (IList)Activator.CreateInstance(t);
				foreach (object e in src) n.Add(Plain(CloneValue(e, map)));
				return n;
			}
			if (t.IsValueType) return v;
			if (t.IsSerializable && !(v is IEnumerable) && t.GetConstructor(Type.EmptyTypes) != null)
			{
				object n = Activator.CreateInstance(t);
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					if (!IsSerialized(f)) continue;
					object val = CloneValue(f.GetValue(v), map);
					if (val != Skip) f.SetValue(n, val);
				}
				return n;
			}
			// Not serialized by the engine: the clone keeps its own initial value.
			return Skip;
		}

		static object Plain(object v)
		{
			return v == Skip ? null : v;
		}
	}
}
