using System.Collections.Generic;

/**
 * handlers of the MatchController events
 */
public delegate void LoadMatchHandler(string aLevelname, int aGameMode, bool aRankedMatch, Dictionary<string, bool> aPlayerTeam1, Dictionary<string, int> aPlayerRespawnId, Dictionary<string, string> aPlayerTeamRespawn);

public delegate void StartMatchHandler();

// match or round ended
public delegate void EndMatchHandler();

public delegate void CreateRemotePlayerHandler(string aPlayerName, int aPhotonPlayerId, int aSoldierColorIdx, int aSoldierWeaponIdx, int aSoldierCamoIdx, int aSoldierHeadIdx, int aSoldierHeadColorIdx, string aClan);

// a member asks for the local player's info
public delegate void SendRemotePlayerHandler(string aMemberName);
