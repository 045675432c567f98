/*
 * Runs the end-of-match winner screen for a multiplayer game. createLayout builds the title and
 * three hidden medal panels, subscribes to the score-completed event and schedules two timers: at
 * 5 s it hides the title and opens an in-game score dialog, and at 6 s it starts the score-adding
 * loop. refreshLayout teleports the player to a per-level camera spot and places, dresses and
 * fills in up to three podium soldiers by rank. When the score event fires, onCompleteShowingScore
 * loads the main UI level. destroy undoes the subscription and the widgets that createLayout made.
 */
using System;
using UnityEngine;

public class MyUIMPMatchScoreForm : MyUIForm
{
	/// <summary>
	/// Text widgets for one medal panel; a caption label and a matching Value label for each of
	/// rank, score, kill/death ratio and clan, all parented to that panel's medal button.
	/// </summary>
	private struct UIPlayerLabels
	{
		public UITextInstance mLabelName;

		public UITextInstance mLabelClan;

		public UITextInstance mLabelScore;

		public UITextInstance mLabelKD;

		public UITextInstance mLabelRank;

		public UITextInstance mLabelClanValue;

		public UITextInstance mLabelScoreValue;

		public UITextInstance mLabelKDValue;

		public UITextInstance mLabelRankValue;
	}

	/// <summary>
	/// Score dialog built by the 5-second timer in createLayout; it stays null until then, so every
	/// user checks it first.
	/// </summary>
	private MyUIInGameScoreDialog mScoreDlg;

	/// <summary>
	/// Per-level local positions for the podium soldiers, suffix 1 to 3 being the rank;
	/// getSoldierPositon picks one by level name and rank.
	/// </summary>
	private Vector3 POS_CUBE1 = new Vector3(28.81f, 10281.71f, 28.82f);

	private Vector3 POS_CUBE2 = new Vector3(29.45f, 10281.71f, 26.64f);

	private Vector3 POS_CUBE3 = new Vector3(26.34f, 10281.71f, 29.44f);

	private Vector3 POS_TREE1 = new Vector3(69.44f, 10232.17f, 11.23f);

	private Vector3 POS_TREE2 = new Vector3(70.10262f, 10232.17f, 9.05207f);

	private Vector3 POS_TREE3 = new Vector3(67f, 10232.17f, 11.84f);

	private Vector3 POS_DESERT1 = new Vector3(80.3f, 10239.61f, 3.87f);

	private Vector3 POS_DESERT2 = new Vector3(80.96262f, 10239.61f, 1.69207f);

	private Vector3 POS_DESERT3 = new Vector3(77.86f, 10239.61f, 4.48f);

	private Vector3 POS_CAVE1 = new Vector3(-44.08f, 10251.3f, 56.67f);

	private Vector3 POS_CAVE2 = new Vector3(-43.51738f, 10251.3f, 54.49207f);

	private Vector3 POS_CAVE3 = new Vector3(-46.62f, 10251.3f, 57.28f);

	private Vector3 POS_HELIPAD1 = new Vector3(29.22f, 10247.66f, 16.83f);

	private Vector3 POS_HELIPAD2 = new Vector3(29.88262f, 10247.66f, 14.65207f);

	private Vector3 POS_HELIPAD3 = new Vector3(26.78f, 10247.66f, 17.44f);

	private Vector3 POS_CONSTRUCTION1 = new Vector3(76.94f, 10256.53f, -20.02f);

	private Vector3 POS_CONSTRUCTION2 = new Vector3(77.60262f, 10256.53f, -22.19793f);

	private Vector3 POS_CONSTRUCTION3 = new Vector3(74.5f, 10256.53f, -19.41f);

	private Vector3 POS_WWII1 = new Vector3(61.08f, 10241.67f, -73.43f);

	private Vector3 POS_WWII2 = new Vector3(61.68f, 10241.67f, -75.63f);

	private Vector3 POS_WWII3 = new Vector3(58.58f, 10241.67f, -72.83f);

	private Vector3 POS_SHIPYARD1 = new Vector3(0.69f, 10244.78f, -7.05f);

	private Vector3 POS_SHIPYARD2 = new Vector3(1.01f, 10244.78f, -9.03f);

	private Vector3 POS_SHIPYARD3 = new Vector3(-1.86f, 10244.7f, -7.07f);

	private Vector3 POS_JAPVILLAGE1 = new Vector3(300.99f, 10255.85f, 362f);

	private Vector3 POS_JAPVILLAGE2 = new Vector3(301.99f, 10255.85f, 360f);

