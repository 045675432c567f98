/*
 * Plain data holder passed between screens and dialogs, for example to navigateBack and to the
 * support dialog; every field is public and mutable.
 */
using UnityEngine;

public class MyUIContext
{
	public bool matchRunning = false;
	public bool teamGamePlay = false;
	public bool team1 = false;
	public Color textColor = Color.black;
	public bool animEnterPlayer = false;
	/// <summary>
	/// Default cosmetic indices for a context that does not set its own.
	/// </summary>
	public int soldierColorIdx = 2;
	public int soldierWeaponIdx = 2;
	public int soldierHeadColorIdx = 1;
	public int soldierHeadIdx = 4;

	public bool showScore = false;
	public bool showGameScore = false;
	public bool showRank = false;
	public bool showInGameInfo = false;
	public bool manualLaunch = false;
	public short screenIdToNavigate;
	
	public bool hideHUD = false;
	public bool inGameOptions = false;
	public bool sniperViewActive = false;
		
	public bool multiplayer = false;
	public bool hasAccount = false;
	public int gameModeId;
	public string levelName = null;
	
	public float timeRemaining;
	
	public string playerName;
	public string clan;
	public int scoreMP;
	public long rankMP;
	public int countryIdx;
	public int soldierCamoIdx;
	/// <summary>
	/// A value of -1 means no message; onRestoreComplete sets 11 for a completed restore and 12
	/// otherwise.
	/// </summary>
	public int errorId = -1;	// Global code for error dialog messages
	public string roomId;
	
	// Stats
	public long statKills;
	public long statDeaths;
	public long statHS;
	public long statGP;
	public bool ranked;
	public bool playAsGuest;
}
