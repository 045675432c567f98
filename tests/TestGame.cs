// Starts the game as the host does, each test in a fresh data folder, and drives it with the host's commands.
using System;
using System.IO;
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
		Program.Start(aScene);
	}

	public static void Run(params string[] aCommands)
	{
		foreach (string vCommand in aCommands)
			Program.Command(vCommand);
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