	private Vector3 POS_JAPVILLAGE3 = new Vector3(297.99f, 10255.85f, 363f);

	/// <summary>
	/// Per-level world positions handed to Teleport in refreshLayout, each paired there with its
	/// own Vector2 argument.
	/// </summary>
	private static Vector3 WC_POS_THECUBE = new Vector3(30.36f, 41.8f, 30.62f);

	private static Vector3 WC_POS_TREE = new Vector3(71.9f, -8.1f, 13.8f);

	private static Vector3 WC_POS_DESERT = new Vector3(82.9f, -0.9f, 6.5f);

	private static Vector3 WC_POS_CAVE = new Vector3(-41.7f, 11f, 59f);

	private static Vector3 WC_POS_HELIPAD = new Vector3(30.81f, 7.3f, 18.57f);

	private static Vector3 WC_POS_CONSTRUCTION = new Vector3(78.66f, 16.34f, -18.31f);

	private static Vector3 WC_POS_WW2 = new Vector3(63.1f, 1.18f, -71.1f);

	private static Vector3 WC_POS_SHIPYARD = new Vector3(2.39f, 4.75f, -5.18f);

	private static Vector3 WC_POS_JAPVILLAGE = new Vector3(302.95f, 15.51f, 364.19f);

	private UIButton mScreenTitleButton;

	private UITextInstance mLabelScreenTitle;

	/// <summary>
	/// Country id of the rank 1 player, set only by customizeSoldier when that player's
	/// countryIndex is inside mCountriesId.
	/// </summary>
	private string mCountryWinner;

	/// <summary>
	/// Depth passed to UIButton.create for the three medal buttons.
	/// </summary>
	private const int MAIN_Z = 12;

	/// <summary>
	/// Medal buttons and label sets, both indexed by rank minus one (rank 1 is slot 0).
	/// </summary>
	private UIButton[] mMedalButtons;

	private UIPlayerLabels[] mMedalLabels;

	/// <summary>
	/// Animation on the winner soldier's child model, kept so the 4.5 s timer can switch its clip
	/// later.
	/// </summary>
	private Animation mWinnerAnim;

	public MyUIMPMatchScoreForm(short aScreenId, MyUIContext aContext)
		: base(aScreenId, aContext)
	{
		// Fixed at three slots; createLayout, destroy and the alpha methods all loop over exactly
		// three entries.
		mMedalLabels = new UIPlayerLabels[3];
		mMedalButtons = new UIButton[3];
	}

