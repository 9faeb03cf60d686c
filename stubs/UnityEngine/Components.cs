// Stand-in for the Unity engine: built-in components and assets. They hold what they are given;
// nothing is drawn, played or simulated.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	// --- assets ---

	public class ScriptableObject : Object
	{
	}

	public class Shader : Object
	{
	}

	public class GUISkin : ScriptableObject
	{
	}

	public class Texture : Object
	{
		internal Texture()
		{
		}
	}

	public class Texture2D : Texture
	{
		internal byte[] _data;

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
		}

		/// <summary>Keeps the image bytes; true when there are some.</summary>
		public bool LoadImage(byte[] data)
		{
			_data = data;
			return data != null && data.Length > 0;
		}
	}

	public class Material : Object
	{
		private readonly Dictionary<string, Texture> _textures = new Dictionary<string, Texture>();
		private readonly Dictionary<string, Color> _colors = new Dictionary<string, Color>();
		private readonly Dictionary<string, Vector2> _offsets = new Dictionary<string, Vector2>();

		internal Material()
		{
			_colors["_Color"] = Color.white;
		}

		internal Material(Material source)
		{
			name = source.name;
			foreach (var kv in source._textures) _textures[kv.Key] = kv.Value;
			foreach (var kv in source._colors) _colors[kv.Key] = kv.Value;
			foreach (var kv in source._offsets) _offsets[kv.Key] = kv.Value;
		}

		public Texture mainTexture
		{
			get
			{
				Texture t;
				return _textures.TryGetValue("_MainTex", out t) ? t : null;
			}
			set { _textures["_MainTex"] = value; }
		}

		public Color color
		{
			get { return _colors["_Color"]; }
			set { _colors["_Color"] = value; }
		}

		public void SetTexture(string propertyName, Texture texture)
		{
			_textures[propertyName] = texture;
		}

		public void SetColor(string propertyName, Color color)
		{
			_colors[propertyName] = color;
		}

		public void SetTextureOffset(string propertyName, Vector2 offset)
		{
			_offsets[propertyName] = offset;
		}
	}

	public class TextAsset : Object
	{
		private readonly string _text;

		internal TextAsset(string text)
		{
			_text = text;
		}

		public string text { get { return _text; } }
	}

	public class AudioClip : Object
	{
	}

	// --- components ---

	public class Renderer : Component
	{
		private Material _sharedMaterial;
		private bool _instanced;
		private bool _enabled = true;

		/// <summary>This renderer's own copy of its material, made on first use.</summary>
		public Material material
		{
			get
			{
				if (!_instanced)
				{
					_sharedMaterial = _sharedMaterial != null ? new Material(_sharedMaterial) : new Material();
					_instanced = true;
				}
				return _sharedMaterial;
			}
			set
			{
				_sharedMaterial = value;
				_instanced = true;
			}
		}

		public Material sharedMaterial
		{
			get { return _sharedMaterial; }
			set
			{
				_sharedMaterial = value;
				_instanced = false;
			}
		}

		public bool enabled
		{
			get { return _enabled; }
			set { _enabled = value; }
		}
	}

	public class TextMesh : Component
	{
		private string _text = "";

		public string text
		{
			get { return _text; }
			set { _text = value; }
		}
	}

	public class Collider : Component
	{
		private bool _enabled = true;

		public bool enabled
		{
			get { return _enabled; }
			set { _enabled = value; }
		}

		/// <summary>World-space box around the collider.</summary>
		public virtual Bounds bounds
		{
			get { return new Bounds(transform.position, Vector3.zero); }
		}
	}

	public class BoxCollider : Collider
	{
		private Vector3 _center = Vector3.zero;
		private Vector3 _size = Vector3.one;

		public Vector3 size
		{
			get { return _size; }
			set { _size = value; }
		}

		public Vector3 center
		{
			get { return _center; }
			set { _center = value; }
		}

		public override Bounds bounds
		{
			get
			{
				Vector3 h = _size * 0.5f;
				Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
				Vector3 max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
				for (int i = 0; i < 8; i++)
				{
					Vector3 corner = _center + new Vector3((i & 1) == 0 ? -h.x : h.x, (i & 2) == 0 ? -h.y : h.y, (i & 4) == 0 ? -h.z : h.z);
					Vector3 w = transform.TransformPoint(corner);
					min = new Vector3(Math.Min(min.x, w.x), Math.Min(min.y, w.y), Math.Min(min.z, w.z));
					max = new Vector3(Math.Max(max.x, w.x), Math.Max(max.y, w.y), Math.Max(max.z, w.z));
				}
				return new Bounds((min + max) * 0.5f, max - min);
			}
		}
	}

	public class Rigidbody : Component
	{
		private Vector3 _force;

		/// <summary>Keeps the force given; nothing is simulated.</summary>
		public void AddForce(Vector3 force)
		{
			_force = _force + force;
		}
	}

	public class AnimationState
	{
		internal string _name;
	}

	/// <summary>Holds the clip asked for; clips have no length here, so nothing stays playing.</summary>
	public class Animation : Behaviour
	{
		internal string _current;

		/// <summary>Harness: every clip asked for (Play, CrossFade, CrossFadeQueued), in order.</summary>
		public List<string> clipsAsked = new List<string>();

		public bool isPlaying { get { return false; } }

		public bool Play()
		{
			return true;
		}

		public bool Play(string animation)
		{
			_current = animation;
			clipsAsked.Add(animation);
			return true;
		}

		public void CrossFade(string animation)
		{
			_current = animation;
			clipsAsked.Add(animation);
		}

		public AnimationState CrossFadeQueued(string animation)
		{
			_current = animation;
			clipsAsked.Add(animation);
			return new AnimationState { _name = animation };
		}
	}

	/// <summary>Holds its clip and settings; plays nothing (looped sources report playing until stopped).</summary>
	public class AudioSource : Behaviour
	{
		private bool _playing;

		public AudioClip clip;
		public float volume = 1;
		public bool loop;
		public float minDistance = 1;
		public float maxDistance = 500;

		public bool isPlaying { get { return _playing && loop; } }

		public void Play()
		{
			_playing = true;
		}

		public void Stop()
		{
			_playing = false;
		}

		public void PlayOneShot(AudioClip clip)
		{
		}
	}

	public class Camera : Behaviour
	{
		private float _orthographicSize = 5;
		private bool _orthographic;
		private float _fieldOfView = 60;

		public static Camera main
		{
			get
			{
				Camera first = null;
				foreach (Object o in FindObjectsOfType(typeof(Camera)))
				{
					Camera c = (Camera)o;
					if (!c.enabled) continue;
					if (c.gameObject.tag == "MainCamera") return c;
					if (first == null) first = c;
				}
				return first;
			}
		}

		public float orthographicSize
		{
			get { return _orthographicSize; }
			set { _orthographicSize = value; }
		}

		public bool orthographic
		{
			get { return _orthographic; }
			set { _orthographic = value; }
		}

		/// <summary>Legacy spelling of orthographic.</summary>
		public bool isOrthoGraphic
		{
			get { return _orthographic; }
			set { _orthographic = value; }
		}

		/// <summary>The ray from the camera through a screen point (pixels, origin bottom left).</summary>
		public Ray ScreenPointToRay(Vector3 position)
		{
			float nx = (position.x - Screen.width * 0.5f) / (Screen.height * 0.5f);
			float ny = (position.y - Screen.height * 0.5f) / (Screen.height * 0.5f);
			Transform t = transform;
			if (_orthographic)
			{
				Vector3 origin = t.position + t.right * (nx * _orthographicSize) + t.up * (ny * _orthographicSize);
				return new Ray(origin, t.forward);
			}
			float tan = (float)Math.Tan(_fieldOfView * Math.PI / 360.0);
			return new Ray(t.position, t.forward + t.right * (nx * tan) + t.up * (ny * tan));
		}
	}

	public class ParticleSystem : Component
	{
		private bool _playing;
		private float _startSize = 1;

		public float startSize
		{
			get { return _startSize; }
			set { _startSize = value; }
		}

		public void Play()
		{
			_playing = true;
		}

		public void Stop()
		{
			_playing = false;
		}
	}

	public class ParticleEmitter : Component
	{
		private bool _emit;

		public bool emit
		{
			get { return _emit; }
			set { _emit = value; }
		}
	}

	// --- yield instructions ---

	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal bool done;
	}

	public class AsyncOperation : YieldInstruction
	{
	}

	// --- attributes ---

	[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
	public sealed class ContextMenu : Attribute
	{
		public ContextMenu(string name)
		{
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		internal Type m_Type0;

		public RequireComponent(Type requiredComponent)
		{
			m_Type0 = requiredComponent;
		}
	}
}
