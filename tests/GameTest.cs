using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of the tests: a fresh engine and an empty data folder of its own for every test.
/// </summary>
public abstract class GameTest : IDisposable
{
	protected readonly string dataPath;

	protected GameTest()
	{
		PlayerLoop.Reset();
		dataPath = Path.Combine(Path.GetTempPath(), "cafe-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dataPath);
		Application.persistentDataPath = dataPath;
	}

	public virtual void Dispose()
	{
		PlayerLoop.Reset();
		try
		{
			Directory.Delete(dataPath, true);
		}
		catch (IOException)
		{
		}
	}

	/// <summary>An inactive object with a component, so that fields can be set before Awake.</summary>
	protected static T Make<T>(string name) where T : Component
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		return go.AddComponent<T>();
	}

	protected static void Wait(float seconds)
	{
		PlayerLoop.RunFrames((int)Math.Ceiling(seconds / PlayerLoop.frameTime));
	}

	/// <summary>What the game writes to the log (the device plug-ins' stand-ins log their calls) while a runs.</summary>
	protected static string Log(Action a)
	{
		StringWriter log = new StringWriter();
		TextWriter console = Console.Out;
		Console.SetOut(log);
		try
		{
			a();
		}
		finally
		{
			Console.SetOut(console);
		}
		return log.ToString();
	}

	/// <summary>A finger put down on the object and lifted, as the touch layer reports it.</summary>
	protected static void Tap(GameObject go)
	{
		Input.touches = new Touch[] { new Touch() };
		go.SendMessage("FingerBegin", new FingerTouch(), SendMessageOptions.DontRequireReceiver);
		Input.touches = new Touch[0];
		go.SendMessage("FingerEnd", new FingerTouch(), SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>One finger in the phase at the position, for a frame of the player loop.</summary>
	protected static void TouchFrame(TouchPhase phase, Vector2 position, Vector2 delta = default(Vector2))
	{
		Touch t = new Touch();
		t.phase = phase;
		t.position = position;
		t.deltaPosition = delta;
		Input.touches = new Touch[] { t };
		PlayerLoop.RunFrame();
	}

	protected static void Tap(Component c)
	{
		Tap(c.gameObject);
	}

	/// <summary>
	/// A button of the type, wired by the caller, receives the touch message the touch layer sends.
	/// </summary>
	protected static void Tap<T>(string message, Action<T> wire) where T : Component
	{
		GameObject go = new GameObject(typeof(T).Name);
		go.SetActive(false);
		T btn = go.AddComponent<T>();
		wire(btn);
		go.SetActive(true);
		go.SendMessage(message, new FingerTouch(), SendMessageOptions.DontRequireReceiver);
		UnityEngine.Object.DestroyImmediate(go);
	}
}
