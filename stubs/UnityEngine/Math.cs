// Stand-in for the Unity engine: vector maths, rotations, colours, Mathf and Random.
using System;

namespace UnityEngine
{
	public struct Vector3
	{
		public float x;
		public float y;
		public float z;

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
		public static Vector3 one { get { return new Vector3(1, 1, 1); } }
		public static Vector3 up { get { return new Vector3(0, 1, 0); } }

		public float sqrMagnitude { get { return x * x + y * y + z * z; } }

		internal float length { get { return (float)Math.Sqrt(sqrMagnitude); } }

		public void Normalize()
		{
			float m = length;
			if (m > 1e-5f)
			{
				x /= m;
				y /= m;
				z /= m;
			}
			else this = zero;
		}

		internal Vector3 unit
		{
			get
			{
				Vector3 v = this;
				v.Normalize();
				return v;
			}
		}

		public static float Dot(Vector3 a, Vector3 b)
		{
			return a.x * b.x + a.y * b.y + a.z * b.z;
		}

		public static Vector3 Cross(Vector3 a, Vector3 b)
		{
			return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
		}

		public static float Angle(Vector3 from, Vector3 to)
		{
			float d = from.length * to.length;
			if (d < 1e-15f) return 0;
			return (float)(Math.Acos(Mathf.Clamp(Dot(from, to) / d, -1f, 1f)) * 180.0 / Math.PI);
		}

		public static float Distance(Vector3 a, Vector3 b)
		{
			return (a - b).length;
		}

		public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
		{
			t = Mathf.Clamp(t, 0f, 1f);
			return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
		}

		public static Vector3 operator +(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		}

		public static Vector3 operator -(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		}

		public static Vector3 operator *(Vector3 a, float d)
		{
			return new Vector3(a.x * d, a.y * d, a.z * d);
		}

		public static bool operator ==(Vector3 a, Vector3 b)
		{
			return (a - b).sqrMagnitude < 9.99999944E-11f;
		}

		public static bool operator !=(Vector3 a, Vector3 b)
		{
			return !(a == b);
		}

		public override bool Equals(object other)
		{
			return other is Vector3 && this == (Vector3)other;
		}

		public override int GetHashCode()
		{
			return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2);
		}