	/// <summary>
	/// Dresses the soldier object named "UISoldierHD_" plus the rank and fills that rank's medal
	/// panel. It relies on aRank being 1 to 3, since it indexes the three-slot arrays with aRank -
	/// 1. It returns early without touching anything if matchmaking, its controller or the player
	/// info for that rank is missing.
	/// </summary>
	private void customizeSoldier(int aRank)
	{
		if (!(GameManager.Manager.matchmaking != null) || !(GameManager.Manager.matchmaking.controller != null))
		{
			return;
		}
		MyUIPlayerInfo playerInfoByRank = GameManager.Manager.matchmaking.controller.getPlayerInfoByRank(aRank);
		if (playerInfoByRank == null)
		{
			return;
		}
		string soldierName = "UISoldierHD_" + aRank;
		GameObject soldier = GameObject.Find(soldierName);
		GameManager.debugLog("customizeSoldier(): Customizing for " + playerInfoByRank.playerName);
		// The local player's texture is loaded under the fixed name "PhotoNetwork"; every other
		// player is looked up by player name.
		string aFilename = ((!GameManager.Manager.IsLocalPlayer(playerInfoByRank.playerName)) ? playerInfoByRank.playerName : "PhotoNetwork");
		mConfig.setSoldierTexture(aRank, soldier, aFilename, playerInfoByRank.soldierColorIdx, playerInfoByRank.soldierHeadIdx, playerInfoByRank.soldierHeadColorIdx);
		// The weapon index is shifted up by one before it is passed on, so stored index 0 becomes
		// 1.
		GameManager.Manager.updateUISoldierWeapon(aRank, "UISoldierHD_" + aRank, playerInfoByRank.soldierWeaponIdx + 1, playerInfoByRank.soldierCamoIdx);
		mMedalButtons[aRank - 1].hidden = false;
		// Rank 1 sits centred, rank 2 to one side (-0.25) and rank 3 to the other (+0.25), all at
		// the same 0.015 from the bottom.
		if (aRank == 1)
		{
			mMedalButtons[aRank - 1].positionFromBottom(0.015f, 0f);
		}
		else if (aRank == 2)
		{
			mMedalButtons[aRank - 1].positionFromBottom(0.015f, -0.25f);
		}
		else if (aRank == 3)
		{
			mMedalButtons[aRank - 1].positionFromBottom(0.015f, 0.25f);
		}
		mMedalLabels[aRank - 1].mLabelRank.hidden = false;
		mMedalLabels[aRank - 1].mLabelScore.hidden = false;
		mMedalLabels[aRank - 1].mLabelKD.hidden = false;
		mMedalLabels[aRank - 1].mLabelClan.hidden = false;
		mMedalLabels[aRank - 1].mLabelScoreValue.hidden = false;
		mMedalLabels[aRank - 1].mLabelRankValue.hidden = false;
		mMedalLabels[aRank - 1].mLabelKDValue.hidden = false;
		mMedalLabels[aRank - 1].mLabelClanValue.hidden = false;
		mMedalLabels[aRank - 1].mLabelRankValue.text = playerInfoByRank.rankMP.ToString();
		mMedalLabels[aRank - 1].mLabelScoreValue.text = playerInfoByRank.scoreMP.ToString();
		// Deaths are clamped to at least 1 so a player with no deaths does not divide by zero: 7
		// kills and 0 deaths shows "7.00", and 9 kills and 4 deaths shows "2.25".
		mMedalLabels[aRank - 1].mLabelKDValue.text = string.Format("{0:0.00}", (float)playerInfoByRank.statKills / Mathf.Max(1, playerInfoByRank.statDeaths));
		// An empty or null clan is shown as a single space rather than as an empty string.
		mMedalLabels[aRank - 1].mLabelClanValue.text = ((!string.IsNullOrEmpty(playerInfoByRank.clan)) ? playerInfoByRank.clan : " ");
		// Passes the name label's position with y negated and a zero-sized rect.
		MyUI.setPlayerNameMedalInfo(playerInfoByRank.playerName, new Rect(mMedalLabels[aRank - 1].mLabelName.position.x, 0f - mMedalLabels[aRank - 1].mLabelName.position.y, 0f, 0f), playerInfoByRank.clan);
		MyUI.showPlayerNameInfoMedal();
		// Only the rank 1 player gets the winner country, the victory animation and the end music;
		// the bounds check keeps countryIndex inside mCountriesId, index 0 (no country) included.
		if (aRank != 1 || playerInfoByRank.countryIndex < 0 || playerInfoByRank.countryIndex >= mConfig.mCountriesId.Length)
		{
			return;
		}
		// Set only after the bounds check above, so the lookup cannot go outside the array.
		mCountryWinner = mConfig.mCountriesId[playerInfoByRank.countryIndex];
		GameObject childGameObject = MyConfig.getChildGameObject(soldier, "marineHD_NEW");
		if (childGameObject != null)
		{
			int kill = playerInfoByRank.kill;
			mWinnerAnim = childGameObject.GetComponent<Animation>();
			mWinnerAnim.clip = mWinnerAnim["Idle_05"].clip;
			mWinnerAnim.Play();
			// Below 20 kills, the normal win music plays after 0.5 s. At 20 kills or more, the
			// special track plays instead and the clip switches to "funny" at 4.5 s; for example,
			// 20 kills takes the special path and 19 does not.
			if (kill < 20)
			{
				vp_Timer.In(0.5f, delegate
				{
					GameManager.Manager.mAppManager.stopMusic();
					GameManager.Manager.mAppManager.playMusic(GameManager.Manager.WinEndMatchMusic, aLoop: false);
				});
				return;
			}
			vp_Timer.In(0.5f, delegate
			{
				GameManager.Manager.mAppManager.stopMusic();
				GameManager.Manager.mAppManager.playMusic(GameManager.Manager.WinEndMatchSpecialMusic, aLoop: false);
			});
			vp_Timer.In(4.5f, delegate
			{
				mWinnerAnim.clip = mWinnerAnim["funny"].clip;
				mWinnerAnim.Play();
			});
		}
	}

