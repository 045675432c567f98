// Job 14: the tutorial (16), played as a player does: swipes to look and move, the joystick to walk and run, the
// HUD's fire, crouch and aim buttons; then the return to the menus.
using System;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class TutorialTests
{
	// The centre of the static joystick at its default place (5% in from the bottom left, a radius of 100).
	const int MOVE_X = 164;
	const int STICK_Y = 584;

	static object FormField(string aName)
	{
		for (Type vType = TestGame.Form.GetType(); vType != null; vType = vType.BaseType)
		{
			FieldInfo vField = vType.GetField(aName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (vField != null)
				return vField.GetValue(TestGame.Form);
		}
		throw new ArgumentException(aName);
	}

	static string Step
	{
		get { return FormField("mTutorialState").ToString(); }
	}

	static Vector2 Device(float aX, float aY)
	{
		return new Vector2(aX, Screen.height - aY);
	}

	// The joystick pushed from its centre by (aX, aY) pixels (up is forward) and held until the step changes,
	// at most aFrames frames.
	static void HoldStick(float aX, float aY, int aFrames)
	{
		string vStep = Step;
		Engine.TouchDown(0, Device(MOVE_X, STICK_Y));
		Engine.Frame();
		for (int i = 0; i < aFrames && Step == vStep; i++)
		{
			Engine.TouchMove(0, Device(MOVE_X + aX, STICK_Y - aY));
			Engine.Frame();
		}
		Engine.TouchUp(0, Device(MOVE_X + aX, STICK_Y - aY));
		Engine.Frames(2);
	}

	static Vector2 ButtonPoint(string aField)
	{
		Vector2? vPoint = UIToolkit.tapPoint((UIObject)FormField(aField));
		Assert.True(vPoint.HasValue, aField + " is not tappable");
		return vPoint.Value;
	}

	// Aims and keeps the fire button down until the target falls, at most 40 bursts.
	static void ShootDown(string aTarget)
	{
		GameObject vTarget = GameObject.Find(aTarget);
		Vector2 vFire = ButtonPoint("mFireButton");
		for (int i = 0; i < 40 && vTarget.activeSelf; i++)
		{
			if (i % 5 == 0)
				TestGame.LookAt(vTarget);
			TestGame.Run(FormattableString.Invariant($"drag {vFire.x} {vFire.y} {vFire.x} {vFire.y}"));
		}
		Assert.False(vTarget.activeSelf, aTarget + " still stands");
	}

	static void Tap(string aField)
	{
		Vector2 vPoint = ButtonPoint(aField);
		TestGame.Run(FormattableString.Invariant($"tap {vPoint.x} {vPoint.y}"), "frames 10");
	}

	static void WaitForStep(string aStep, int aFrames = 400)
	{
		for (int i = 0; i < aFrames && Step != aStep; i++)
			Engine.Frame();
		Assert.Equal(aStep, Step);
	}

	static void LookAndMove()
	{
		Assert.Equal("HowtoLook", Step);
		Assert.True(TestGame.Shows(LanguageManager.GetText("labelTutorialLook")));
		for (int i = 0; i < 15; i++)
			TestGame.Run("drag 900 400 1000 380");
		Assert.Equal("HowtoMove", Step);
		for (int i = 0; i < 15; i++)
			TestGame.Run($"drag {MOVE_X} {STICK_Y} {MOVE_X} {STICK_Y - 100}");
		Assert.Equal("HowtoMoveFwd", Step);
	}

	static void WalkToTheWeapon()
	{
		HoldStick(0, 60, 400);
		Assert.Equal("HowtoFire", Step);
		Assert.Equal("1M4", GameManager.Manager.mAppManager.PlayerEventHandler.CurrentWeaponName.Get());
	}

	static void ShootTheTargets()
	{
		ShootDown("EnemyDummy");
		WaitForStep("HowtoFireLooking");
		for (int i = 1; i <= 4; i++)
			ShootDown("EnemyDummy" + i);
		WaitForStep("HowtoRun");
	}

	static void RunCrouchAndTakeTheSniper()
	{
		HoldStick(0, 200, 400);
		Assert.Equal("HowtoCrouch", Step);
		Tap("mCrouchButton");
		Assert.Equal("GetTheSniper", Step);
		TestGame.LookAt(GameObject.Find("PickupSniper"));
		HoldStick(0, 60, 400);
		Assert.Equal("HowtoZoom", Step);
	}

	static void ZoomAndShootTheSniper()
	{
		Tap("mAimButton");
		ShootDown("EnemySniper");
		Assert.Equal("Completed", Step);
		Assert.True(TestGame.Shows(LanguageManager.GetText("labelTutorialCompleted")));
	}

	[Fact]
	public void AFirstRunTutorialGoesFromLookingToTheSniperAndEndsOnTheMainMenu()
	{
		TestGame.Start();
		TestGame.Run("frames 400");
		LookAndMove();
		WalkToTheWeapon();
		ShootTheTargets();
		RunCrouchAndTakeTheSniper();
		ZoomAndShootTheSniper();
		TestGame.Run("frames 800");
		Assert.Equal("mainui", Application.loadedLevelName);
		Assert.Equal(MyUI.SCREEN_MAIN, TestGame.ScreenId);
		TestGame.Restart();
		Assert.Equal(MyUI.SCREEN_MAIN, TestGame.ScreenId);
	}

	// Launched from the single player menu; each step waits for what it teaches: fumbling the joystick gets the
	// red tip, running short of the line keeps the run step, the sniper can't be hurt before the zoom. The end
	// goes back to the single player menu.
	[Fact]
	public void ALaunchByHandWaitsForEachLessonAndReturnsToTheSinglePlayerMenu()
	{
		TestGame.StartAtMainMenu();
		TestGame.Run("tap " + TextPoint("btnMainPractice"), "frames 60");
		TestGame.Run("tap " + TextPoint("btnTutorial"), "frames 420");
		LookAndMove();

		// three quick pushes in half a second of swiping are fumbling
		for (int i = 0; i < 3; i++)
			TestGame.Run($"drag {MOVE_X} {STICK_Y} {MOVE_X + 30} {STICK_Y}");
		UITextInstance vTip = (UITextInstance)FormField("mHowtoMoveFwdTip");
		Assert.Equal(LanguageManager.GetText("labelTutorialFailsMoving"), vTip.text);
		Assert.Equal(new Color(1f, 0f, 0f), new Color(vTip.color.r, vTip.color.g, vTip.color.b));
		Assert.Equal("HowtoMoveFwd", Step);
		WalkToTheWeapon();
		ShootTheTargets();

		// a short run stops short of z = -55
		float vStart = GameManager.Manager.mAppManager.Player.transform.position.z;
		HoldStick(0, 200, 60);
		TestGame.Run("frames 100");
		Assert.InRange(GameManager.Manager.mAppManager.Player.transform.position.z, vStart + 2f, -55f);
		Assert.Equal("HowtoRun", Step);
		RunCrouchAndTakeTheSniper();

		// unzoomed, the sniper takes no damage
		GameObject vSniper = GameObject.Find("EnemySniper");
		TestGame.LookAt(vSniper);
		Vector2 vFire = ButtonPoint("mFireButton");
		for (int i = 0; i < 15; i++)
			TestGame.Run(FormattableString.Invariant($"drag {vFire.x} {vFire.y} {vFire.x} {vFire.y}"));
		Assert.True(vSniper.activeSelf);
		Assert.Equal(vSniper.GetComponent<SoldierAI>().MaxHealth, vSniper.GetComponent<SoldierAI>().getHReyalp());
		ZoomAndShootTheSniper();

		TestGame.Run("frames 800");
		Assert.Equal(MyUI.SCREEN_SINGLEPLAYER, TestGame.ScreenId);
	}

	static string TextPoint(string aKey)
	{
		string vText = "\"" + LanguageManager.GetText(aKey) + "\"";
		string vLine = Program.Screen().Find(l => l.StartsWith("ui text ") && l.Contains(vText));
		Assert.True(vLine != null, aKey + " is not on screen");
		Match vRect = Regex.Match(vLine, @"x=(-?\d+) y=(-?\d+) w=(\d+) h=(\d+)");
		return (int.Parse(vRect.Groups[1].Value) + int.Parse(vRect.Groups[3].Value) / 2) + " " + (int.Parse(vRect.Groups[2].Value) + int.Parse(vRect.Groups[4].Value) / 2);
	}
}
