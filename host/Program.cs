// The start: plays Unity's part for the game's scripts. It registers a builder for each scene that the code
// loads, loads the first scene, runs the frame loop and takes typed commands on standard input:
// frames N, tap X Y, drag X1 Y1 X2 Y2, key K, type TEXT, screen, quit, and the other players' commands
// (Rivals). The log goes to standard output.
using System;
using System.Globalization;
using UnityEngine;

public static class Program
{
	public static int Main(string[] aArgs)
	{
		Start(aArgs.Length > 1 && aArgs[0] == "--scene" ? aArgs[1] : Scenes.FIRST_SCENE);
		string vLine;
		while ((vLine = Console.ReadLine()) != null && Command(vLine))
		{
		}
		return 0;
	}

	public static void Start(string aScene)
	{
		Engine.Reset();
		Scenes.Register();
		Application.LoadLevel(aScene);
		Engine.Frame();
	}

	// Runs one typed command; false on quit.
	public static bool Command(string aLine)
	{
		string[] vWords = aLine.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
		if (vWords.Length == 0)
			return true;
		string vRest = vWords.Length > 1 ? vWords[1] : "";
		float[] vNumbers = Numbers(vRest);
		switch (vWords[0])
		{
		case "frames":
			Engine.Frames(vNumbers.Length > 0 ? (int)vNumbers[0] : 1);
			break;
		case "tap":
			Engine.TouchDown(0, ToDevice(vNumbers[0], vNumbers[1]));
			Engine.Frame();
			Engine.TouchUp(0, ToDevice(vNumbers[0], vNumbers[1]));
			Engine.Frames(2);
			break;
		case "drag":
			Engine.TouchDown(0, ToDevice(vNumbers[0], vNumbers[1]));
			Engine.Frame();
			for (int i = 1; i <= 10; i++)
			{
				Engine.TouchMove(0, ToDevice(vNumbers[0] + (vNumbers[2] - vNumbers[0]) * i / 10f, vNumbers[1] + (vNumbers[3] - vNumbers[1]) * i / 10f));
				Engine.Frame();
			}
			Engine.TouchUp(0, ToDevice(vNumbers[2], vNumbers[3]));
			Engine.Frames(2);
			break;
		case "key":
			Press(vRest, true);
			Engine.Frame();
			Press(vRest, false);
			Engine.Frames(2);
			break;
		case "type":
			Engine.TypeText(vRest);
			Engine.Frames(2);
			break;
		case "screen":
			foreach (string vShown in Screen())
				Console.WriteLine(vShown);
			break;
		case "quit":
			return false;
		default:
			if (!Rivals.Command(vWords[0], vRest))
				Console.WriteLine("unknown command: " + vWords[0]);
			break;
		}
		return true;
	}

	// What the toolkits and OnGUI show, one line each.
	public static System.Collections.Generic.List<string> Screen()
	{
		System.Collections.Generic.List<string> vLines = new System.Collections.Generic.List<string>();
		foreach (string vShown in UI.describeScreen())
			vLines.Add("ui " + vShown);
		foreach (GUIDraw vDraw in Engine.GuiLog)
			vLines.Add("gui " + vDraw);
		return vLines;
	}

	// A key by its KeyCode name, else an input button (Fire1, Fire2, ...).
	static void Press(string aName, bool aDown)
	{
		KeyCode vKey;
		if (Enum.TryParse(aName, true, out vKey))
			Engine.Key(vKey, aDown);
		else
			Engine.Button(aName, aDown);
	}

	// The commands take the top-left origin of the screen listing; Unity's touches start at the bottom-left.
	static Vector2 ToDevice(float aX, float aY)
	{
		return new Vector2(aX, UnityEngine.Screen.height - aY);
	}

	static float[] Numbers(string aText)
	{
		string[] vParts = aText.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		float[] vNumbers = new float[vParts.Length];
		for (int i = 0; i < vParts.Length; i++)
			float.TryParse(vParts[i], NumberStyles.Float, CultureInfo.InvariantCulture, out vNumbers[i]);
		return vNumbers;
	}
}