	/// <summary>
	/// Maps the current level and a rank to a soldier position. "ww2" and "ww2_night" share one set
	/// of positions. A level not listed here, or a rank outside 1 to 3, falls through to
	/// Vector3.zero; for example, "shipyard" with rank 2 gives POS_SHIPYARD2.
	/// </summary>
	private Vector3 getSoldierPositon(int aRank)
	{
		if (GameManager.Manager.gameInfo.levelName.Equals("thecube"))
		{
			if (aRank == 1)
			{
				return POS_CUBE1;
			}
			if (aRank == 2)
			{
				return POS_CUBE2;
			}
			if (aRank == 3)
			{
				return POS_CUBE3;
			}
		}
		else if (GameManager.Manager.gameInfo.levelName.Equals("helipad"))
		{
			if (aRank == 1)
			{
				return POS_HELIPAD1;
			}
			if (aRank == 2)
			{
				return POS_HELIPAD2;
			}
			if (aRank == 3)
			{
				return POS_HELIPAD3;
			}
		}
		else if (GameManager.Manager.gameInfo.levelName.Equals("construction"))
		{
			if (aRank == 1)
			{
				return POS_CONSTRUCTION1;
			}
			if (aRank == 2)
			{
				return POS_CONSTRUCTION2;
			}
			if (aRank == 3)
			{
				return POS_CONSTRUCTION3;
			}
		}
		else if (GameManager.Manager.gameInfo.levelName.Equals("ww2") || GameManager.Manager.gameInfo.levelName.Equals("ww2_night"))
		{
			if (aRank == 1)
			{
				return POS_WWII1;
			}
			if (aRank == 2)
			{
				return POS_WWII2;
			}
			if (aRank == 3)
			{
				return POS_WWII3;
			}
		}
		else if (GameManager.Manager.gameInfo.levelName.Equals("shipyard"))
		{
			if (aRank == 1)
			{
				return POS_SHIPYARD1;
			}
			if (aRank == 2)
			{
				return POS_SHIPYARD2;
			}
			if (aRank == 3)
			{
				return POS_SHIPYARD3;
			}
		}
		else if (GameManager.Manager.gameInfo.levelName.Equals("japanese_village"))
		{
			if (aRank == 1)
			{
				return POS_JAPVILLAGE1;
			}
			if (aRank == 2)
			{
				return POS_JAPVILLAGE2;
			}
			if (aRank == 3)
			{
				return POS_JAPVILLAGE3;
			}
		}
		return Vector3.zero;
	}

	/// <summary>
	/// Returns the controller's active player count, or 0 if the lookup throws for any reason, such
	/// as a null matchmaking or controller. A result of 0 makes refreshLayout place no soldiers.
	/// </summary>
	private int getActivePlayer()
	{
		int result = 0;
		try
		{
			result = GameManager.Manager.matchmaking.controller.getActivePlayerCount();
		}
		catch (Exception)
		{
		}
		return result;
	}

	/// <summary>
	/// Must run after createLayout, because customizeSoldier unhides and fills the medal widgets
	/// that createLayout creates.
	/// </summary>
	public override void refreshLayout()
	{
		base.refreshLayout();
		int activePlayers = getActivePlayer();
		CharacterController controller = GameManager.Manager.mAppManager.Player.GetComponent<CharacterController>();
		// The CharacterController is turned off before Teleport and is not turned back on in this
		// form.
		controller.enabled = false;
		// A level not in this chain gets no teleport, and the soldiers are still positioned
		// afterwards.
		if (GameManager.Manager.gameInfo.levelName.Equals("thecube"))
		{
			GameManager.Manager.mAppManager.Teleport(WC_POS_THECUBE, new Vector2(6.845215f, 226.1007f));
		}
		else if (GameManager.Manager.gameInfo.levelName.Equals("helipad"))
		{
			GameManager.Manager.mAppManager.Teleport(WC_POS_HELIPAD, new Vector2(0f, 223.877f));
		}
		else if (GameManager.Manager.gameInfo.levelName.Equals("construction"))
		{
			GameManager.Manager.mAppManager.Teleport(WC_POS_CONSTRUCTION, new Vector2(0f, 223.7604f));
		}
		else if (GameManager.Manager.gameInfo.levelName.Equals("ww2") || GameManager.Manager.gameInfo.levelName.Equals("ww2_night"))
		{
			GameManager.Manager.mAppManager.Teleport(WC_POS_WW2, new Vector2(-5.635834f, 221.1953f));
		}
		else if (GameManager.Manager.gameInfo.levelName.Equals("shipyard"))
		{
			GameManager.Manager.mAppManager.Teleport(WC_POS_SHIPYARD, new Vector2(0f, 224.7188f));
		}
		else if (GameManager.Manager.gameInfo.levelName.Equals("japanese_village"))
		{
			GameManager.Manager.mAppManager.Teleport(WC_POS_JAPVILLAGE, new Vector2(0f, -133.427f));
		}
		// Shows as many podium soldiers as there are active players, capped at three: 1 shows rank
		// 1, 2 shows ranks 1 and 2, and 3 or more shows all three. A count of 0 or less shows
		// none.
		if (activePlayers == 1)
		{
			vp_Utility.Activate(MyUI.gUISoldierObj1, activate: true);
			MyUI.gUISoldierObj1.transform.localPosition = getSoldierPositon(1);
			customizeSoldier(1);
		}
		else if (activePlayers == 2)
		{
			vp_Utility.Activate(MyUI.gUISoldierObj1, activate: true);
			MyUI.gUISoldierObj1.transform.localPosition = getSoldierPositon(1);
			customizeSoldier(1);
			vp_Utility.Activate(MyUI.gUISoldierObj2, activate: true);
			MyUI.gUISoldierObj2.transform.localPosition = getSoldierPositon(2);
			customizeSoldier(2);
		}
		else if (activePlayers > 2)
		{
			vp_Utility.Activate(MyUI.gUISoldierObj1, activate: true);
			MyUI.gUISoldierObj1.transform.localPosition = getSoldierPositon(1);
			customizeSoldier(1);
			vp_Utility.Activate(MyUI.gUISoldierObj2, activate: true);
			MyUI.gUISoldierObj2.transform.localPosition = getSoldierPositon(2);
			customizeSoldier(2);
			vp_Utility.Activate(MyUI.gUISoldierObj3, activate: true);
			MyUI.gUISoldierObj3.transform.localPosition = getSoldierPositon(3);
			customizeSoldier(3);
		}
		// Starts the periodic updateGeneric calls, which preDestroy stops again.
		processUpdateGeneric(aStart: true, MyUI.GENERIC_UPDATE_RATE);
	}

