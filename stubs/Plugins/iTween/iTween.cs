// Replaces the iTween tweening library (plug-in not available here), written from the game's calls:
// Hash, ColorTo, ScaleTo, ScaleBy, MoveTo, RotateTo, LookTo, Stop, and the keys it passes (time,
// x/y/z, a, amount, islocal, easetype, looptype, includechildren, looktarget, looktime, oncomplete,
// oncompletetarget, oncompleteparams). Each tween is an iTween component on the tweened object: it
// takes its start values in Start, runs in Update over "time" seconds (default 1) on the ease curve
// (default easeOutExpo), sets the final value, then sends "oncomplete" (with "oncompleteparams") to
// "oncompletetarget" or the tweened object. A ping-pong tween runs back and forth until stopped.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType
	{
		easeInCubic,
		easeInSine,
		easeOutBack,
		easeOutExpo,
		easeOutSine,
		linear
	}

	public enum LoopType
	{
		pingPong
	}

	// Tweens not finished yet, so Stop and a newer tween can find those of an object.
	private static List<iTween> _tweens = new List<iTween>();

	private string _type;
	private string _method;
	private Hashtable _args;
	private float _time;
	private EaseType _easeType;
	private bool _pingPong;
	private bool _isLocal;

	private bool _running;
	private bool _disposed;
	private bool _reverse;
	private float _elapsed;

	private Vector3 _from;
	private Vector3 _to;
	private Renderer[] _renderers;
	private Color[] _fromColors;
	private Color[] _toColors;

	public static Hashtable Hash(params object[] args)
	{
		Hashtable ht = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			ht[args[i]] = args[i + 1];
		}
		return ht;
	}

	public static void ColorTo(GameObject target, Hashtable args)
	{
		launch(target, args, "color", "to");
	}

	public static void ScaleTo(GameObject target, Hashtable args)
	{
		launch(target, args, "scale", "to");
	}

	public static void ScaleBy(GameObject target, Hashtable args)
	{
		launch(target, args, "scale", "by");
	}

	public static void MoveTo(GameObject target, Hashtable args)
	{
		launch(target, args, "move", "to");
	}

	public static void RotateTo(GameObject target, Hashtable args)
	{
		launch(target, args, "rotate", "to");
	}

	public static void LookTo(GameObject target, Hashtable args)
	{
		launch(target, args, "look", "to");
	}

	/// <summary>
	/// Stops every tween on the object (not on its children), leaving the values where they are.
	/// </summary>
	public static void Stop(GameObject target)
	{
		foreach (iTween t in tweensOf(target))
		{
			t.dispose();
		}
	}

	/// <summary>
	/// Stops the object's tweens whose kind and method begin with type, e.g. "ScaleBy" or "scale".
	/// </summary>
	public static void Stop(GameObject target, string type)
	{
		foreach (iTween t in tweensOf(target))
		{
			if ((t._type + t._method).StartsWith(type, StringComparison.OrdinalIgnoreCase))
			{
				t.dispose();
			}
		}
	}

	private static List<iTween> tweensOf(GameObject target)
	{
		_tweens.RemoveAll(t => t == null);
		return _tweens.FindAll(t => t.gameObject == target);
	}

	private static void launch(GameObject target, Hashtable args, string type, string method)
	{
		iTween t = target.AddComponent<iTween>();
		// A copy, as callers keep reusing and changing their hash tables.
		t._args = (Hashtable)args.Clone();
		t._type = type;
		t._method = method;
		t._time = args.ContainsKey("time") ? Convert.ToSingle(args["time"]) : 1f;
		t._easeType = args.ContainsKey("easetype") ? (EaseType)args["easetype"] : EaseType.easeOutExpo;
		t._pingPong = args.ContainsKey("looptype");
		t._isLocal = args.ContainsKey("islocal") && (bool)args["islocal"];
		_tweens.Add(t);
	}

	void Start()
	{
		if (_disposed)
		{
			return;
		}
		// A running tween of the same kind on the object gives way to the newer one, unless both
		// were given the same arguments: then the newer one is dropped.
		foreach (iTween t in tweensOf(gameObject))
		{
			if (t != this && t._running && t._type == _type && t._method == _method)
			{
				if (sameArgs(t._args, _args))
				{
					dispose();
					return;
				}
				t.dispose();
			}
		}

		switch (_type)
		{
		case "color":
			bool includeChildren = !_args.ContainsKey("includechildren") || (bool)_args["includechildren"];
			_renderers = includeChildren ? GetComponentsInChildren<Renderer>() : (GetComponent<Renderer>() != null ? new Renderer[] { GetComponent<Renderer>() } : new Renderer[0]);
			_fromColors = new Color[_renderers.Length];
			_toColors = new Color[_renderers.Length];
			for (int i = 0; i < _renderers.Length; i++)
			{
				Color c = _renderers[i].material.color;
				_fromColors[i] = c;
				_toColors[i] = new Color(c.r, c.g, c.b, _args.ContainsKey("a") ? Convert.ToSingle(_args["a"]) : c.a);
			}
			break;
		case "scale":
			_from = transform.localScale;
			if (_method == "by")
			{
				Vector3 amount = (Vector3)_args["amount"];
				_to = new Vector3(_from.x * amount.x, _from.y * amount.y, _from.z * amount.z);
			}
			else
			{
				_to = axes(_from);
			}
			break;
		case "move":
			_from = _isLocal ? transform.localPosition : transform.position;
			_to = axes(_from);
			break;
		case "rotate":
			_from = _isLocal ? transform.localEulerAngles : transform.eulerAngles;
			_to = shortest(_from, axes(_from));
			break;
		case "look":
			_from = transform.eulerAngles;
			_to = shortest(_from, lookAngles((Transform)_args["looktarget"]));
			break;
		}
		_running = true;
	}

	void Update()
	{
		if (!_running)
		{
			return;
		}
		_elapsed += Time.deltaTime;
		if (_elapsed < _time)
		{
			float p = _elapsed / _time;
			apply(ease(_easeType, _reverse ? 1f - p : p));
			if (_type == "move" && _args["looktarget"] != null)
			{
				lookUpdate((Transform)_args["looktarget"]);
			}
			return;
		}

		// The end of a run: exact final value, then the message (a ping-pong turns round first).
		apply(_reverse ? 0f : 1f);
		if (_pingPong)
		{
			_reverse = !_reverse;
			_elapsed = 0f;
		}
		else
		{
			dispose();
		}
		if (_args.ContainsKey("oncomplete"))
		{
			GameObject receiver = _args.ContainsKey("oncompletetarget") ? (GameObject)_args["oncompletetarget"] : gameObject;
			receiver.SendMessage((string)_args["oncomplete"], _args["oncompleteparams"], SendMessageOptions.DontRequireReceiver);
		}
	}

	private void dispose()
	{
		_running = false;
		_disposed = true;
		_tweens.Remove(this);
		Destroy(this);
	}

	// Sets the tweened value at fraction k of the way from start to end.
	private void apply(float k)
	{
		switch (_type)
		{
		case "color":
			for (int i = 0; i < _renderers.Length; i++)
			{
				Color a = _fromColors[i];
				Color b = _toColors[i];
				_renderers[i].material.color = new Color(a.r + (b.r - a.r) * k, a.g + (b.g - a.g) * k, a.b + (b.b - a.b) * k, a.a + (b.a - a.a) * k);
			}
			break;
		case "scale":
			transform.localScale = _from + (_to - _from) * k;
			break;
		case "move":
			if (_isLocal)
				transform.localPosition = _from + (_to - _from) * k;
			else
				transform.position = _from + (_to - _from) * k;
			break;
		case "rotate":
		case "look":
			if (_isLocal)
				transform.localEulerAngles = _from + (_to - _from) * k;
			else
				transform.eulerAngles = _from + (_to - _from) * k;
			break;
		}
	}

	// The x/y/z keys given replace those axes of the current value.
	private Vector3 axes(Vector3 current)
	{
		return new Vector3(
			_args.ContainsKey("x") ? Convert.ToSingle(_args["x"]) : current.x,
			_args.ContainsKey("y") ? Convert.ToSingle(_args["y"]) : current.y,
			_args.ContainsKey("z") ? Convert.ToSingle(_args["z"]) : current.z);
	}

	// The angles that face the target, leaving the rotation as it was.
	private Vector3 lookAngles(Transform target)
	{
		Vector3 current = transform.eulerAngles;
		transform.LookAt(target.position);
		Vector3 angles = transform.eulerAngles;
		transform.eulerAngles = current;
		return angles;
	}

	// While moving, turns towards the look target, reaching it in about "looktime" seconds.
	private void lookUpdate(Transform target)
	{
		float lookTime = _args.ContainsKey("looktime") ? Convert.ToSingle(_args["looktime"]) : _time;
		Vector3 current = transform.eulerAngles;
		Vector3 goal = shortest(current, lookAngles(target));
		transform.eulerAngles = current + (goal - current) * Math.Min(1f, Time.deltaTime / lookTime);
	}

	// The end angles moved by whole turns so that each axis turns the short way round.
	private static Vector3 shortest(Vector3 from, Vector3 to)
	{
		return new Vector3(from.x + shortestDelta(from.x, to.x), from.y + shortestDelta(from.y, to.y), from.z + shortestDelta(from.z, to.z));
	}

	private static float shortestDelta(float from, float to)
	{
		float d = (to - from) % 360f;
		if (d > 180f)
			d -= 360f;
		else if (d < -180f)
			d += 360f;
		return d;
	}

	private static bool sameArgs(Hashtable a, Hashtable b)
	{
		if (a.Count != b.Count)
		{
			return false;
		}
		foreach (DictionaryEntry e in a)
		{
			if (!b.ContainsKey(e.Key) || !object.Equals(e.Value, b[e.Key]))
			{
				return false;
			}
		}
		return true;
	}

	// Fraction of the way along the curve at time fraction v (0..1).
	private static float ease(EaseType type, float v)
	{
		switch (type)
		{
		case EaseType.easeInCubic:
			return v * v * v;
		case EaseType.easeInSine:
			return 1f - MathF.Cos(v * MathF.PI / 2f);
		case EaseType.easeOutBack:
			v -= 1f;
			return v * v * (2.70158f * v + 1.70158f) + 1f;
		case EaseType.easeOutExpo:
			return 1f - MathF.Pow(2f, -10f * v);
		case EaseType.easeOutSine:
			return MathF.Sin(v * MathF.PI / 2f);
		default:
			return v;
		}
	}
}
