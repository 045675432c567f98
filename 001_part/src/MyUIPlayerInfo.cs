/*
 * Plain data holder for one player's appearance indices, country, scores, rank, kills, deaths,
 * team, room, clan and lifetime stats, all public fields.
 */
using UnityEngine;

public class MyUIPlayerInfo
{
	public string levelName = string.Empty;
	public bool random = true;
	public int soldierColorIdx = 2;
	public int soldierWeaponIdx = 2;
	public int soldierHeadColorIdx = 1;
	public int soldierHeadIdx = 4;
	public int countryIndex;
	public int scoreMP;
	public long rankMP;
	public int score;
	public int kill;
	public int death;
	public string playerName;
	public bool redTeam;
	public int rank;
	public int gameModeId;
	public int soldierCamoIdx;
	public bool online;
	public string roomId;
	public long statKills;
	public long statDeaths;
	public long statHS;
	public long statGP;
	public string clan;
	public MyUIPlayerInfo(){}
	/// <summary>
	/// Sets only name, country, both scores, rank, kills, deaths and team; every other field keeps
	/// its initializer or default.
	/// </summary>
	public MyUIPlayerInfo(string aPlayerName, int aCountrIdx, int aScore, int aScoreMP, int aRank, int aKill = 0, int aDeath = 0, bool aRedTeam = false)
	{
		playerName = aPlayerName;
		countryIndex = aCountrIdx;
		score = aScore;
		kill = aKill;
		death = aDeath;
		redTeam = aRedTeam;
		scoreMP = aScoreMP;
		rank = aRank;
	}
}
