// The start: a short host that does the engine's part. It builds the scene (GameScene), runs the
// stand-in's frame loop and turns typed commands into taps, swipes and button presses.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
	public static int Main(string[] args)
	{
		string prefs = "PlayerPrefs.txt";
		int width = 1080, height = 1920;
		int? seed = null;
		// Options come as name-value pairs. A final name with no value is ignored, because the
		// loop needs i + 1 < Length, and an unknown name prints usage and returns 2.
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			switch (args[i])
			{
				case "--prefs": prefs = args[i + 1]; break;
				case "--seed": seed = int.Parse(args[i + 1], CultureInfo.InvariantCulture); break;
				case "--screen":
					// "720x1280" gives width 720 and height 1280.
					string[] size = args[i + 1].Split('x');
					width = int.Parse(size[0], CultureInfo.InvariantCulture);
					height = int.Parse(size[1], CultureInfo.InvariantCulture);
					break;
				default:
					Console.Error.WriteLine("usage: example [--prefs FILE] [--screen WxH] [--seed N]");
					return 2;
			}
		}

		GameScene scene = GameScene.Load(prefs, width, height, seed);
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
			// Blank lines are skipped without echo. Other lines are trimmed and echoed after "> "
			// before they run.
			if (words.Length == 0) continue;
			Console.WriteLine("> " + line.Trim());
			if (words[0] == "quit") break;
			// A failing command is printed, and the loop goes on with the next line.
			try
			{
				Run(scene, words);
			}
			catch (Exception e)
			{
				Console.WriteLine("exception: " + e);
			}
		}
		// Both quit and end of input lead here.
		Engine.SendToAll("OnApplicationQuit");
		return 0;
	}

	static float Number(string text) { return float.Parse(text, CultureInfo.InvariantCulture); }

	static void Run(GameScene scene, string[] words)
	{
		// Words after the command are rejoined with single spaces, so "look Camera Target"
		// searches for "Camera Target".
		string arg = words.Length > 1 ? string.Join(" ", words.Skip(1)) : "";
		switch (words[0])
		{
			case "wait": Engine.Run(Number(arg)); break;
			case "tap": scene.Tap(); break;
			case "swipe": scene.Swipe(Number(arg)); break;
			case "press":
				if (!scene.Press(arg)) Console.WriteLine(arg + " is not on screen");
				break;
			case "pause": Engine.SendToAll("OnApplicationPause", true); break;
			case "resume": Engine.SendToAll("OnApplicationPause", false); break;
			case "screen": Screen(scene); break;
			case "look":
				// Matches any substring of the name, so with no argument every live object is
				// listed.
				foreach (GameObject go in Engine.Objects.Where(o => o.live && o.name.Contains(arg)))
				{
					Console.WriteLine(go.name + " " + go.transform.position);
				}
				break;
			default:
				Console.WriteLine("commands: wait S, tap, swipe DX, press NAME, pause, resume, screen, look NAME, quit");
				break;
		}
	}

	/// <summary>The canvas resolution, then every active text that has something to show and every other UI image.</summary>
	static void Screen(GameScene scene)
	{
		Vector2 r = scene.CanvasScaler.referenceResolution;
		Console.WriteLine("canvas " + r.x + "x" + r.y);
		foreach (GameObject go in Engine.Objects.Where(o => o.live))
		{
			Text text = go.GetComponent<Text>();
			TextMesh mesh = go.GetComponent<TextMesh>();
			if (text != null || mesh != null)
			{
				string shown = text != null ? text.text : mesh.text;
				// Empty texts print nothing. An object with a Text or TextMesh never prints as an
				// image, since that branch runs only when both are missing.
				if (shown != "") Console.WriteLine("  " + go.name + ": " + shown.Replace("\n", " "));
			}
			else if (go.GetComponent<Image>() != null)
			{
				Console.WriteLine("  [" + go.name + "]");
			}
		}
	}
}