	/// <summary>
	/// Called at the generic update rate while this form is up, and stops the player's Dead
	/// activity whenever it is active, every tick.
	/// </summary>
	public override void updateGeneric()
	{
		if (GameManager.Manager.mAppManager.PlayerEventHandler.Dead.Active)
		{
			GameManager.Manager.mAppManager.PlayerEventHandler.Dead.Stop();
		}
	}

	/// <summary>
	/// The listed levels get black text, and any other level, including "ww2_night", gets white.
	/// </summary>
	private Color getColorFont()
	{
		if (GameManager.Manager.gameInfo.levelName.Equals("thecube") || GameManager.Manager.gameInfo.levelName.Equals("helipad") || GameManager.Manager.gameInfo.levelName.Equals("construction") || GameManager.Manager.gameInfo.levelName.Equals("japanese_village") || GameManager.Manager.gameInfo.levelName.Equals("ww2") || GameManager.Manager.gameInfo.levelName.Equals("shipyard"))
		{
			return Color.black;
		}
		return Color.white;
	}

	public override void createLayout()
	{
		GameManager.debugLog("MyUIMPMatchScoreForm::createLayout(): BEGIN");
		// Paired with the -= in destroy; without that, a later score-completed event would still
		// reach this form.
		GameManager.On_MP_Score_Completed += onCompleteShowingScore;
		GameManager.Manager.mAppManager.PlayerEventHandler.SetWeapon.Stop();
		// Stops the current weapon activity and then tries to start it again with 0.
		GameManager.Manager.mAppManager.PlayerEventHandler.SetWeapon.TryStart(0);
		// The title text is parented to a transparent button that is then sized to the text, so
		// the button can place the text from the top of the screen.
		mScreenTitleButton = UIButton.create("text_button_transparent.png", "text_button_transparent.png");
		mLabelScreenTitle = mTextCreator.addTextInstance(LanguageManager.GetText("labelCircleWinner"), 0f, 0f, 1.7f, -1, getColorFont(), UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
		mLabelScreenTitle.parentUIObject = mScreenTitleButton;
		mLabelScreenTitle.positionCenter();
		mScreenTitleButton.setSize(mLabelScreenTitle.width, mLabelScreenTitle.height);
		mScreenTitleButton.positionFromTop(MyUI.POSITION_SCREEN_TITLE);
		// Builds the three medal panels, using the frames winner_circle_1.png to
		// winner_circle_3.png. Every button and label starts hidden, and customizeSoldier reveals
		// the panel for each rank that has a player.
		for (int i = 0; i < 3; i++)
		{
			string medalFrame = "winner_circle_" + (i + 1) + ".png";
			mMedalButtons[i] = UIButton.create(UI.firstToolkit, medalFrame, medalFrame, 0, 0, MAIN_Z);
			mMedalButtons[i].onTouchUpInside += onButtonUp;
			// The name and value labels start as a run of spaces; customizeSoldier later fills in
			// the rank, score, K/D and clan values.
			mMedalLabels[i].mLabelName = mTextCreator.addTextInstance("                                                      ", 0f, 0f, 0.45f, -1, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
			mMedalLabels[i].mLabelName.parentUIObject = mMedalButtons[i];
			mMedalLabels[i].mLabelName.positionFromTop(-0.08f, -0.5f);
			mMedalLabels[i].mLabelName.hidden = true;
			mMedalLabels[i].mLabelRank = mTextCreator.addTextInstance(LanguageManager.GetText("labelRank"), 0f, 0f, 0.35f, -1, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
			mMedalLabels[i].mLabelRank.parentUIObject = mMedalButtons[i];
			mMedalLabels[i].mLabelRank.positionFromTopLeft(0.3f, 0.1f);
			mMedalLabels[i].mLabelRank.hidden = true;
			mMedalLabels[i].mLabelScore = mTextCreator.addTextInstance(LanguageManager.GetText("labelScore2"), 0f, 0f, 0.35f, -1, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
			mMedalLabels[i].mLabelScore.parentUIObject = mMedalButtons[i];
			mMedalLabels[i].mLabelScore.positionFromTopLeft(0.45f, 0.1f);
			mMedalLabels[i].mLabelScore.hidden = true;
			mMedalLabels[i].mLabelKD = mTextCreator.addTextInstance(LanguageManager.GetText("labelKD"), 0f, 0f, 0.35f, -1, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
			mMedalLabels[i].mLabelKD.parentUIObject = mMedalButtons[i];
			mMedalLabels[i].mLabelKD.positionFromTopLeft(0.6f, 0.1f);
			mMedalLabels[i].mLabelKD.hidden = true;
			mMedalLabels[i].mLabelClan = mTextCreator.addTextInstance(LanguageManager.GetText("labelClan2"), 0f, 0f, 0.35f, -1, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
			mMedalLabels[i].mLabelClan.parentUIObject = mMedalButtons[i];
			mMedalLabels[i].mLabelClan.positionFromTopLeft(0.75f, 0.1f);
			mMedalLabels[i].mLabelClan.hidden = true;
			mMedalLabels[i].mLabelRankValue = mTextCreator.addTextInstance("                                                      ", 0f, 0f, 0.35f, -1, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
			mMedalLabels[i].mLabelRankValue.parentUIObject = mMedalButtons[i];
			mMedalLabels[i].mLabelRankValue.positionFromTopLeft(0.3f, 0.4f);
			mMedalLabels[i].mLabelRankValue.hidden = true;
			mMedalLabels[i].mLabelScoreValue = mTextCreator.addTextInstance("                                                      ", 0f, 0f, 0.35f, -1, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
			mMedalLabels[i].mLabelScoreValue.parentUIObject = mMedalButtons[i];
			mMedalLabels[i].mLabelScoreValue.positionFromTopLeft(0.45f, 0.4f);
			mMedalLabels[i].mLabelScoreValue.hidden = true;
			mMedalLabels[i].mLabelKDValue = mTextCreator.addTextInstance("                                                      ", 0f, 0f, 0.35f, -1, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
			mMedalLabels[i].mLabelKDValue.parentUIObject = mMedalButtons[i];
			mMedalLabels[i].mLabelKDValue.positionFromTopLeft(0.6f, 0.4f);
			mMedalLabels[i].mLabelKDValue.hidden = true;
			mMedalLabels[i].mLabelClanValue = mTextCreator.addTextInstance("                                                      ", 0f, 0f, 0.35f, -1, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
			mMedalLabels[i].mLabelClanValue.parentUIObject = mMedalButtons[i];
			mMedalLabels[i].mLabelClanValue.positionFromTopLeft(0.75f, 0.4f);
			mMedalLabels[i].mLabelClanValue.hidden = true;
			mMedalButtons[i].hidden = true;
		}
		// At 5 s the title is hidden and the score dialog is created with a context that copies
		// teamGamePlay and turns on the running-match score views.
		vp_Timer.In(5f, delegate
		{
			MyUIContext myUIContext = new MyUIContext();
			myUIContext.teamGamePlay = mContext.teamGamePlay;
			myUIContext.matchRunning = true;
			myUIContext.showScore = true;
			myUIContext.showRank = true;
			myUIContext.showGameScore = true;
			myUIContext.showInGameInfo = false;
			myUIContext.animEnterPlayer = true;
			mLabelScreenTitle.hidden = true;
			mScreenTitleButton.hidden = true;
			mScoreDlg = new MyUIInGameScoreDialog(this, myUIContext);
			mScoreDlg.createDialog();
		});
		// Runs one second after the dialog timer; onStartAddingScore does nothing while mScoreDlg
		// is still null, so the order of these two timers matters.
		vp_Timer.In(6f, delegate
		{
			onStartAddingScore();
		});
		GameManager.debugLog("MyUIMPMatchScoreForm::createLayout(): DONE");
	}

	/// <summary>
	/// Clears both player-name overlays and stops the periodic updateGeneric before the form is
	/// torn down.
	/// </summary>
	public override void preDestroy()
	{
		base.preDestroy();
		MyUI.clearPlayerNameInfo();
		MyUI.clearMedalPlayerNameInfo();
		processUpdateGeneric(aStart: false, MyUI.GENERIC_UPDATE_RATE);
	}

	/// <summary>
	/// Unsubscribes first so a late score-completed event cannot start navigation during teardown,
	/// then stops the score-adding loop before any widget is destroyed. It assumes createLayout has
	/// run, because it destroys the title and all three medal panels without null checks.
	/// </summary>
	public override void destroy()
	{
		GameManager.On_MP_Score_Completed -= onCompleteShowingScore;
		processAddingScore(aStart: false);
		base.destroy();
		mLabelScreenTitle.destroy();
		mLabelScreenTitle = null;
		mScreenTitleButton.destroy();
		mScreenTitleButton = null;
		for (int i = 0; i < 3; i++)
		{
			mMedalLabels[i].mLabelName.destroy();
			mMedalLabels[i].mLabelName = null;
			mMedalLabels[i].mLabelRank.destroy();
			mMedalLabels[i].mLabelRank = null;
			mMedalLabels[i].mLabelScore.destroy();
			mMedalLabels[i].mLabelScore = null;
			mMedalLabels[i].mLabelKD.destroy();
			mMedalLabels[i].mLabelKD = null;
			mMedalLabels[i].mLabelClan.destroy();
			mMedalLabels[i].mLabelClan = null;
			mMedalLabels[i].mLabelRankValue.destroy();
			mMedalLabels[i].mLabelRankValue = null;
			mMedalLabels[i].mLabelScoreValue.destroy();
			mMedalLabels[i].mLabelScoreValue = null;
			mMedalLabels[i].mLabelKDValue.destroy();
			mMedalLabels[i].mLabelKDValue = null;
			mMedalLabels[i].mLabelClanValue.destroy();
			mMedalLabels[i].mLabelClanValue = null;
			mMedalButtons[i].destroy();
			mMedalButtons[i] = null;
		}
		// The dialog exists only if the 5-second timer has fired.
		if (mScoreDlg != null)
		{
			mScoreDlg.destroy();
			mScoreDlg = null;
		}
		// Hides all three podium soldiers whatever the player count was.
		vp_Utility.Activate(MyUI.gUISoldierObj1, activate: false);
		vp_Utility.Activate(MyUI.gUISoldierObj2, activate: false);
		vp_Utility.Activate(MyUI.gUISoldierObj3, activate: false);
	}

	/// <summary>
	/// Steps the alpha of the title, every medal widget and the dialog, if present, in the
	/// direction given by aDecrease.
	/// </summary>
	public override void updateWidgetsAlpha(bool aDecrease)
	{
		base.updateWidgetsAlpha(aDecrease);
		if (aDecrease)
		{
			mLabelScreenTitle.decreaseAlpha();
			mScreenTitleButton.decreaseAlpha();
			for (int i = 0; i < 3; i++)
			{
				mMedalLabels[i].mLabelName.decreaseAlpha();
				mMedalLabels[i].mLabelRank.decreaseAlpha();
				mMedalLabels[i].mLabelScore.decreaseAlpha();
				mMedalLabels[i].mLabelKD.decreaseAlpha();
				mMedalLabels[i].mLabelClan.decreaseAlpha();
				mMedalLabels[i].mLabelRankValue.decreaseAlpha();
				mMedalLabels[i].mLabelScoreValue.decreaseAlpha();
				mMedalLabels[i].mLabelKDValue.decreaseAlpha();
				mMedalLabels[i].mLabelClanValue.decreaseAlpha();
				mMedalButtons[i].decreaseAlpha();
			}
		}
		else
		{
			mLabelScreenTitle.increaseAlpha();
			mScreenTitleButton.increaseAlpha();
			for (int j = 0; j < 3; j++)
			{
				mMedalLabels[j].mLabelName.increaseAlpha();
				mMedalLabels[j].mLabelRank.increaseAlpha();
				mMedalLabels[j].mLabelScore.increaseAlpha();
				mMedalLabels[j].mLabelKD.increaseAlpha();
				mMedalLabels[j].mLabelClan.increaseAlpha();
				mMedalLabels[j].mLabelRankValue.increaseAlpha();
				mMedalLabels[j].mLabelScoreValue.increaseAlpha();
				mMedalLabels[j].mLabelKDValue.increaseAlpha();
				mMedalLabels[j].mLabelClanValue.increaseAlpha();
				mMedalButtons[j].increaseAlpha();
			}
		}
		if (mScoreDlg != null)
		{
			mScoreDlg.updateWidgetsAlpha(aDecrease);
		}
	}

	/// <summary>
	/// Sets one absolute alpha on every widget this form owns, and on the dialog if it exists.
	/// </summary>
	public override void setWidgetsAlpha(float aPercentage)
	{
		base.setWidgetsAlpha(aPercentage);
		mLabelScreenTitle.setAlpha(aPercentage);
		mScreenTitleButton.setAlpha(aPercentage);
		for (int i = 0; i < 3; i++)
		{
			mMedalLabels[i].mLabelName.setAlpha(aPercentage);
			mMedalLabels[i].mLabelRank.setAlpha(aPercentage);
			mMedalLabels[i].mLabelScore.setAlpha(aPercentage);
			mMedalLabels[i].mLabelKD.setAlpha(aPercentage);
			mMedalLabels[i].mLabelClan.setAlpha(aPercentage);
			mMedalLabels[i].mLabelRankValue.setAlpha(aPercentage);
			mMedalLabels[i].mLabelScoreValue.setAlpha(aPercentage);
			mMedalLabels[i].mLabelKDValue.setAlpha(aPercentage);
			mMedalLabels[i].mLabelClanValue.setAlpha(aPercentage);
			mMedalButtons[i].setAlpha(aPercentage);
		}
		if (mScoreDlg != null)
		{
			mScoreDlg.setWidgetsAlpha(aPercentage);
		}
	}

	/// <summary>
	/// Like setWidgetsAlpha, but it leaves the medal buttons and labels untouched, so only the
	/// title and the score dialog fade.
	/// </summary>
	public void setWidgetsAlphaPartial(float aPercentage)
	{
		base.setWidgetsAlpha(aPercentage);
		mLabelScreenTitle.setAlpha(aPercentage);
		mScreenTitleButton.setAlpha(aPercentage);
		if (mScoreDlg != null)
		{
			mScoreDlg.setWidgetsAlpha(aPercentage);
		}
	}

	/// <summary>
	/// Called repeatedly once processAddingScore(true) has started it. The loop stops when the
	/// dialog reports false from its own updateAddingScore, or at once if there is no dialog.
	/// </summary>
	public override void updateAddingScore()
	{
		GameManager.debugLog("updateAddingScore(): BEGIN");
		if (mScoreDlg != null)
		{
			if (!mScoreDlg.updateAddingScore())
			{
				processAddingScore(aStart: false);
			}
		}
		else
		{
			processAddingScore(aStart: false);
		}
	}

	/// <summary>
	/// The adding loop starts only together with a dialog to drive it.
	/// </summary>
	private void onStartAddingScore()
	{
		GameManager.debugLog("onStartAddingScore(): BEGIN");
		if (mScoreDlg != null)
		{
			mScoreDlg.startAddingScore();
			processAddingScore(aStart: true);
		}
	}

	/// <summary>
	/// A successful result navigates to SCREEN_MPMATCH_CREATE and anything else to SCREEN_MAIN.
	/// Either way it loads the "mainui" level with this form's context and multiplayer set to
	/// false.
	/// </summary>
	private void onCompleteShowingScore(bool aSuccess)
	{
		GameManager.debugLog("onCompleteShowingScore(): BEGIN");
		mContext.screenIdToNavigate = (aSuccess ? MyUI.SCREEN_MPMATCH_CREATE : MyUI.SCREEN_MAIN);
		MyUIGameInfo myUIGameInfo = new MyUIGameInfo();
		myUIGameInfo.levelName = "mainui";
		myUIGameInfo.context = mContext;
		myUIGameInfo.context.multiplayer = false;
		loadGame(myUIGameInfo);
	}

	/// <summary>
	/// A tap on any medal fades out the title and the score dialog and clears the player-name
	/// overlay, while the medals and soldiers stay visible. It acts only once the form is ready,
	/// the dialog exists and the title is still at half alpha or more, so a second tap after the
	/// fade does nothing.
	/// </summary>
	private void onButtonUp(UIButton sender)
	{
		if (mFormIsReady && mScoreDlg != null && mLabelScreenTitle.getAlpha() >= 0.5f)
		{
			setWidgetsAlphaPartial(0f);
			MyUI.clearPlayerNameInfo();
		}
	}
}
