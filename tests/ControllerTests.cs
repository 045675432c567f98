// Job 16: a game controller in the menus. Its pad (the virtual buttons "MFi Up/Down/Left/Right") moves the focus
// over a form's buttons, A presses the focused one, B goes back (or closes a dialog); left and right move a
// focused slider. The first input of the controller connects it.
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class ControllerTests
{
	static Vector2 Centre(UIObject aObject)
	{
		return aObject.screenRect.center;
	}

	// The highlight's centre, or null while it is not shown.
	static Vector2? Focus
	{
		get
		{
			UIObject vFocus = TestGame.FindVisible("focus_selected.png");
			return vFocus == null ? (Vector2?)null : Centre(vFocus);
		}
	}

	// The centre of the button under a caption.
	static Vector2 ButtonUnder(string aKey)
	{
		string vText = "\"" + LanguageManager.GetText(aKey) + "\"";
		string vLine = Program.Screen().Find(l => l.StartsWith("ui text ") && l.Contains(vText));
		Assert.True(vLine != null, aKey + " is not on screen");
		Match vRect = Regex.Match(vLine, @"x=(-?\d+) y=(-?\d+) w=(\d+) h=(\d+)");
		return new Vector2(int.Parse(vRect.Groups[1].Value) + int.Parse(vRect.Groups[3].Value) / 2f, int.Parse(vRect.Groups[2].Value) + int.Parse(vRect.Groups[4].Value) / 2f);
	}

	static void AssertFocusOn(Vector2 aCentre)
	{
		Assert.True(Focus.HasValue, "no focus shown");
		Assert.InRange(Vector2.Distance(Focus.Value, aCentre), 0f, 20f);
	}

	static void Press(string aButton, int aFrames = 2)
	{
		TestGame.Run("key MFi " + aButton, "frames " + aFrames);
	}

	[Fact]
	public void ThePadMovesTheFocusAPressesItAndBGoesBack()
	{
		TestGame.StartAtMainMenu();
		Vector2 vMultiplayer = ButtonUnder("btnMultiplayer");
		Vector2 vPractice = ButtonUnder("btnMainPractice");
		Assert.Null(Focus);

		Press("Up");
		AssertFocusOn(vMultiplayer);
		Press("Down");
		AssertFocusOn(vPractice);
		Press("A", 60);
		Assert.Equal(MyUI.SCREEN_SINGLEPLAYER, TestGame.ScreenId);
		AssertFocusOn(ButtonUnder("btnHunting"));
		Press("B", 60);
		Assert.Equal(MyUI.SCREEN_MAIN, TestGame.ScreenId);
	}

	// The focus stops at both ends of the list; an open dialog takes the focus (its OK is also what B presses);
	// right and left move a focused slider by 0.05.
	[Fact]
	public void TheFocusStopsAtTheEndsADialogTakesItAndASliderMovesByAStep()
	{
		TestGame.StartAtMainMenu();
		Vector2 vAbout = Centre(TestGame.FindVisible("about.png"));
		Vector2 vOptions = Centre(TestGame.FindVisible("settings.png"));
		for (int i = 0; i < 3; i++)
			Press("Down");
		AssertFocusOn(vOptions);
		for (int i = 0; i < 4; i++)
			Press("Up");
		AssertFocusOn(vAbout);

		TestGame.Form.showDialog(new MyUIContext { errorId = 9 });
		TestGame.Run("frames 2");
		AssertFocusOn(ButtonUnder("btnOk"));
		Press("Down");
		AssertFocusOn(ButtonUnder("btnOk"));
		Press("B");
		Assert.False(TestGame.Shows(LanguageManager.GetText("errorDisconnected")));

		// Options (the last button) → Controls (the second) → its preselected Customize layout → the layout
		// editor, whose list ends on its transparency slider
		Press("Down");
		Press("A", 60);
		Press("Down");
		Press("A", 60);
		Assert.Equal(MyUI.SCREEN_CONTROLS, TestGame.ScreenId);
		Press("A", 60);
		Assert.Equal(MyUI.SCREEN_LAYOUT, TestGame.ScreenId);
		UISlider vSlider = (UISlider)TestGame.FindVisible("slider.png");
		float vValue = vSlider.value;
		Press("Down");
		AssertFocusOn(Centre(vSlider));
		Press("Right");
		Assert.Equal(vValue + 0.05f, vSlider.value, 3);
		Press("Left");
		Press("Left");
		Assert.Equal(vValue - 0.05f, vSlider.value, 3);
		AssertFocusOn(Centre(vSlider));
	}

	// A form's highlight goes with it: A on the level picker's Start leaves none of it over the match room.
	[Fact]
	public void AFormsHighlightGoesWithTheForm()
	{
		TestGame.IntoRoomWithRival();
		TestGame.TapKey("btnVote");
		TestGame.TapKey("btnNext");
		Press("Right");
		Assert.True(Focus.HasValue);
		Press("A", 60);
		Assert.Equal(MyUI.SCREEN_MPMATCH_CREATE, TestGame.ScreenId);
		Assert.Null(Focus);
	}
}
