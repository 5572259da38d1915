using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the host does (GameScene.Load on a prefs file written first) and gives the
/// tests the host's input and a look at what the game leaves behind.
/// </summary>
public sealed class Game : IDisposable
{
	public readonly string PrefsFile = Path.GetTempFileName();
	public readonly GameScene Scene;

	public Game(string prefs = "", int width = 1080, int height = 1920, int seed = 7)
	{
		File.WriteAllText(PrefsFile, prefs.Replace(";", "\n"));
		Scene = GameScene.Load(PrefsFile, width, height, seed);
	}

	public void Dispose() { File.Delete(PrefsFile); }

	public void Wait(float seconds) { Engine.Run(seconds); }
	public void Tap() { Scene.Tap(); }
	public void Press(string button) { Assert.True(Scene.Press(button), button + " is not on screen"); }

	/// <summary>What the prefs file holds now.</summary>
	public Dictionary<string, string> Saved()
	{
		return File.ReadAllLines(PrefsFile).Where(l => l.Contains('=')).ToDictionary(l => l.Split('=')[0], l => l.Split('=')[1]);
	}

	/// <summary>Throws at the kick bar's centre (a perfect throw) and lets the hand let go.</summary>
	public void PerfectThrow()
	{
		Wait(1f);
		Tap();
		UntilFlying();
	}

	/// <summary>Throws at the end of the kick bar's swing (angle 350) and lets the hand let go.</summary>
	public void WeakThrow()
	{
		Wait(0.5f);
		Tap();
		UntilFlying();
	}

	/// <summary>Runs frames until the hand lets go of the plane.</summary>
	public void UntilFlying()
	{
		for (int i = 0; i < 600 && !Plane.isFlying; i++) Engine.Frame(1f / 60f);
		Assert.True(Plane.isFlying);
	}

	public static GameController Controller { get { return GameController.instance; } }
	public static UI_CONTROLLER Ui { get { return UI_CONTROLLER.instance; } }
	public static PaperplaneController Plane { get { return PaperplaneController.instance; } }
	public static ModulesController Modules { get { return ModulesController.instance; } }

	/// <summary>Live scene objects whose name starts with the given text.</summary>
	public static List<GameObject> Live(string prefix)
	{
		return Engine.Objects.Where(o => o.live && o.name.StartsWith(prefix)).ToList();
	}

	/// <summary>Puts an object a little ahead of the flying plane, in its path.</summary>
	public static void PutAhead(Transform t, float ahead = 25f)
	{
		t.position = Plane.transform.position + new Vector3(ahead, 0f, 0f) - new Vector3(0f, t.GetComponent<BoxCollider>()?.center.y ?? 0f, 0f);
	}

	/// <summary>Builds the track on as the plane's module count grows, until it holds the given number of modules.</summary>
	public static void BuildTrackPast(int modules)
	{
		for (int m = 1; Modules.FlyModulesList.Count < modules; m++)
		{
			Plane.currentFlyModuleNum = m;
			Modules.CheckModules();
		}
	}

	public static object Call(object target, string method, params object[] args)
	{
		MethodInfo m = target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
		return m.Invoke(target, args);
	}

	public static T Get<T>(object target, string field)
	{
		return (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(target);
	}

	public static void Set(object target, string field, object value)
	{
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
	}

	/// <summary>DateTime ticks of a moment the given seconds ago, as the game saves exitTime.</summary>
	public static long TicksAgo(double seconds) { return DateTime.UtcNow.AddSeconds(-seconds).Ticks; }
}
