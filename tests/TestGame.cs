// Starts the game as the host does, each test in a fresh data folder, and drives it with the host's commands.
using System;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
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
	// the singletons, the lists they keep) go back to the values they had before the first start.
	static System.Collections.Generic.List<Tuple<FieldInfo, object, object[]>> sInitialStatics;

	static void NewProcess()
	{
		if (sInitialStatics == null)
		{
			sInitialStatics = new System.Collections.Generic.List<Tuple<FieldInfo, object, object[]>>();
			foreach (Type vType in typeof(GameManager).Assembly.GetTypes())
			{
				if (vType.IsGenericTypeDefinition)
					continue;
				System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(vType.TypeHandle);
				foreach (FieldInfo vField in vType.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
					if (!vField.IsLiteral)
					{
						object vValue = vField.GetValue(null);
						sInitialStatics.Add(Tuple.Create(vField, vValue, Contents(vValue)));
					}
			}
		}
		foreach (Tuple<FieldInfo, object, object[]> vInitial in sInitialStatics)
		{
			if (vInitial.Item3 != null)
				Refill(vInitial.Item2, vInitial.Item3);
			if (!vInitial.Item1.IsInitOnly)
				vInitial.Item1.SetValue(null, vInitial.Item2);
		}
		PhotonNetwork.ResetStandIn();
	}

	// The items of a collection (array, list, dictionary, set), to put back into the same object.
	static object[] Contents(object aValue)
	{
		if (aValue is string || !(aValue is System.Collections.IEnumerable) || aValue.GetType().GetMethod("Clear", Type.EmptyTypes) == null && !(aValue is Array))
			return null;
		System.Collections.Generic.List<object> vItems = new System.Collections.Generic.List<object>();
		System.Collections.IEnumerable vEnumerable = aValue is System.Collections.IDictionary vDictionary ? new System.Collections.Generic.List<System.Collections.DictionaryEntry>(System.Linq.Enumerable.Cast<System.Collections.DictionaryEntry>(vDictionary)) : (System.Collections.IEnumerable)aValue;
		foreach (object vItem in vEnumerable)
			vItems.Add(vItem);
		return vItems.ToArray();
	}

	static void Refill(object aCollection, object[] aItems)
	{
		if (aCollection is Array vArray)
		{
			Array.Copy(aItems, vArray, aItems.Length);
			return;
		}
		aCollection.GetType().GetMethod("Clear", Type.EmptyTypes).Invoke(aCollection, null);
		MethodInfo vAdd = Array.Find(aCollection.GetType().GetMethods(), m => m.Name == "Add" && m.GetParameters().Length == 1);
		foreach (object vItem in aItems)
		{
			if (aCollection is System.Collections.IDictionary vDictionary)
				vDictionary.Add(((System.Collections.DictionaryEntry)vItem).Key, ((System.Collections.DictionaryEntry)vItem).Value);
			else
				vAdd.Invoke(aCollection, new[] { vItem });
		}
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

	public const string RIVAL = "Rival";
	public const string LEVEL = "helipad";

	// Game time in bigger frame steps (the match counts whole seconds, one tick a frame at most).
	public static void Seconds(float aSeconds, float aStep = 0.1f)
	{
		Engine.FrameStep = aStep;
		Engine.Frames(Mathf.CeilToInt(aSeconds / aStep));
		Engine.FrameStep = 0.02f;
	}

	// Main menu → Multiplayer → play as guest; the lobby's ad notice is closed.
	public static void IntoLobbyAsGuest()
	{
		StartAtMainMenu();
		TapKey("btnMultiplayer");
		TapKey("btnPlayAsGuest", 100);
		TapKey("btnOk");
		Assert.Equal(MyUI.SCREEN_MPLOBBY, ScreenId);
	}

	// Vote → the game mode (screen 8) and the level (screen 9) picked with the arrows → back to the room. The
	// wizard opens on the last pick: back to the first item (its left arrow then hides), then right.
	public static void VoteOnWizard(int aMode, string aLevel = LEVEL)
	{
		TapKey("btnVote");
		int[] vPicks = { aMode, Array.IndexOf(MyConfig.GameLevels, aLevel) };
		for (int vScreen = 0; vScreen < 2; vScreen++)
		{
			while (FindVisible("arrow_left.png") != null)
				Tap("arrow_left.png", 5);
			for (int i = 0; i < vPicks[vScreen]; i++)
				Tap("arrow_right.png", 5);
			TapKey(vScreen == 0 ? "btnNext" : "btnStart");
		}
	}

	// From the lobby, with the rival online: Play; the rival joins the room.
	public static void IntoRoomWithRival()
	{
		IntoLobbyAsGuest();
		Run("rival " + RIVAL);
		TapKey("btnPlay");
		Seconds(2);
	}

	// From the lobby, with the rival online: Play, both vote this mode, the roulette, the load; the match runs.
	public static void PlayMatch(int aMode)
	{
		IntoRoomWithRival();
		VoteOnWizard(aMode);
		Run("vote " + RIVAL + " " + aMode + " " + LEVEL);
		// once the local level is loaded (its client asks the others for their soldiers)
		for (int i = 0; i < 100 && !PhotonNetwork.SentRpcs.Exists(r => r.Method == "SendPhotonBasicPlayerInfo"); i++)
			Seconds(0.5f, 0.02f);
		Run("loaded " + RIVAL);
		for (int i = 0; i < 40 && !(ScreenId == MyUI.SCREEN_INGAME && GameManager.Manager.matchmaking.controller.Joined); i++)
			Seconds(0.5f);
		// the match begins on the next second's tick
		Seconds(1);
		Assert.Equal(LEVEL, Application.loadedLevelName);
		Assert.Equal(MyUI.SCREEN_INGAME, ScreenId);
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

	// The visible sprite showing this frame (or made from it), the front one if several.
	public static UIObject FindVisible(string aFrameName)
	{
		UIObject vFound = null;
		foreach (UIObject vObject in UI.sObjects)
			if (vObject is UISprite vSprite && vSprite.shown && (vSprite.frameName == aFrameName || vSprite.mFrame == aFrameName) && (vFound == null || UI.frontFirst(vSprite, vFound) < 0))
				vFound = vSprite;
		return vFound;
	}

	// Taps the visible sprite made from this frame, where a finger would reach it, and lets the fades run.
	public static void Tap(string aFrameName, int aFrames = 60)
	{
		UIObject vObject = FindVisible(aFrameName);
		Assert.True(vObject != null, aFrameName + " is not on screen");
		Vector2? vPoint = UIToolkit.tapPoint(vObject);
		Assert.True(vPoint.HasValue, aFrameName + " is covered");
		Run("tap " + vPoint.Value.x + " " + vPoint.Value.y, "frames " + aFrames);
	}

	// Taps the middle of a caption found by its text, as a player taps the button he reads, and lets the fades run.
	public static void TapText(string aText, int aFrames = 60)
	{
		string vLine = Program.Screen().Find(l => l.StartsWith("ui text \"" + aText + "\""));
		Assert.True(vLine != null, aText + " is not on screen");
		Match vRect = Regex.Match(vLine, @"x=(-?\d+) y=(-?\d+) w=(\d+) h=(\d+)");
		float vX = int.Parse(vRect.Groups[1].Value) + int.Parse(vRect.Groups[3].Value) / 2f;
		float vY = int.Parse(vRect.Groups[2].Value) + int.Parse(vRect.Groups[4].Value) / 2f;
		Run(FormattableString.Invariant($"tap {vX} {vY}"), "frames " + aFrames);
	}

	// The same for the caption that LanguageManager gives for this key.
	public static void TapKey(string aKey, int aFrames = 60)
	{
		TapText(LanguageManager.GetText(aKey), aFrames);
	}

	// A swipe in the look half of the screen turns the view onto the middle of the target: a look touch turns half
	// a degree per pixel at sensitivity 1 (the input's tenth of a pixel, 5 degrees each).
	public static void LookAt(GameObject aTarget)
	{
		vp_FPCamera vCamera = GameManager.Manager.mAppManager.Camera;
		Vector3 vTo = aTarget.transform.position + Vector3.up - vCamera.transform.position;
		Vector2 vNow = GameManager.Manager.mAppManager.PlayerEventHandler.Rotation.Get();
		float vYaw = ((Mathf.Atan2(vTo.x, vTo.z) * Mathf.Rad2Deg - vNow.y) % 360f + 540f) % 360f - 180f;
		float vPitch = -Mathf.Atan2(vTo.y, new Vector2(vTo.x, vTo.z).magnitude) * Mathf.Rad2Deg - vNow.x;
		float vPixels = 0.5f * vCamera.MouseSensitivity;
		Run(FormattableString.Invariant($"drag 960 360 {960 + vYaw / vPixels} {360 + vPitch / vPixels}"));
	}

	// The line where MyUI draws this player's name with OnGUI, null where it isn't drawn.
	public static string NameLabel(string aName)
	{
		return Program.Screen().Find(l => l.StartsWith("gui label") && l.EndsWith("\"" + aName + "\""));
	}

	public static bool ShowsKey(string aKey)
	{
		return Shows("\"" + LanguageManager.GetText(aKey) + "\"");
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
