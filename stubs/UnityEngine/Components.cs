// Stand-in for the Unity engine: built-in components and assets. They hold what they are given;
// nothing is drawn, played or simulated.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	// --- assets ---

	public class Shader : Object
	{
	}

	public class GUISkin : Object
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
		/// <summary>
		/// Width, height, format and mipmap are ignored here. Unity allocates a texture of that
		/// size.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
		}

		/// <summary>True when there are image bytes.</summary>
		public bool LoadImage(byte[] data)
		{
			// Nothing is decoded here. Unity returns false when the bytes are not a PNG or JPG
			// image.
			return data != null && data.Length > 0;
		}
	}

	public class Material : Object
	{
		private readonly Dictionary<string, Texture> _textures = new Dictionary<string, Texture>();
		private readonly Dictionary<string, Color> _colors = new Dictionary<string, Color>();

		internal Material()
		{
			_colors["_Color"] = Color.white;
		}

		internal Material(Material source)
		{
			name = source.name;
			foreach (var kv in source._textures) _textures[kv.Key] = kv.Value;
			foreach (var kv in source._colors) _colors[kv.Key] = kv.Value;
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

		/// <summary>
		/// The offset is dropped here. Unity stores it on the material.
		/// </summary>
		public void SetTextureOffset(string propertyName, Vector2 offset)
		{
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

		public bool enabled { get; set; } = true;
	}

	public class TextMesh : Component
	{
		public string text { get; set; } = "";
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;

		/// <summary>World-space box around the collider.</summary>
		public virtual Bounds bounds
		{
			// The base collider has a zero-size box at its position. A real Unity collider's
			// bounds cover its shape.
			get { return new Bounds(transform.position, Vector3.zero); }
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 size { get; set; } = Vector3.one;
		public Vector3 center { get; set; } = Vector3.zero;

		public override Bounds bounds
		{
			get
			{
				Vector3 h = size * 0.5f;
				Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
				Vector3 max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
				for (int i = 0; i < 8; i++)
				{
					Vector3 corner = center + new Vector3((i & 1) == 0 ? -h.x : h.x, (i & 2) == 0 ? -h.y : h.y, (i & 4) == 0 ? -h.z : h.z);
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
		/// <summary>Nothing is simulated.</summary>
		public void AddForce(Vector3 force)
		{
		}
	}

	public class AnimationState
	{
	}

	/// <summary>Holds the clip asked for; clips have no length here, so nothing stays playing.</summary>
	public class Animation : Behaviour
	{
		/// <summary>Harness: every clip asked for (Play, CrossFade, CrossFadeQueued), in order.</summary>
		public List<string> clipsAsked = new List<string>();

		public bool isPlaying { get { return false; } }

		public bool Play()
		{
			return true;
		}

		public bool Play(string animation)
		{
			clipsAsked.Add(animation);
			return true;
		}

		public void CrossFade(string animation)
		{
			clipsAsked.Add(animation);
		}

		public AnimationState CrossFadeQueued(string animation)
		{
			clipsAsked.Add(animation);
			return new AnimationState();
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
		/// <summary>
		/// The field of view is fixed here. Unity lets code set fieldOfView.
		/// </summary>
		private float _fieldOfView = 60;

		public static Camera main
		{
			get
			{
				// When no enabled camera is tagged MainCamera, the first enabled camera is
				// returned. Unity returns null in that case.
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

		public float orthographicSize { get; set; } = 5;
		public bool orthographic { get; set; }

		/// <summary>Legacy spelling of orthographic.</summary>
		public bool isOrthoGraphic
		{
			get { return orthographic; }
			set { orthographic = value; }
		}

		/// <summary>The ray from the camera through a screen point (pixels, origin bottom left).</summary>
		public Ray ScreenPointToRay(Vector3 position)
		{
			float nx = (position.x - Screen.width * 0.5f) / (Screen.height * 0.5f);
			float ny = (position.y - Screen.height * 0.5f) / (Screen.height * 0.5f);
			Transform t = transform;
			if (orthographic)
			{
				Vector3 origin = t.position + t.right * (nx * orthographicSize) + t.up * (ny * orthographicSize);
				return new Ray(origin, t.forward);
			}
			float tan = (float)Math.Tan(_fieldOfView * Math.PI / 360.0);
			return new Ray(t.position, t.forward + t.right * (nx * tan) + t.up * (ny * tan));
		}
	}

	public class ParticleSystem : Component
	{
		public float startSize { get; set; } = 1;

		public void Play()
		{
		}

		public void Stop()
		{
		}
	}

	public class ParticleEmitter : Component
	{
		public bool emit { get; set; }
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
