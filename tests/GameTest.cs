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
}