		public override string ToString()
		{
			return string.Format("({0:F1}, {1:F1}, {2:F1})", x, y, z);
		}
	}

	public struct Vector2
	{
		public float x;
		public float y;

		public Vector2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}

		public float sqrMagnitude { get { return x * x + y * y; } }

		public static Vector2 operator -(Vector2 a, Vector2 b)
		{
			return new Vector2(a.x - b.x, a.y - b.y);
		}

		public static implicit operator Vector3(Vector2 v)
		{
			return new Vector3(v.x, v.y, 0);
		}

		public override string ToString()
		{
			return string.Format("({0:F1}, {1:F1})", x, y);
		}
	}

	public struct Quaternion
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public Quaternion(float x, float y, float z, float w)
		{
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

		/// <summary>Degrees, rotation applied z, then x, then y (as the engine does).</summary>
		public Vector3 eulerAngles
		{
			get
			{
				float r02 = 2 * (x * z + w * y), r22 = 1 - 2 * (x * x + y * y);
				float r12 = 2 * (y * z - w * x);
				float r10 = 2 * (x * y + w * z), r11 = 1 - 2 * (x * x + z * z);
				float r00 = 1 - 2 * (y * y + z * z), r20 = 2 * (x * z - w * y);
				double ex, ey, ez;
				if (Math.Abs(r12) < 0.99999f)
				{
					ex = Math.Asin(-r12);
					ey = Math.Atan2(r02, r22);
					ez = Math.Atan2(r10, r11);
				}
				else
				{
					ex = r12 < 0 ? Math.PI / 2 : -Math.PI / 2;
					ey = Math.Atan2(-r20, r00);
					ez = 0;
				}
				return new Vector3(Deg(ex), Deg(ey), Deg(ez));
			}
		}

		static float Deg(double radians)
		{
			double d = radians * 180.0 / Math.PI % 360.0;
			if (d < 0) d += 360.0;
			if (d >= 359.9999) d = 0;
			return (float)d;
		}

		internal static Quaternion Euler(Vector3 e)
		{
			Quaternion qx = AngleAxis(e.x, new Vector3(1, 0, 0));
			Quaternion qy = AngleAxis(e.y, new Vector3(0, 1, 0));
			Quaternion qz = AngleAxis(e.z, new Vector3(0, 0, 1));
			return Multiply(Multiply(qy, qx), qz);
		}

		internal static Quaternion AngleAxis(float angle, Vector3 axis)
		{
			Vector3 a = axis.unit;
			double half = angle * Math.PI / 360.0;
			float s = (float)Math.Sin(half);
			return new Quaternion(a.x * s, a.y * s, a.z * s, (float)Math.Cos(half));
		}

		internal static Quaternion Multiply(Quaternion a, Quaternion b)
		{
			return new Quaternion(
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
				a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		internal static Quaternion Inverse(Quaternion q)
		{
			float n = q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w;
			if (n < 1e-12f) return identity;
			return new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n);
		}

		internal static Vector3 Rotate(Quaternion q, Vector3 v)
		{
			Vector3 u = new Vector3(q.x, q.y, q.z);
			Vector3 t = Vector3.Cross(u, v) * 2;
			return v + t * q.w + Vector3.Cross(u, t);
		}

		internal static Quaternion LookRotation(Vector3 forward, Vector3 up)
		{
			Vector3 f = forward.unit;
			Vector3 r = Vector3.Cross(up, f).unit;
			if (r.sqrMagnitude < 1e-10f) r = Vector3.Cross(new Vector3(0, 0, 1), f).unit;
			if (r.sqrMagnitude < 1e-10f) r = new Vector3(1, 0, 0);
			Vector3 u = Vector3.Cross(f, r);
			// Columns r, u, f of the rotation matrix.
			float m00 = r.x, m01 = u.x, m02 = f.x;
			float m10 = r.y, m11 = u.y, m12 = f.y;
			float m20 = r.z, m21 = u.z, m22 = f.z;
			float trace = m00 + m11 + m22;
			Quaternion q;
			if (trace > 0)
			{
				float s = (float)Math.Sqrt(trace + 1) * 2;
				q = new Quaternion((m21 - m12) / s, (m02 - m20) / s, (m10 - m01) / s, s / 4);
			}
			else if (m00 > m11 && m00 > m22)
			{
				float s = (float)Math.Sqrt(1 + m00 - m11 - m22) * 2;
				q = new Quaternion(s / 4, (m01 + m10) / s, (m02 + m20) / s, (m21 - m12) / s);
			}
			else if (m11 > m22)
			{
				float s = (float)Math.Sqrt(1 + m11 - m00 - m22) * 2;
				q = new Quaternion((m01 + m10) / s, s / 4, (m12 + m21) / s, (m02 - m20) / s);
			}
			else
			{
				float s = (float)Math.Sqrt(1 + m22 - m00 - m11) * 2;
				q = new Quaternion((m02 + m20) / s, (m12 + m21) / s, s / 4, (m10 - m01) / s);
			}
			return q;
		}

		public override string ToString()
		{
			return string.Format("({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w);
		}
	}

	public struct Color
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Color(float r, float g, float b, float a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static Color red { get { return new Color(1, 0, 0, 1); } }
		public static Color white { get { return new Color(1, 1, 1, 1); } }
		public static Color yellow { get { return new Color(1, 0.921568632f, 0.0156862754f, 1); } }
		public static Color cyan { get { return new Color(0, 1, 1, 1); } }
		public static Color gray { get { return new Color(0.5f, 0.5f, 0.5f, 1); } }
		public static Color green { get { return new Color(0, 1, 0, 1); } }
		public static Color magenta { get { return new Color(1, 0, 1, 1); } }

		public override string ToString()
		{
			return string.Format("RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
		}
	}

	public struct Rect
	{
		public float x;
		public float y;
		public float width;
		public float height;

		public Rect(float left, float top, float width, float height)
		{
			x = left;
			y = top;
			this.width = width;
			this.height = height;
		}
	}

	public struct Bounds
	{
		private Vector3 _center;
		private Vector3 _extents;

		public Bounds(Vector3 center, Vector3 size)
		{
			_center = center;
			_extents = size * 0.5f;
		}

		public Vector3 center { get { return _center; } }
		public Vector3 size { get { return _extents * 2; } }
		internal Vector3 min { get { return _center - _extents; } }
		internal Vector3 max { get { return _center + _extents; } }

		internal bool Intersects(Bounds o)
		{
			return min.x <= o.max.x && max.x >= o.min.x && min.y <= o.max.y && max.y >= o.min.y && min.z <= o.max.z && max.z >= o.min.z;
		}
	}

	public struct Ray
	{
		private Vector3 _origin;
		private Vector3 _direction;

		public Ray(Vector3 origin, Vector3 direction)
		{
			_origin = origin;
			_direction = direction.unit;
		}

		public Vector3 origin { get { return _origin; } }
		public Vector3 direction { get { return _direction; } }
	}

	public struct RaycastHit
	{
		internal Vector3 _point;
		internal Collider _collider;

		public Vector3 point { get { return _point; } }
		public Collider collider { get { return _collider; } }
		public Transform transform { get { return _collider != null ? _collider.transform : null; } }
	}

	public struct LayerMask
	{
		private int _mask;

		public int value
		{
			get { return _mask; }
			set { _mask = value; }
		}

		public static implicit operator int(LayerMask mask)
		{
			return mask._mask;
		}

		public static implicit operator LayerMask(int intVal)
		{
			LayerMask m = new LayerMask();
			m._mask = intVal;
			return m;
		}
	}

	public enum TouchPhase
	{
		Began,
		Moved,
		Stationary,
		Ended,
		Canceled
	}

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public Vector2 deltaPosition;
		public TouchPhase phase;
	}

	public static class Mathf
	{
		public const float PI = 3.14159274f;
		public const float Infinity = float.PositiveInfinity;

		public static float Round(float f) { return (float)Math.Round(f); }
		public static float Ceil(float f) { return (float)Math.Ceiling(f); }
		public static float Floor(float f) { return (float)Math.Floor(f); }
		public static int FloorToInt(float f) { return (int)Math.Floor(f); }
		public static float Abs(float f) { return Math.Abs(f); }
		public static int Abs(int value) { return Math.Abs(value); }
		public static float Acos(float f) { return (float)Math.Acos(f); }
		public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
		public static float Sin(float f) { return (float)Math.Sin(f); }
		public static float Cos(float f) { return (float)Math.Cos(f); }
		public static int Max(int a, int b) { return a > b ? a : b; }
		public static float Max(float a, float b) { return a > b ? a : b; }
		public static int Min(int a, int b) { return a < b ? a : b; }
		public static float Min(float a, float b) { return a < b ? a : b; }
		public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }
		public static float Clamp01(float value) { return Clamp(value, 0f, 1f); }

		public static float Clamp(float value, float min, float max)
		{
			if (value < min) return min;
			if (value > max) return max;
			return value;
		}

		public static int Clamp(int value, int min, int max)
		{
			if (value < min) return min;
			if (value > max) return max;
			return value;
		}

		public static float MoveTowards(float current, float target, float maxDelta)
		{
			if (Math.Abs(target - current) <= maxDelta) return target;
			return current + Math.Sign(target - current) * maxDelta;
		}
	}

	public static class Random
	{
		/// <summary>
		/// The generator always starts from seed 0, so every run draws the same sequence of
		/// numbers. In Unity the generator is seeded differently each time the player starts.
		/// </summary>
		static System.Random _rng = new System.Random(0);

		internal static void Reset()
		{
			_rng = new System.Random(0);
		}

		/// <summary>Integer in [min, max); min when max is not above min.</summary>
		public static int Range(int min, int max)
		{
			if (max <= min) return min;
			return _rng.Next(min, max);
		}

		/// <summary>Float in [min, max].</summary>
		public static float Range(float min, float max)
		{
			return min + (float)_rng.NextDouble() * (max - min);
		}

		public static float value { get { return (float)_rng.NextDouble(); } }

		public static Vector3 insideUnitSphere
		{
			get
			{
				while (true)
				{
					Vector3 v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
					if (v.sqrMagnitude <= 1) return v;
				}
			}
		}

		/// <summary>Seeds the generator (tests that need other draws).</summary>
		public static int seed
		{
			// Setting the seed starts a new generator from that value. Unity's seed can also be
			// read, but this stub gives it no getter.
			set { _rng = new System.Random(value); }
		}
	}
}
