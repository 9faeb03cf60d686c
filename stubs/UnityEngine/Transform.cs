// Stand-in for the Unity engine: Transform (hierarchy, local and world position, rotation, scale).
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Transform.Translate ignores relativeTo in this stub and always turns the offset by the
	/// transform's rotation, as Unity does for Space.Self. Unity moves along the world axes when
	/// Space.World is given.
	/// </summary>
	public class Transform : Component
	{
		internal Transform _parent;
		internal readonly List<Transform> _children = new List<Transform>();
		internal Vector3 _localPosition = Vector3.zero;
		internal Quaternion _localRotation = Quaternion.identity;
		internal Vector3 _localScale = Vector3.one;

		// --- hierarchy ---

		public Transform parent
		{
			get { return _parent; }
			set
			{
				if (value == this) return;
				Vector3 pos = position;
				Quaternion rot = rotation;
				Vector3 scale = lossyScale;
				bool wasActive = gameObject.activeInHierarchy;
				bool wasInScene = gameObject.inScene;
				if (_parent != null) _parent._children.Remove(this);
				_parent = value;
				if (value != null) value._children.Add(this);
				position = pos;
				rotation = rot;
				Vector3 ps = value != null ? value.lossyScale : Vector3.one;
				_localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
				if (wasActive != gameObject.activeInHierarchy || wasInScene != gameObject.inScene)
					Scene.RefreshActivation(gameObject);
			}
		}

		static float Div(float a, float b)
		{
			return b == 0 ? a : a / b;
		}

		public Transform root
		{
			get
			{
				Transform t = this;
				while (t._parent != null) t = t._parent;
				return t;
			}
		}

		public int childCount { get { return _children.Count; } }

		public Transform GetChild(int index)
		{
			return _children[index];
		}

		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				Transform next = null;
				foreach (Transform c in t._children)
				{
					if (!c._destroyed && c.gameObject.name == part)
					{
						next = c;
						break;
					}
				}
				if (next == null) return null;
				t = next;
			}
			return t;
		}

		// --- local values ---

		public Vector3 localPosition
		{
			get { return _localPosition; }
			set { _localPosition = value; }
		}

		public Vector3 localScale
		{
			get { return _localScale; }
			set { _localScale = value; }
		}

		public Vector3 localEulerAngles
		{
			get { return _localRotation.eulerAngles; }
			set { _localRotation = Quaternion.Euler(value); }
		}

		// --- world values ---

		public Vector3 position
		{
			get { return _parent == null ? _localPosition : _parent.TransformPoint(_localPosition); }
			set { _localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return _parent == null ? _localRotation : Quaternion.Multiply(_parent.rotation, _localRotation); }
			set { _localRotation = _parent == null ? value : Quaternion.Multiply(Quaternion.Inverse(_parent.rotation), value); }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		internal Vector3 lossyScale
		{
			get
			{
				Vector3 s = _localScale;
				if (_parent == null) return s;
				Vector3 p = _parent.lossyScale;
				return new Vector3(s.x * p.x, s.y * p.y, s.z * p.z);
			}
		}

		public Vector3 forward
		{
			get { return Quaternion.Rotate(rotation, new Vector3(0, 0, 1)); }
		}

		public Vector3 right
		{
			get { return Quaternion.Rotate(rotation, new Vector3(1, 0, 0)); }
		}

		public Vector3 up
		{
			get { return Quaternion.Rotate(rotation, new Vector3(0, 1, 0)); }
		}

		// --- conversions and movement ---

		public Vector3 TransformPoint(Vector3 position)
		{
			Vector3 p = new Vector3(position.x * _localScale.x, position.y * _localScale.y, position.z * _localScale.z);
			p = Quaternion.Rotate(_localRotation, p) + _localPosition;
			return _parent == null ? p : _parent.TransformPoint(p);
		}

		public Vector3 InverseTransformPoint(Vector3 position)
		{
			Vector3 p = _parent == null ? position : _parent.InverseTransformPoint(position);
			p = Quaternion.Rotate(Quaternion.Inverse(_localRotation), p - _localPosition);
			return new Vector3(Div(p.x, _localScale.x), Div(p.y, _localScale.y), Div(p.z, _localScale.z));
		}

		public Vector3 InverseTransformPoint(float x, float y, float z)
		{
			return InverseTransformPoint(new Vector3(x, y, z));
		}

		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = Quaternion.Rotate(q, position - point) + point;
			rotation = Quaternion.Multiply(q, rotation);
		}

		public void LookAt(Vector3 worldPosition)
		{
			Vector3 dir = worldPosition - position;
			if (dir.sqrMagnitude < 1e-10f) return;
			rotation = Quaternion.LookRotation(dir, new Vector3(0, 1, 0));
		}

		public void Translate(float x, float y, float z, Space relativeTo)
		{
			position = position + Quaternion.Rotate(rotation, new Vector3(x, y, z));
		}
	}
}
