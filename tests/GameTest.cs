// Starts the game the way the example host does, in a fresh data folder, and acts as the player.
using System;
using System.IO;
using System.Linq;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;
using Zenject;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
	protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "farm-tests", Guid.NewGuid().ToString("N"));

	/// <summary>A fresh engine and stand-ins (a device in English), then the Main scene built, started and one second run.</summary>
	protected void Start(int seed = 1, string dataPath = null)
	{
		Engine.Reset();
		Engine.SystemLanguage = SystemLanguage.English;
		Engine.PersistentDataPath = dataPath ?? DataPath;
		Engine.SetRandomSeed(seed);
		StandInGraph.Reset();
		StandInStore.NextPurchasePaid = false;
		FarmAway.SceneManager.arguments = null;
		Host.Start();
		Host.Wait(1);
	}

	/// <summary>Runs the host's commands, one a line.</summary>
	protected void Run(params string[] lines)
	{
		foreach (var line in lines) Host.Run(line);
	}

	protected GameService Game { get { return Host.Find("GameManager").GetComponent<GameManager>().game; } }
	protected PlayerData Player { get { return Game.Player; } }
	protected string Screen { get { return string.Join("\n", Host.Screen()); } }

	/// <summary>What the player sees at a path.</summary>
	protected string TextAt(string path) { return Host.Find(path).GetComponent<UnityEngine.UI.Text>().text; }

	class Holder<T> { [Inject] public T Value; }

	/// <summary>A service of the running scene, as the container hands it to the game.</summary>
	protected T Service<T>()
	{
		var holder = new Holder<T>();
		MainScene.Context.Container.Inject(holder);
		return holder.Value;
	}

	/// <summary>A component of the scene (active or not).</summary>
	protected T Find<T>() where T : Component { return Engine.AllComponents.OfType<T>().First(); }

	/// <summary>Writes a cached settings JSON that the next start lays over the defaults.</summary>
	protected void CacheSettings(string json)
	{
		Directory.CreateDirectory(Path.Combine(DataPath, "StringCache"));
		File.WriteAllText(Path.Combine(DataPath, "StringCache", "Settings"), json);
	}

	public void Dispose()
	{
		Engine.Reset();
		try { Directory.Delete(DataPath, true); } catch (IOException) { }
	}
}
