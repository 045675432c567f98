// Starts the game as the host does, each test in a fresh data folder, and drives it with the host's commands.
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class TestGame
{
	public static string DataDir;

	public static void Start(string aScene = Scenes.FIRST_SCENE)
	{
		DataDir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", DataDir);
		NewProcess();
		Program.Start(aScene);
	}

	// The start again on the same data folder, as a player who quits and opens the game again.
	public static void Restart()
	{
		NewProcess();
		Program.Start(Scenes.FIRST_SCENE);
		Run("frames 400");
	}

	// Each start runs as in a new process: the game's statics (the events that forms and components subscribe to,
	// the singletons) start again from their initial values.
	static void NewProcess()
	{
		foreach (Type vType in typeof(GameManager).Assembly.GetTypes())
		{
			if (vType.IsGenericTypeDefinition)
				continue;
			foreach (FieldInfo vField in vType.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
				if (typeof(Delegate).IsAssignableFrom(vField.FieldType) && !vField.IsLiteral && !vField.IsInitOnly)
					vField.SetValue(null, null);
			if (vType.TypeInitializer != null)
				vType.TypeInitializer.Invoke(null, null);
		}
		PhotonNetwork.ResetStandIn();
	}

	// A first start plays the tutorial; this one starts on the main menu, with a saved config that says it was shown.
	public static void StartAtMainMenu()
	{
		Start();
		Run("frames 400");
		GameManager.Manager.mConfig.mTutorialShown = true;
		GameManager.Manager.mConfig.saveControlsConfig();
		Restart();
	}

	public static void Run(params string[] aCommands)
	{
		foreach (string vCommand in aCommands)
			Program.Command(vCommand);
	}

	// The form on screen (MyUI keeps it private, as Unity's inspector would show it).
	public static MyUIForm Form
	{
		get { return (MyUIForm)typeof(MyUI).GetField("mCurrentScreen", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(MyUI.Manager); }
	}

	public static short ScreenId
	{
		get { return Form.mScreenId; }
	}

	// Taps the visible sprite made from this frame, where a finger would reach it, and lets the fades run.
	public static void Tap(string aFrameName, int aFrames = 60)
	{
		UIObject vObject = UIToolkit.findVisible(aFrameName);
		Assert.True(vObject != null, aFrameName + " is not on screen");
		Vector2? vPoint = UIToolkit.tapPoint(vObject);
		Assert.True(vPoint.HasValue, aFrameName + " is covered");
		Run("tap " + vPoint.Value.x + " " + vPoint.Value.y, "frames " + aFrames);
	}

	public static bool Shows(string aText)
	{
		return Program.Screen().Exists(l => l.Contains(aText));
	}

	public static int Count(string aName)
	{
		int vCount = 0;
		foreach (Transform vTransform in UnityEngine.Object.FindObjectsOfType<Transform>())
			if (vTransform.gameObject.activeInHierarchy && vTransform.name == aName)
				vCount++;
		return vCount;
	}
}
