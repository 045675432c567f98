using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ExitGames.Client.Photon;
using Hashtable = ExitGames.Client.Photon.Hashtable;

/**
 * match controller class
 */ 
public class MatchController : Photon.MonoBehaviour
{
  //Timing
  private const float WAITING_TIME_NOTIFY = 5; //in Second
  /// <summary>
  /// Mode-specific rules object installed by setGameController. Every query wrapper below checks it
  /// for null and falls back to a fixed default, so the class can be used before a mode is chosen.
  /// </summary>
  private IGameController mGameController;
  /// <summary>
  /// Serialises the check-then-set in AcquireSpeakerOwnership, so the scan for an existing owner
  /// and the grant happen as one step for callers that take this lock.
  /// </summary>
  private object          mLock           = new object();
  
  /// <summary>
  /// Written by the NotifyJoined RPC and set back to false by reset.
  /// </summary>
  public bool Joined = false;
  /// <summary>
  /// Latch that lets EndMatch do its work only once. Nothing in this class sets it back to false,
  /// so it has to be cleared elsewhere before a later match can end.
  /// </summary>
  public bool MatchEndDone = false;
  
  /// <summary>
  /// Names received through the Ready RPC. MatchReady compares this count with the whole room
  /// player list, spectators included. The list accepts repeats, and each Ready call adds one
  /// entry.
  /// </summary>
  private List<string> readyMembers = new List<string>();
  /// <summary>
  /// Names received through the LevelLoaded RPC. MatchLoaded compares this count with
  /// getActivePlayerCount, so spectators are not expected to report here.
  /// </summary>
  private List<string> levelLoadedMembers = new List<string>();
  //Who is dead
  private List<string> deadMembers = new List<string>();
  /// <summary>
  /// Names that switched from spectator (1) to player (0) during a match, added by SyncSpectator.
  /// Cleared at EndMatch and by reset.
  /// </summary>
  private List<string> playerHotJoin = new List<string>();
  /// <summary>
  /// FIFO queue of hit details. It is filled by SyncPlayerDamagePosition only when the hit was on
  /// the local player, and drained one entry at a time by consumeDamageInfo.
  /// </summary>
  private List<DeadInfo> playerDamageInfo = new List<DeadInfo>();
  //PLayer dict
  private Dictionary<string, List<string>> playerFriends = new Dictionary<string, List<string>>();
  /// <summary>
  /// 1 or 0 for known devices. AddMember seeds -1 for remote players until SyncGamePowerfullDevice
  /// arrives. updateRoomMaxPlayer looks only at the value 0, so -1 never counts as a slow device.
  /// </summary>
  private Dictionary<string, int>     playerPowerfullDevice = new Dictionary<string, int>();
  /// <summary>
  /// 1 means spectator, 0 means player, and -1 is the placeholder AddMember stores for remote
  /// players before SyncSpectator arrives. The alive, active and team checks treat only 1 as
  /// spectating, so -1 counts as an active player.
  /// </summary>
  private Dictionary<string, int>     playerSpectator = new Dictionary<string, int>();
  /// <summary>
  /// At most one true entry per team in team games, or in the whole room otherwise. This is kept by
  /// AcquireSpeakerOwnership and SpeakerOwnershipAcquired, which clear the peers before granting.
  /// </summary>
  private Dictionary<string, bool>    playerSpeakerOwner = new Dictionary<string, bool>();
  /// <summary>
  /// True means team 1; false or a missing key is treated as the other team everywhere below.
  /// LoadMatch replaces the whole dictionary with the one it receives, and SyncPlayerTeam
  /// overwrites single entries.
  /// </summary>
  private Dictionary<string, bool>    playerTeam1 = new Dictionary<string, bool>();
  /// <summary>
  /// These three selection tables are always written together by MatchSelected and cleared together
  /// at EndMatch and reset. getMemberInfo relies on that and checks only the game mode key before
  /// reading all three.
  /// </summary>
  private Dictionary<string, bool>    playerRandomSeleted = new Dictionary<string, bool>();
  private Dictionary<string, string>  playerLevelSeleted = new Dictionary<string, string>();
  private Dictionary<string, string>  playerClan = new Dictionary<string, string>();
  private Dictionary<string, int>     playerGamemodeSeleted = new Dictionary<string, int>();
  /// <summary>
  /// In-match placement from 1 to n, written by computeGameScore. It stays 0 from AddMember until
  /// the first ranking.
  /// </summary>
  private Dictionary<string, int>     playerRank = new Dictionary<string, int>();
  /// <summary>
  /// Account-level score. It feeds getMemberInfo, the room skill filter, the strong-kill gap in
  /// Damaged and the ranked update in updateMPScore. Remote players hold -1 until SyncGameMPScore
  /// arrives.
  /// </summary>
  private Dictionary<string, int>     playerMPScores = new Dictionary<string, int>();
  private Dictionary<string, long>    playerMPRank = new Dictionary<string, long>();
  private Dictionary<string, long>    playerMPKills = new Dictionary<string, long>();
  private Dictionary<string, long>    playerMPDeaths = new Dictionary<string, long>();
  private Dictionary<string, long>    playerMPHeadshot = new Dictionary<string, long>();
  private Dictionary<string, int>     playerMPGameplayed = new Dictionary<string, int>();
  private Dictionary<string, int>     playerColor = new Dictionary<string, int>();
  private Dictionary<string, int>     playerHeadColor = new Dictionary<string, int>();
  private Dictionary<string, int>     playerHead = new Dictionary<string, int>();
  private Dictionary<string, int>     playerCamo = new Dictionary<string, int>();
  private Dictionary<string, int>     playerWeapon = new Dictionary<string, int>();
  /// <summary>
  /// In-match score. computeGameScore rebuilds it from the counters, and SyncGameScore can replace
  /// the whole dictionary, so only the keys last sent remain.
  /// </summary>
  private Dictionary<string, int>     playerScores = new Dictionary<string, int>();
  private Dictionary<string, int>     playerCountryIndex = new Dictionary<string, int>();
  /// <summary>
  /// Ranges from 0 to 100. Damaged clamps it at both ends, and Respawn, EndRound, SyncSpectator and
  /// ResetGameHealth set it back to 100.
  /// </summary>
  private Dictionary<string, int>     playerHealth = new Dictionary<string, int>();
  /// <summary>
  /// Read and written only through getIllkReyalp and setIllkReyalp, which store the number split
  /// into quotient, remainder and divisor instead of as a plain int.
  /// </summary>
  private Dictionary<string, SecureValue> playerKill = new Dictionary<string, SecureValue>();
  /// <summary>
  /// Rank bonus from the last computeGameScore run. It is cleared at the start of each run, so a
  /// player outside the first three keeps 0, and a player skipped by that run has no entry.
  /// </summary>
  private Dictionary<string, int>     playerKillBonus = new Dictionary<string, int>();
  private Dictionary<string, int>     playerDeath = new Dictionary<string, int>();
  private Dictionary<string, int>     playerHeadShot = new Dictionary<string, int>();
  /// <summary>
  /// Strong-kill balance adjusted in Damaged by the account-score gap between shooter and victim.
  /// The victim's value can go below zero.
  /// </summary>
  private Dictionary<string, int>     playerStrongKill = new Dictionary<string, int>();
  /// <summary>
  /// Send interval per player. SyncPlayerCulling sets it to 90 when the local player is seen and
  /// 165 when not. getPlayerSyncRate returns 90 for names that are not present.
  /// </summary>
  private Dictionary<string, int>     playerSyncRate = new Dictionary<string, int>();
  
  /// <summary>
  /// Latest movement packet per player. The Sync*Update RPCs copy an entry out, change it and store
  /// it back, so the change is kept whether the type is a value or a reference type.
  /// </summary>
  private Dictionary<string, Player.PlayerSyncData> playerSyncData = new Dictionary<string, Player.PlayerSyncData>();
  
  
  /// <summary>
  /// Used to send speaker-ownership requests and grants. updateTeamBasedGameProgress and
  /// isMatchRoundBased do nothing, or return false, while it is null.
  /// </summary>
  public Matchmaking matchMaking;
  
  /// <summary>
  /// The Load, Start, End and Round events are raised by the RPCs of the same name. LoadMatch,
  /// EndMatch and EndRound do their whole bookkeeping only when a handler is subscribed, so state
  /// stays untouched without one.
  /// </summary>
  public event LoadMatchHandler OnLoadMatch;
  public event StartMatchHandler OnMatchStarted;
  public event CreateRemotePlayerHandler OnCreateRemotePlayer;
  public event SendRemotePlayerHandler OnSendPhotonPlayerInfo;
  public event SendRemotePlayerHandler OnSendPhotonBasicPlayerInfo;
  public event EndMatchHandler OnMatchEnded;
  public event EndMatchHandler OnRoundEnded;
  
  /// <summary>
  /// Kill target used by TDMController. A team total of 50 or more completes the match, and
  /// progress is reported as total / 50; for example, 25 kills gives 0.5.
  /// </summary>
  private const int FFA_KILL_MAX_PER_MATCH              = 50;
  /// <summary>
  /// Ceiling for SDController's counters. Each DOG_FLAG update while the wolf is grabbed adds one
  /// to the carrier's team, and reaching 240 completes the match.
  /// </summary>
  private const int DOG_SECOND_GRABBED_MAX_PER_MATCH    = 240;
  
  /// <summary>
  /// Flags passed to updateTeamBasedGameProgress. Each controller reacts only to the flag it tests
  /// for and ignores the others.
  /// </summary>
  private const int KILL_FLAG = 1;
  private const int DOG_FLAG  = 2;
  private const int BOMB_FLAG = 3;
  
  /// <summary>
  /// Live room list from Photon. The per-player dictionaries can hold names that differ from it,
  /// because they follow AddMember and RemoveMember instead.
  /// </summary>
  public IEnumerable<PhotonPlayer> Members {get { return PhotonNetwork.playerList; } }
  
  /// <summary>
  /// Linear scan by exact name match. Returns null when no player in the room has that name.
  /// </summary>
  public PhotonPlayer getMemberByName(string aMemberName)
  {
    foreach(PhotonPlayer photonPlayer in PhotonNetwork.playerList)
    {
      if(photonPlayer.name.Equals(aMemberName))
      {
        return photonPlayer;
      }
    }
    
    return null;
  }
  
  public int getMembersCount()
  {
    return PhotonNetwork.playerList.Length;
  }
  
  /// <summary>
  /// Players missing from playerTeam1 count as not team 1, so two players without team data compare
  /// as the same team. Outside team games the answer is always false, even for the same name.
  /// </summary>
  public bool arePlayersPartOfSameTeam(string aPlayername1, string aPlayername2)
  {
    if(isTeamGame())
    {
      bool isPlayer1TeamRed = (playerTeam1.ContainsKey(aPlayername1) && playerTeam1[aPlayername1]);
      bool isPlayer2TeamRed = (playerTeam1.ContainsKey(aPlayername2) && playerTeam1[aPlayername2]);
      
      return (isPlayer1TeamRed == isPlayer2TeamRed);
    }
    return false;
  }
  
  /// <summary>
  /// Returns the oldest queued hit and removes it, or null when the queue is empty, so each hit is
  /// handed out once.
  /// </summary>
  public DeadInfo consumeDamageInfo()
  {
    DeadInfo result = null;
    
    if(playerDamageInfo.Count > 0)
    {
      result = playerDamageInfo[0];
      playerDamageInfo.RemoveAt(0);
    }
      
    return result;
  }
  
  /// <summary>
  /// Compares the local player's team flag with the given member's flag. Returns false until team
  /// data exists or when the game is not team based.
  /// </summary>
  public bool isPlayerPartOfMyTeam(string aMemberName)
  {
    if( (playerTeam1 != null) && (playerTeam1.Count > 0) && (isTeamGame()) )
    {
      bool isMyselfTeamRed = (playerTeam1.ContainsKey(GameManager.Manager.PlayerName) && playerTeam1[GameManager.Manager.PlayerName]);
      bool isPlayerTeam    = (playerTeam1.ContainsKey(aMemberName)                    && playerTeam1[aMemberName]);
      
      return (isMyselfTeamRed == isPlayerTeam);
    }
    
    return false;
  }
  
  public int getPlayerSyncRate(string aMemberName)
  {
    if(playerSyncRate.ContainsKey(aMemberName))
    {
      return playerSyncRate[aMemberName];
    }
    
    // Default interval for names never added, matching the value AddMember stores.
    return 90;
  }
  
  /// <summary>
  /// Reports newer data when the stored packet id is higher than the caller's latest; for example,
  /// stored 12 against caller 10 gives true. Unknown names give false. ResetGameHealth sets ids
  /// back to 0, so the next packet with a positive id counts as newer.
  /// </summary>
  public bool isPlayerSyncDataDirty(string aMemberName, int aLatestPacketId)
  {
    if(playerSyncData.ContainsKey(aMemberName))
    {
      return (playerSyncData[aMemberName].packeId > aLatestPacketId);
    }
    
    return false;
  }
    
  public Player.PlayerSyncData getPlayerSyncData(string aMemberName)
  {
    if(playerSyncData.ContainsKey(aMemberName))
    {
      return playerSyncData[aMemberName];
    }
    
    // A fresh default instance, so callers never receive null for unknown names.
    return new Player.PlayerSyncData(); //return an default PlayerSyncData
  }
  
  /// <summary>
  /// True only in a team game with team data loaded and the member flagged true. A missing entry
  /// means team 2.
  /// </summary>
  public bool isPlayerPartOfTeam1(string aMemberName)
  {
    if( (playerTeam1 != null) && (playerTeam1.Count > 0) && (isTeamGame()) )
    {
      return (playerTeam1.ContainsKey(aMemberName) && playerTeam1[aMemberName]);
    }
    
    return false;
  }
  
  /// <summary>
  /// True only when the stored value is exactly 1, so 0 and the -1 placeholder both mean not
  /// spectating.
  /// </summary>
  public bool isPlayerSpectator(string aMemberName)
  {
    foreach(KeyValuePair<string,int> entry in playerSpectator)
    {
      if(entry.Key.Equals(aMemberName) && (entry.Value == 1))
      {
        return true;
      } 
    }
    
    return false;
  }
  
  public bool isPlayerHotJoin(string aMemberName)
  {
    return playerHotJoin.Contains(aMemberName);
  }
  
  //Acquire speaker ownership if not done before.
  //The call second value represent if the call is approved
  public bool tryAcquireSpeakerOwnership()
  {
    // Returns true only if the local player already owns the speaker. Otherwise it sends a request
    // through matchMaking and returns false. The grant arrives later through the ownership RPCs,
    // so the caller has to ask again to see it.
    bool result = isPlayerSpeakerOwner(GameManager.Manager.PlayerName);
    
    if(!result && ( matchMaking != null))
    {
      matchMaking.tryAcquireSpeakerOwnership(GameManager.Manager.PlayerName);
    }
    
    return result;
  }
  
  private bool isPlayerSpeakerOwner(string aPlayerName)
  {
    // False both for unknown names and for known players without ownership.
    return ( playerSpeakerOwner.ContainsKey(aPlayerName) && playerSpeakerOwner[aPlayerName] );
  }
  
  
  #region PRIVATE_KILLS_FUNCTION
  
  /// <summary>
  /// Keeps a number as quotient, remainder and divisor. A fresh instance holds zeros in all three
  /// fields, which reads back as 0 because 0 * 0 + 0 = 0.
  /// </summary>
  private class SecureValue
  {
    public int PlayerValue1;
    public int PlayerValue2;
    public int PlayerValue3;
    
    public SecureValue(string aMembername)
    {
      PlayerValue1 = 0;
      PlayerValue2 = 0;
      PlayerValue3 = 0;
    }
  }
  
  
  /// <summary>
  /// Rebuilds the value as PlayerValue1 * PlayerValue3 + PlayerValue2, returning 0 for names never
  /// added. For example, quotient 4, divisor 10 and remainder 7 give 47.
  /// </summary>
  private int getIllkReyalp(string aMembername)
  {
    if(!playerKill.ContainsKey(aMembername))
    {
      return 0;
    }

    return (playerKill[aMembername].PlayerValue1 * playerKill[aMembername].PlayerValue3) + playerKill[aMembername].PlayerValue2;
  }
  
  /// <summary>
  /// Names never added are ignored, so the value for them stays 0. Each write picks a new divisor,
  /// so the three fields change even when the same number is written again.
  /// </summary>
  private void setIllkReyalp(string aMembername, int aValue)
  {
    if(!playerKill.ContainsKey(aMembername))
    {
      return;
    }
    
    // Integer Random.Range excludes its upper bound, so the divisor lies from 2 to 114 and is
    // never 0 for the division below.
    playerKill[aMembername].PlayerValue3 = UnityEngine.Random.Range(2, 115);
    // C# integer division and remainder truncate toward zero, so negative values round-trip too:
    // -7 with divisor 3 stores -2 and -1, and -2 * 3 + -1 = -7.
    playerKill[aMembername].PlayerValue1 = aValue / playerKill[aMembername].PlayerValue3;
    playerKill[aMembername].PlayerValue2 = aValue % playerKill[aMembername].PlayerValue3;
  }
  
  #endregion
  
  /// <summary>
  /// Builds a UI snapshot from the per-player tables. Most tables are indexed directly, so a name
  /// missing from any of them throws. That exception is logged and turned into null, as is a remote
  /// player whose data has not fully arrived.
  /// </summary>
  public MyUIPlayerInfo getMemberInfo(string aMemberName)
  {
    try
    {
      if(isRequiredPlayerInfoAvailable(aMemberName))
      {
        MyUIPlayerInfo result = new MyUIPlayerInfo(aMemberName, playerCountryIndex[aMemberName], 
                                                   playerScores[aMemberName], playerMPScores[aMemberName], 
                                                   playerRank[aMemberName],
                                                   getIllkReyalp(aMemberName), 
                                                   playerDeath[aMemberName], false);
        result.rankMP    = playerMPRank[aMemberName];
        result.statKills = playerMPKills[aMemberName];
        result.statDeaths = playerMPDeaths[aMemberName];
        result.statHS = playerMPHeadshot[aMemberName];
        result.statGP = playerMPGameplayed[aMemberName];
        result.soldierColorIdx = playerColor[aMemberName];
        result.soldierCamoIdx = playerCamo[aMemberName];
        result.soldierWeaponIdx = playerWeapon[aMemberName];
        result.soldierHeadColorIdx = playerHeadColor[aMemberName];
        result.soldierHeadIdx = playerHead[aMemberName];
        result.clan = playerClan[aMemberName];
        
        // Only the game mode key is checked, because MatchSelected fills the level, mode and
        // random tables together.
        if(playerGamemodeSeleted.ContainsKey(aMemberName))
        {
          result.gameModeId = playerGamemodeSeleted[aMemberName];
          result.levelName  = playerLevelSeleted[aMemberName];
          result.random     = playerRandomSeleted[aMemberName];
        }
        
        // Team is added only when known; otherwise the snapshot keeps its default team value.
        if(playerTeam1.ContainsKey(aMemberName))
        {
          result.redTeam = playerTeam1[aMemberName];
        }
        
        return result;
      }
      
      GameManager.debugLog("MatchController.getMemberInfo: ERROR REQUIRED INFO NOT YET SYNCHRONIZED FOR " + aMemberName);
    }
    catch(Exception e)
    {
      GameManager.debugLog("Exception getMemberInfo() --> " + e);
    }
    
    return null;
  }
  
  /// <summary>
  /// A remote player is complete only when every field tested here has replaced its AddMember
  /// placeholder of -1 or null. The local player is always complete, because AddMember fills its
  /// values from local settings. Each getter logs when its key is missing.
  /// </summary>
  public bool isRequiredPlayerInfoAvailable(string aMemberName)
  {
    if(!GameManager.Manager.IsLocalPlayer(aMemberName))
    {
      return (getMemberCountry(aMemberName) >= 0) &&
             (getMemberMPScore(aMemberName) >= 0) &&
             (getMemberMPKills(aMemberName) >= 0) &&
             (getMemberMPDeaths(aMemberName) >= 0) &&
             (getMemberMPHeadshot(aMemberName) >= 0) &&
             (getMemberMPGameplayed(aMemberName) >= 0) &&
             (getMemberColorIdx(aMemberName) >= 0) &&
             (getMemberHeadColorIdx(aMemberName) >= 0) &&
             (getMemberHeadIdx(aMemberName) >= 0) &&
             (getMemberCamoIdx(aMemberName) >= 0) &&
             (getMemberWeaponIdx(aMemberName) >= 0) &&
             (getMemberPowerFullDevice(aMemberName) >= 0) &&
             (getMemberFriends(aMemberName) != null) &&
             (getMemberSpectator(aMemberName) >= 0) &&
             (getMemberClan(aMemberName) != null) &&
             (getMemberMPRank(aMemberName) >= 0);
    }
    
    return true;
  }
  
  /// <summary>
  /// Called after every Sync* RPC. Once the required data is complete, each later sync for that
  /// player passes the check again and raises On_MP_Match_Joined again, and the host refreshes the
  /// room properties each time.
  /// </summary>
  private void completePlayerJoin(string aMemberName)
  {
    if(!GameManager.Manager.IsLocalPlayer(aMemberName) && isRequiredPlayerInfoAvailable(aMemberName))
    {
      GameManager.debugLog("MatchController.completePlayerJoin(): we get everything for " + aMemberName);
      
      // Only the host rewrites room properties, so other clients do not send competing updates.
      if(GameManager.Manager.mIsHost)
      {
        updateRoomSkillProperty();
        updateRoomMaxPlayer();
      }
      
      if ( GameManager.On_MP_Match_Joined != null)
      {
        GameManager.On_MP_Match_Joined(aMemberName, getMemberInfo(aMemberName), false);
      }
    }
  }
  
  /// <summary>
  /// Like the getters below, returns the stored value or logs and returns -1. Because AddMember
  /// also stores -1 for remote players, -1 means either unknown or not yet synchronised.
  /// </summary>
  public int getMemberCountry(string aMemberName)
  {
    if(playerCountryIndex.ContainsKey(aMemberName))
    {
      return playerCountryIndex[aMemberName];
    }
    
    GameManager.debugLog("MatchController.getMemberCountry: ERROR COUNTRY NOT YET SYNCHRONIZED FOR " + aMemberName);
    
    return -1;
  }
  
  public int getMemberPowerFullDevice(string aMemberName)
  {
    if(playerPowerfullDevice.ContainsKey(aMemberName))
    {
      return playerPowerfullDevice[aMemberName];
    }
    
    GameManager.debugLog("MatchController.getMemberPowerFullDevice: ERROR POWERFULL DEVICE SUPPORTS NOT YET SYNCHRONIZED FOR " + aMemberName);
    
    return -1;
  }
  
  public int getMemberSpectator(string aMemberName)
  {
    if(playerSpectator.ContainsKey(aMemberName))
    {
      return playerSpectator[aMemberName];
    }
    
    GameManager.debugLog("MatchController.getMemberSpectator: ERROR SPECTATOR NOT YET SYNCHRONIZED FOR " + aMemberName);
    
    return -1;
  }
  
  /// <summary>
  /// Null covers both an unknown name and the null placeholder AddMember stores, so
  /// isRequiredPlayerInfoAvailable waits for SyncGameClan.
  /// </summary>
  public string getMemberClan(string aMemberName)
  {
    if(playerClan.ContainsKey(aMemberName))
    {
      return playerClan[aMemberName];
    }
    
    GameManager.debugLog("MatchController.getMemberClan: ERROR CLAN NOT YET SYNCHRONIZED FOR " + aMemberName);
    
    return null;
  }
  
  /// <summary>
  /// Returns the stored list itself, not a copy. Changes made by a caller affect later friend
  /// checks.
  /// </summary>
  public List<string> getMemberFriends(string aMemberName)
  {
    if(playerFriends.ContainsKey(aMemberName))
    {
      return playerFriends[aMemberName];
    }
    
    GameManager.debugLog("MatchController.getMemberFriends: ERROR FRIENDS NOT YET SYNCHRONIZED FOR " + aMemberName);
    
    return null;
  }
  
  /// <summary>
  /// An empty or null name short-circuits to false before any lookup. A known player with an empty
  /// list also gives false.
  /// </summary>
  public bool isPlayerHaveFriends(string aPlayerName)
  {
    return ( (!string.IsNullOrEmpty(aPlayerName)) &&
             (getMemberFriends(aPlayerName) != null) &&
             (getMemberFriends(aPlayerName).Count > 0));
  }
  
  public int getMemberMPScore(string aMemberName)
  {
    if(playerMPScores.ContainsKey(aMemberName))
    {
      return playerMPScores[aMemberName];
    }
    
    GameManager.debugLog("MatchController.getMemberMPScore: ERROR MP SCORE NOT YET SYNCHRONIZED FOR " + aMemberName);
    
    return -1;
  }
  
  public long getMemberMPRank(string aMemberName)
  {
    if(playerMPRank.ContainsKey(aMemberName))
    {
      return playerMPRank[aMemberName];
    }
    
    GameManager.debugLog("MatchController.getMemberMPRank: ERROR MP RANK NOT YET SYNCHRONIZED FOR " + aMemberName);
    
    return -1;
  }
  
  public long getMemberMPKills(string aMemberName)
  {
    if(playerMPKills.ContainsKey(aMemberName))
    {
      return playerMPKills[aMemberName];
    }
    
    GameManager.debugLog("MatchController.getMemberMPKills: ERROR MP KILLS NOT YET SYNCHRONIZED FOR " + aMemberName);
    
    return -1;
  }
  
  public long getMemberMPDeaths(string aMemberName)
  {
    if(playerMPDeaths.ContainsKey(aMemberName))
    {
      return playerMPDeaths[aMemberName];
    }
    
    GameManager.debugLog("MatchController.getMemberMPDeaths: ERROR MP DEATHS NOT YET SYNCHRONIZED FOR " + aMemberName);
    
    return -1;
  }
  
  public long getMemberMPHeadshot(string aMemberName)
  {
    if(playerMPHeadshot.ContainsKey(aMemberName))
    {
      return playerMPHeadshot[aMemberName];
    }
    
    GameManager.debugLog("MatchController.getMemberMPHeadshot: ERROR MP HEADSHOT NOT YET SYNCHRONIZED FOR " + aMemberName);
    
    return -1;
  }
  
  public long getMemberMPGameplayed(string aMemberName)
  {
    if(playerMPGameplayed.ContainsKey(aMemberName))
    {
      return playerMPGameplayed[aMemberName];
    }
    
    GameManager.debugLog("MatchController.getMemberMPGameplayer: ERROR MP Game Played NOT YET SYNCHRONIZED FOR " + aMemberName);
    
    return -1;
  }
  
  public int getMemberColorIdx(string aMemberName)
  {
    if(playerColor.ContainsKey(aMemberName))
    {
      return playerColor[aMemberName];
    }
    
    GameManager.debugLog("MatchController.getMemberColorIdx: ERROR COLOR NOT YET SYNCHRONIZED FOR " + aMemberName);
    
    return -1;
  }
  
  public int getMemberHeadIdx(string aMemberName)
  {
    if(playerHead.ContainsKey(aMemberName))
    {
      return playerHead[aMemberName];
    }
    
    GameManager.debugLog("MatchController.getMemberHeadIdx: ERROR HEAD NOT YET SYNCHRONIZED FOR " + aMemberName);
    
    return -1;
  }
  
  public int getMemberHeadColorIdx(string aMemberName)
  {
    if(playerHeadColor.ContainsKey(aMemberName))
    {
      return playerHeadColor[aMemberName];
    }
    
    GameManager.debugLog("MatchController.getMemberHeadColorIdx: ERROR HEAD COLOR NOT YET SYNCHRONIZED FOR " + aMemberName);
    
    return -1;
  }
  
  public int getMemberCamoIdx(string aMemberName)
  {
    if(playerCamo.ContainsKey(aMemberName))
    {
      return playerCamo[aMemberName];
    }
    
    GameManager.debugLog("MatchController.getMemberCamoIdx: ERROR CAMO NOT YET SYNCHRONIZED FOR " + aMemberName);
    
    return -1;
  }
  
  public int getMemberWeaponIdx(string aMemberName)
  {
    if(playerWeapon.ContainsKey(aMemberName))
    {
      return playerWeapon[aMemberName];
    }
    
    GameManager.debugLog("MatchController.getMemberWeaponIdx: ERROR WEAPON NOT YET SYNCHRONIZED FOR " + aMemberName);
    
    return -1;
  }
  
  /// <summary>
  /// Empty string for an unknown player, where most other getters return -1.
  /// </summary>
  public string getMemberLevel(string aMemberName)
  {
    if(playerLevelSeleted.ContainsKey(aMemberName))
    {
      return playerLevelSeleted[aMemberName];
    }
    
    GameManager.debugLog("MatchController.getMemberLevel: ERROR LEVEL NOT YET SYNCHRONIZED FOR " + aMemberName);
    
    return string.Empty;
  }
  
  public int getMemberGamemodeId(string aMemberName)
  {
    if(playerGamemodeSeleted.ContainsKey(aMemberName))
    {
      return playerGamemodeSeleted[aMemberName];
    }
    
    GameManager.debugLog("MatchController.getMemberLevel: ERROR GAMEMODE NOT YET SYNCHRONIZED FOR " + aMemberName);
    
    return -1;
  }
  
  /// <summary>
  /// Unknown players read as having chosen random, the opposite of the false default of the other
  /// flags.
  /// </summary>
  public bool getMemberRandomChoosen(string aMemberName)
  {
    if(playerRandomSeleted.ContainsKey(aMemberName))
    {
      return playerRandomSeleted[aMemberName];
    }
    
    GameManager.debugLog("MatchController.getMemberLevel: ERROR RANDOM NOT YET SYNCHRONIZED FOR " + aMemberName);
    
    return true;
  }
  
  public bool MatchReady
  {
    // Counts every room player, spectators included. A repeated Ready for the same name raises the
    // count, because the list is not de-duplicated.
    get {return readyMembers.Count == getMembersCount(); }
  }
  
  /// <summary>
  /// A player counts as active unless the spectator flag is exactly 1. Players missing from the
  /// table or still at -1 are counted.
  /// </summary>
  public int getActivePlayerCount()
  {
    int result = 0;
    
    foreach(PhotonPlayer photonPlayer in Members)
    {
      if(!playerSpectator.ContainsKey(photonPlayer.name) || (playerSpectator[photonPlayer.name] != 1))
      {
        result++;
      }
    }
    
    return result;
  }
  
  public bool isPlayerDead(string aMemberName)
  {
    // Null or empty names are never dead, so callers need not check the name first.
    return ( (!string.IsNullOrEmpty(aMemberName)) &&
             (deadMembers.Contains(aMemberName)) );
  }
  
  // return null if more than ONE player is alive
  public string getAlivePlayer()
  {
    // Returns the single living non-spectator's name, or null when two or more are alive. When
    // everyone is dead, playerAlive stays null, so null also means nobody alive. Example: A alive,
    // B dead and C spectating gives "A".
    int playerCount = 0;
    string playerAlive = null;
    
    foreach(PhotonPlayer photonPlayer in Members)
    {
      if(!playerSpectator.ContainsKey(photonPlayer.name) || (playerSpectator[photonPlayer.name] != 1))
      {
        if(!deadMembers.Contains(photonPlayer.name))
        {
          playerCount++;
          playerAlive = photonPlayer.name;
        }
      }
    }
    
    return playerCount <= 1 ? playerAlive : null;
  }
  
  /// <summary>
  /// True when all living non-spectators are on one side, including when nobody is alive. Always
  /// false outside team games.
  /// </summary>
  public bool allMemberOfSameTeamAlive()
  {
    if(isTeamGame())
    {
      int redTeam  = 0;
      int blueTeam = 0;
      foreach(PhotonPlayer photonPlayer in Members)
      {
        if( (playerSpectator.ContainsKey(photonPlayer.name) && (playerSpectator[photonPlayer.name] == 1)) ||
            (deadMembers.Contains(photonPlayer.name)))
        {
          // not concern!!!
          continue;
        }
        
        if(isPlayerPartOfTeam1(photonPlayer.name))
        {
          redTeam++;
        }
        else
        {
          blueTeam++;
        }
      }
      
      return (redTeam == 0) || (blueTeam == 0);
    }
    
    return false;
  }
  
  /// <summary>
  /// Like the check above, but true only when at least one team 1 player is alive and no one from
  /// the other side is.
  /// </summary>
  public bool allMemberOfSameTeamAliveAreTeam1()
  {
    if(isTeamGame())
    {
      int redTeam  = 0;
      int blueTeam = 0;
      foreach(PhotonPlayer photonPlayer in Members)
      {
        if( (playerSpectator.ContainsKey(photonPlayer.name) && (playerSpectator[photonPlayer.name] == 1)) ||
            (deadMembers.Contains(photonPlayer.name)))
        {
          // not concern!!!
          continue;
        }
        
        if(isPlayerPartOfTeam1(photonPlayer.name))
        {
          redTeam++;
        }
        else
        {
          blueTeam++;
        }
      }
      
      return (redTeam > 0) && (blueTeam == 0);
    }
    
    return false;
  }
  
  /// <summary>
  /// Ignores deaths and counts only spectator status. isMatchCompleted uses it to end a team match
  /// once every active player is on one side.
  /// </summary>
  public bool allMemberOfSameTeam()
  {
    if(isTeamGame())
    {
      int redTeam  = 0;
      int blueTeam = 0;
      foreach(PhotonPlayer photonPlayer in Members)
      {
        if(playerSpectator.ContainsKey(photonPlayer.name) && (playerSpectator[photonPlayer.name] == 1))
        {
          // not concern!!!
          continue;
        }
        
        if(isPlayerPartOfTeam1(photonPlayer.name))
        {
          redTeam++;
        }
        else
        {
          blueTeam++;
        }
      }
      
      return (redTeam == 0) || (blueTeam == 0);
    }
    
    return false;
  }
  
  public int getPlayerReadyCount()
  {
    return readyMembers.Count;
  }
  
  /// <summary>
  /// Matches by exact string equality. A null name throws inside the lambda only if the list holds
  /// no earlier match.
  /// </summary>
  public bool isPlayerReady(string aMemberName)
  {
    return readyMembers.Find(x => x.Equals(aMemberName)) != null;
  }
  
  /// <summary>
  /// Looks up the owner's friend list and searches it for the other name. Owners never added give
  /// false.
  /// </summary>
  public bool isPlayerFriendOf(String aPlayerNameToLookup, String aPlayerNameFriendsOwner)
  {
    if(playerFriends.ContainsKey(aPlayerNameFriendsOwner))
    {
      return playerFriends[aPlayerNameFriendsOwner].Find(x => x.Equals(aPlayerNameToLookup)) != null;
    }

    return false;
  }
  
  public bool MatchLoaded
  {
    // Spectators are not counted in the target, so the level counts as loaded once every active
    // player has reported. Spectator reports still raise the count.
    get { return levelLoadedMembers.Count == getActivePlayerCount(); }
  }
  
  public void setGameController(IGameController aGameController)
  {
    mGameController = aGameController;
  }
  
  /// <summary>
  /// The fallbacks below are respawn allowed, round 0 and not a team game, so modes without a
  /// controller behave like free play.
  /// </summary>
  public bool isRespawnAllowed()
  {
    if(mGameController != null)
    {
      return mGameController.isRespawnAllowed();
    }
    
    return true;
  }
  
  public int getRound()
  {
    if(mGameController != null)
    {
      return mGameController.getRound();
    }
    
    return 0;
  }
  
  public bool isTeamGame()
  {
    if(mGameController != null)
    {
      return mGameController.isTeamGame();
    }
    
    return false;
  }
  
  public bool isTeam1Winners()
  {
    if(mGameController != null)
    {
      return mGameController.isTeam1Winners();
    }
    
    return false;
  }
  
  public bool isTeam2Winners()
  {
    if(mGameController != null)
    {
      return mGameController.isTeam2Winners();
    }
    
    return false;
  }
  
  /// <summary>
  /// Chooses the progress flag from the game state: a grabbed wolf or mode id 4 reports DOG_FLAG,
  /// and mode id 5 reports BOMB_FLAG. Other modes send nothing here; kill progress is reported from
  /// Damaged instead.
  /// </summary>
  public void updateTeamBasedGameProgress()
  {
    if((mGameController != null) && (matchMaking != null))
    {
      if(GameManager.Manager.WolfGrabbed || (GameManager.Manager.gameInfo.gameModeId == 4))
      {
        mGameController.updateTeamBasedGameProgress(DOG_FLAG);
      }
      else if(GameManager.Manager.gameInfo.gameModeId == 5)
      {
        mGameController.updateTeamBasedGameProgress(BOMB_FLAG);
      }
    }
  }
  
  /// <summary>
  /// Also false while matchMaking is null, even when the controller itself is round based.
  /// </summary>
  public bool isMatchRoundBased()
  {
    if((mGameController != null) && (matchMaking != null))
    {
      return mGameController.isRoundBased();
    }
    
    return false;
  }
  
  /// <summary>
  /// The match ends early when at most one active player remains, or in team games when all active
  /// players share a side. Only then is the controller asked. allMemberOfSameTeam is false outside
  /// team games, so free play depends only on the player count there.
  /// </summary>
  public bool isMatchCompleted()
  {
    if( ( (getActivePlayerCount() <= 1) || 
          (allMemberOfSameTeam()) ) )
    {
      // if current player is alone, just exit and it the match is over
      GameManager.debugLog("MatchController.isMatchCompleted(): Player is alone in the match or all the same team, finish it.");
      return true;
    }
    else if(mGameController != null)
    {
      return mGameController.isMatchCompleted();
    }
    
    return false;
  }
  
  /// <summary>
  /// Round-based controllers return true only after the last round, while isMatchCompleted marks
  /// the end of a single round. Without a controller this reports true.
  /// </summary>
  public bool isMatchReallyCompleted()
  {
    if(mGameController != null)
    {
      return mGameController.isMatchReallyCompleted();
    }
    
    return true;
  }
  
  public bool isLocalPlayerProtecting()
  {
    if(mGameController != null)
    {
      return mGameController.isLocalPlayerProtecting();
    }
    
    return true;
  }
  
  public bool isLocalPlayerWinLastRound()
  {
    if(mGameController != null)
    {
      return mGameController.isLocalPlayerWinLastRound();
    }
    
    return false;
  }
  
  /// <summary>
  /// The local player is filled from GameManager and is complete at once. That branch uses
  /// Dictionary.Add, which throws ArgumentException if the name is already present, so it relies on
  /// reset or RemoveMember having cleared the name first.
  /// </summary>
  public void AddMember(Room match, string aPlayerName, bool aIsSpectator = false)
  {
    GameManager.debugLog("MatchController.AddMember: match.name == " + match.name);
    GameManager.debugLog("MatchController.AddMember: aPlayerName == " + aPlayerName);
    
    if(GameManager.Manager.IsLocalPlayer(aPlayerName))
    {
      //Update memory for local player only
      playerCountryIndex.Add(aPlayerName, GameManager.Manager.mConfig.mSelectedIndexCountry);
      playerMPScores.Add(aPlayerName, GameManager.Manager.getEroceReyalp());
      playerMPRank.Add(aPlayerName, GameManager.Manager.PlayerRank);
      playerMPKills.Add(aPlayerName, GameManager.Manager.PlayerKillsStat);
      playerMPDeaths.Add(aPlayerName, GameManager.Manager.PlayerDeathsStat);
      playerMPHeadshot.Add(aPlayerName, GameManager.Manager.PlayerHeadshotsStat);
      playerMPGameplayed.Add(aPlayerName, GameManager.Manager.getGPReyalp());
      playerColor.Add(aPlayerName, GameManager.Manager.mConfig.mSelectedBodyColorIndex);
      playerHeadColor.Add(aPlayerName, GameManager.Manager.mConfig.mSelectedHeadColorIndex);
      playerHead.Add(aPlayerName, GameManager.Manager.mConfig.mSelectedHeadIndex);
      playerCamo.Add(aPlayerName, GameManager.Manager.mConfig.getPrimaryCamo());
      playerWeapon.Add(aPlayerName, GameManager.Manager.mConfig.getPrimaryWeapon());
      playerPowerfullDevice.Add(aPlayerName, GameManager.Manager.IsPowerfullDevice() ? 1 : 0);
      playerSpectator.Add(aPlayerName, (aIsSpectator ? 1 : 0));
      playerClan.Add(aPlayerName, GameManager.Manager.PlayerClan);
      
      List<string> playerFriendsList = new List<string>();
      string[] friendsInRoom = GameManager.Manager.getLocalPlayerFriendsListInRoom();
      foreach(string friendNameInRoom in friendsInRoom)
      {
        if((!string.IsNullOrEmpty(friendNameInRoom)) && (!aPlayerName.Equals(friendNameInRoom)))
        {
          playerFriendsList.Add(friendNameInRoom);
          GameManager.debugLog("AddMember(): " + aPlayerName + " as now a friend registred --> " + friendNameInRoom);
        }
      }
      
      playerFriends.Add(aPlayerName, playerFriendsList);
    }
    else
    {
      // Remote players get -1 or null placeholders only for missing keys. The Sync* RPCs that call
      // this method for unknown names therefore keep any values already received.
      if(!playerCountryIndex.ContainsKey(aPlayerName))
      {
        playerCountryIndex.Add(aPlayerName, -1);
      }
      
      if(!playerMPScores.ContainsKey(aPlayerName))
      {
        playerMPScores.Add(aPlayerName, -1);
      }
      
      if(!playerMPRank.ContainsKey(aPlayerName))
      {
        playerMPRank.Add(aPlayerName, -1);
      }
      
      if(!playerMPKills.ContainsKey(aPlayerName))
      {
        playerMPKills.Add(aPlayerName, -1);
      }
      
      if(!playerMPDeaths.ContainsKey(aPlayerName))
      {
        playerMPDeaths.Add(aPlayerName, -1);
      }
      
      if(!playerMPHeadshot.ContainsKey(aPlayerName))
      {
        playerMPHeadshot.Add(aPlayerName, -1);
      }
      
      if(!playerMPGameplayed.ContainsKey(aPlayerName))
      {
        playerMPGameplayed.Add(aPlayerName, -1);
      }
      
      if(!playerColor.ContainsKey(aPlayerName))
      {
        playerColor.Add(aPlayerName, -1);
      }
      
      if(!playerHeadColor.ContainsKey(aPlayerName))
      {
        playerHeadColor.Add(aPlayerName, -1);
      }
      
      if(!playerHead.ContainsKey(aPlayerName))
      {
        playerHead.Add(aPlayerName, -1);
      }
      
      if(!playerCamo.ContainsKey(aPlayerName))
      {
        playerCamo.Add(aPlayerName, -1);
      }
      
      if(!playerWeapon.ContainsKey(aPlayerName))
      {
        playerWeapon.Add(aPlayerName, -1);
      }
      
      if(!playerPowerfullDevice.ContainsKey(aPlayerName))
      {
        playerPowerfullDevice.Add(aPlayerName, -1);
      }
      
      if(!playerFriends.ContainsKey(aPlayerName))
      {
        playerFriends.Add(aPlayerName, null);
      }
      
      if(!playerSpectator.ContainsKey(aPlayerName))
      {
        playerSpectator.Add(aPlayerName, -1);
      }
      
      if(!playerClan.ContainsKey(aPlayerName))
      {
        playerClan.Add(aPlayerName, null);
      }
    }
    
    // Entries shared by local and remote players: no speaker, rank 0, full health of 100, zero
    // counters and the default sync rate of 90. Each is added only when missing, so repeat calls
    // change nothing.
    if(!playerSpeakerOwner.ContainsKey(aPlayerName))
    {
      playerSpeakerOwner.Add(aPlayerName, false);
    }
    
    if(!playerRank.ContainsKey(aPlayerName))
    {
      playerRank.Add(aPlayerName, 0);
    }
    
    if(!playerHealth.ContainsKey(aPlayerName))
    {
      playerHealth.Add(aPlayerName, 100);
    }
    
    if(!playerKill.ContainsKey(aPlayerName))
    {
      playerKill.Add(aPlayerName, new SecureValue(aPlayerName));
    }

    if(!playerKillBonus.ContainsKey(aPlayerName))
    {
      playerKillBonus.Add(aPlayerName, 0);
    }
    
    if(!playerDeath.ContainsKey(aPlayerName))
    {
      playerDeath.Add(aPlayerName, 0);
    }
    
    if(!playerHeadShot.ContainsKey(aPlayerName))
    {
      playerHeadShot.Add(aPlayerName, 0);
    }
    
    if(!playerStrongKill.ContainsKey(aPlayerName))
    {
      playerStrongKill.Add(aPlayerName, 0);
    }
    
    if(!playerScores.ContainsKey(aPlayerName))
    {
      playerScores.Add(aPlayerName, 0);
    }
    
    if(!playerSyncRate.ContainsKey(aPlayerName))
    {
      playerSyncRate.Add(aPlayerName, 90);
    }
    
    if(!playerSyncData.ContainsKey(aPlayerName))
    {
      playerSyncData.Add(aPlayerName, new Player.PlayerSyncData());
    }
  }
  
  /// <summary>
  /// Drops the name from the per-player tables; Remove on an absent key does nothing. The hot-join
  /// list, the selection tables and the damage queue are not touched here and are cleared at
  /// EndMatch or reset.
  /// </summary>
  public void RemoveMember(Room match, string aPlayerName){
    GameManager.debugLog("MatchController.RemoveMember: match.name == " + match.name);
    GameManager.debugLog("MatchController.RemoveMember: aPlayerName == " + aPlayerName);
    
    playerTeam1.Remove(aPlayerName);
    playerSpeakerOwner.Remove(aPlayerName);
    playerPowerfullDevice.Remove(aPlayerName);
    playerFriends.Remove(aPlayerName);
    levelLoadedMembers.Remove(aPlayerName);
    readyMembers.Remove(aPlayerName);
    deadMembers.Remove(aPlayerName);
    playerScores.Remove(aPlayerName);
    playerMPScores.Remove(aPlayerName);
    playerMPRank.Remove(aPlayerName);
    playerMPKills.Remove(aPlayerName);
    playerMPDeaths.Remove(aPlayerName);
    playerMPHeadshot.Remove(aPlayerName);
    playerMPGameplayed.Remove(aPlayerName);
    playerColor.Remove(aPlayerName);
    playerHeadColor.Remove(aPlayerName);
    playerHead.Remove(aPlayerName);
    playerCamo.Remove(aPlayerName);
    playerWeapon.Remove(aPlayerName);
    playerRank.Remove(aPlayerName);
    playerSpectator.Remove(aPlayerName);
    playerCountryIndex.Remove(aPlayerName);
    playerClan.Remove(aPlayerName);
    playerHealth.Remove(aPlayerName);
    playerKill.Remove(aPlayerName);
    playerKillBonus.Remove(aPlayerName);
    playerDeath.Remove(aPlayerName);
    playerHeadShot.Remove(aPlayerName);
    playerStrongKill.Remove(aPlayerName);
    playerSyncRate.Remove(aPlayerName);
    playerSyncData.Remove(aPlayerName);
    
    //If players carry the wolf, released it to avoid a wolf immortal heh...
    if(GameManager.Manager.WolfGrabbed && aPlayerName.Equals(GameManager.Manager.PlayerWhoGrabbed))
    {
      GameManager.debugLog("MatchController.RemoveMember: " + aPlayerName + " has carry the wolf!!, release it before!");
      
      // The wolf is released through the carrier's character object. A null or destroyed object
      // converts to false, which skips the release.
      GameObject carrier = GameManager.Manager.getEnemyForPlayer(aPlayerName);
      if(carrier)
      {
        AnimalAI anAnimalAI = (AnimalAI)carrier.GetComponentInChildren(typeof(AnimalAI));
        if(anAnimalAI != null)
        {
          anAnimalAI.releaseTheWolf(false, aPlayerName);
        }
      }
    }
    
    
    if (GameManager.On_MP_Match_Left != null)
    {
      GameManager.On_MP_Match_Left(aPlayerName);
    }
    
    // The departure event is raised first, then the player's character entry is removed from
    // GameManager.
    GameManager.Manager.removeEnemyForPlayer(aPlayerName);
    
    // The host recomputes the skill and size properties without the departed player. It then
    // clears the room property stored under that player's name.
    if(GameManager.Manager.mIsHost)
    {
      updateRoomSkillProperty();
      updateRoomMaxPlayer();
      
      //Hack: Hosting player need to clean up custom propertise
      //of the match if it remind empty while closing.
      Hashtable hashtable = new Hashtable();
      hashtable.Add(aPlayerName, null);
      
      PhotonNetwork.room.SetCustomProperties(hashtable);
    }
  }
  
  /// <summary>
  /// Averages the account scores of room players found in the table, using integer division: 5200
  /// and 5301 give 10501 / 2 = 5250. Remote -1 placeholders are part of the sum. Nothing is written
  /// when the room is null or no scores are found.
  /// </summary>
  private void updateRoomSkillProperty()
  {
    int sumScore = 0;
    int playerCount = 0;
    foreach(PhotonPlayer photonPlayer in Members)
    {
      if(playerMPScores.ContainsKey(photonPlayer.name))
      {
        sumScore += playerMPScores[photonPlayer.name];
        playerCount++;
        GameManager.debugLog("updateRoomSkillProperty(): " + photonPlayer.name + " --> " + playerMPScores[photonPlayer.name]);
      }
    }
    
    if((PhotonNetwork.room != null) && (playerCount > 0))
    {
      int averageScore = sumScore / playerCount;
      Hashtable hashtable = new Hashtable();
      hashtable.Add("s", GameManager.Manager.getPlayerRoomFilter(averageScore));
      // Flags the room as open to low-power devices while it has fewer than 8 members.
      hashtable.Add("low", (getMembersCount() < 8));
      
      GameManager.debugLog("updateRoomSkillProperty(): " + averageScore + " --> " + hashtable["s"]);
      GameManager.debugLog("updateRoomSkillProperty(): room allowed for low power device --> " + hashtable["low"]);
      PhotonNetwork.room.SetCustomProperties(hashtable);
    }
  }
  
  /// <summary>
  /// Scans for a device flag of exactly 0, stopping at the first one found. The -1 placeholder is
  /// not treated as slow. The room's player limit is then written.
  /// </summary>
  private void updateRoomMaxPlayer()
  {
    bool slowDeviceFound = false;
    foreach(PhotonPlayer photonPlayer in Members)
    {
      if(playerPowerfullDevice.ContainsKey(photonPlayer.name) && (0 == playerPowerfullDevice[photonPlayer.name]))
      {
        GameManager.debugLog("updateRoomMaxPlayer(): " + photonPlayer.name + " --> IS SLOW!!");
        
        slowDeviceFound = true;
        break;
      }
    }
    
    if(PhotonNetwork.room != null)
    {
      PhotonNetwork.room.maxPlayers = slowDeviceFound ? 8 : 8;
      GameManager.debugLog("updateRoomMaxPlayer(): Room now limited to " + PhotonNetwork.room.maxPlayers);
    }
  }
  
  
  /// <summary>
  /// Clears the match tables and the Joined flag. MatchEndDone and the game controller are left as
  /// they are.
  /// </summary>
  public void reset()
  {
    Joined = false;
    levelLoadedMembers.Clear();
    playerTeam1.Clear();
    playerPowerfullDevice.Clear();
    playerFriends.Clear();
    playerSpeakerOwner.Clear();
    playerRandomSeleted.Clear();
    playerLevelSeleted.Clear();
    playerGamemodeSeleted.Clear();
    readyMembers.Clear();
    deadMembers.Clear();
    playerSpectator.Clear();
    playerHotJoin.Clear();
    playerScores.Clear();
    playerMPScores.Clear();
    playerMPRank.Clear();
    playerMPKills.Clear();
    playerMPDeaths.Clear();
    playerMPHeadshot.Clear();
    playerMPGameplayed.Clear();
    playerColor.Clear();
    playerHeadColor.Clear();
    playerHead.Clear();
    playerCamo.Clear();
    playerWeapon.Clear();
    playerRank.Clear();
    playerCountryIndex.Clear();
    playerClan.Clear();
    playerHealth.Clear();
    playerKill.Clear();
    playerKillBonus.Clear ();
    playerDeath.Clear();
    playerHeadShot.Clear();
    playerStrongKill.Clear();
    playerDamageInfo.Clear();
    playerSyncRate.Clear();
    playerSyncData.Clear();
  }
  
  #region RPC CALLS
  
  [PunRPC]
  public void ThrowGrenade(string aPlayerName, int aGrenadeType)
  {
    GameManager.debugLog("ThrowGrenade():  " + aPlayerName + " is throwing a grenade type: " + aGrenadeType);
    // Any type other than FRAG or FLASH loads the smoke prefab.
    string grenadeName = (aGrenadeType == (int)GameManager.BACKPACK_ITEMS.FRAG) ? "Grenade_Frag_HD" : ((aGrenadeType == (int)GameManager.BACKPACK_ITEMS.FLASH) ? "Grenade_Flashbang_HD" : "Grenade_Smoke_HD");
    GameObject grenadePrefab = Instantiate(Resources.Load(grenadeName, typeof(GameObject))) as GameObject;
    GameObject resultPlayer = GameManager.Manager.getEnemyForPlayer(aPlayerName);
    
    // The grenade starts kinematic and is attached to the thrower's Player. Its effect runs from
    // processGrenadeAsync after the delay. Nothing here happens when the prefab or the thrower's
    // object cannot be found.
    if((grenadePrefab != null) && (resultPlayer != null))
    {
      grenadePrefab.GetComponent<Rigidbody>().isKinematic = true;
      resultPlayer.GetComponent<Player>().ActiveGrenade = grenadePrefab;
      
      StartCoroutine(processGrenadeAsync(grenadePrefab));
      
      GameManager.debugLog("ThrowGrenade(): Grenade active for and rdy for: " + aPlayerName);
      if((aGrenadeType == (int)GameManager.BACKPACK_ITEMS.FRAG) && GameManager.Manager.mConfig.mSFXSoundEnabled)
      {
        // Integer Random.Range excludes the upper bound, so any index from 0 to Length - 1 can be
        // chosen.
        int indexFragSound = UnityEngine.Random.Range(0, GameManager.Manager.FragSound.Length);
        resultPlayer.GetComponent<AudioSource>().PlayOneShot(GameManager.Manager.FragSound[indexFragSound]);
      }
    }
  }
  
  /// <summary>
  /// WaitForSeconds runs on scaled time, so while slow motion lowers Time.timeScale the 1.9 s delay
  /// lasts longer in real time.
  /// </summary>
  private IEnumerator processGrenadeAsync(GameObject aGrenade)
  {
    yield return new WaitForSeconds(1.9f);
    
    aGrenade.GetComponent<IGrenadeWorker>().processGrenade();
  }
  
  [PunRPC]
  public void CreateRemotePlayer(string aPlayerName, int aPhotonPlayerId, int aSoldierColorIdx, int aSoldierWeaponIdx, int aSoldierCamoIdx, int aSoldierHeadIdx, int aSoldierHeadColorIdx, string aClan)
  {
    CreateRemotePlayerHandler handler = OnCreateRemotePlayer;
    if (handler != null)
    {
      handler(aPlayerName, aPhotonPlayerId, aSoldierColorIdx, aSoldierWeaponIdx, aSoldierCamoIdx, aSoldierHeadIdx, aSoldierHeadColorIdx, aClan);
    }
  }
  
  /// <summary>
  /// Overwrites all three selection entries for the player, then refreshes the UI. The snapshot
  /// passed along is null if that player's profile has not fully arrived.
  /// </summary>
  [PunRPC]
  public void MatchSelected(string aPlayerName, string aLevelname, int aGameMode, bool aRandom)
  {
    GameManager.debugLog("MatchSelected(): " + aPlayerName + " has selected --> " + aLevelname + " - " + aGameMode + " - " + aRandom);
    playerLevelSeleted[aPlayerName] = aLevelname;
    playerGamemodeSeleted[aPlayerName] = aGameMode;
    playerRandomSeleted[aPlayerName] = aRandom;
    
    // Refresh User information
    if ( GameManager.On_MP_Match_Joined != null)
    {
      GameManager.On_MP_Match_Joined(aPlayerName, getMemberInfo(aPlayerName), false);
    }
  }
  
  /// <summary>
  /// Teams are stored only when a load handler is subscribed. The received dictionary itself
  /// becomes playerTeam1, so later SyncPlayerTeam calls change that same instance.
  /// </summary>
  [PunRPC]
  public void LoadMatch(string aLevelname, int aGameMode, bool aRankedMatch, Dictionary<string, bool> aPlayerTeam1, Dictionary<string, int> aPlayerRespawnId, Dictionary<string, string> aPlayerTeamRespawn)
  {
    LoadMatchHandler handler = OnLoadMatch;
    if (handler != null)
    {
      playerTeam1 = aPlayerTeam1;
      handler(aLevelname, aGameMode, aRankedMatch, aPlayerTeam1, aPlayerRespawnId, aPlayerTeamRespawn);
    }
  }
  
  [PunRPC]
  public void StartMatch()
  {
    StartMatchHandler handler = OnMatchStarted;
    if (handler != null)
    {
      handler();
    }
  }

  /// <summary>
  /// Runs once per MatchEndDone latch, and the latch is set even when no handler is subscribed. A
  /// call without a handler therefore also blocks the work of later calls.
  /// </summary>
  [PunRPC]
  public void EndMatch()
  {
    // Only do it ONE time
    if(MatchEndDone)
    {
      return;
    }
    MatchEndDone = true;
    
    EndMatchHandler handler = OnMatchEnded;
    
    if (handler != null)
    {
      //finish the round
      if(mGameController != null)
      {
        // finalizeRound scores the round using the current counter's parity before
        // proceedToNextRound increments it. Swapping the two calls would credit the wrong side.
        mGameController.finalizeRound();
        mGameController.proceedToNextRound();
      }
      
      //Reset everything.
      readyMembers.Clear();
      deadMembers.Clear();
      playerDamageInfo.Clear();
      playerRandomSeleted.Clear();
      levelLoadedMembers.Clear();
      playerGamemodeSeleted.Clear();
      playerLevelSeleted.Clear();
      
      
      playerHotJoin.Clear();
      
      // Scores are computed only when the local player is playing and a controller exists. This
      // happens before the handler runs, so end-of-match handlers see the final ranks.
      if( (!isPlayerSpectator(GameManager.Manager.PlayerName)) && (mGameController != null) )
      {
        //Compute score if needed and synchronize to online player account.
        computeGameScore();
      }
      
      handler();
      
      // Marks the room as not running, removes the player key and removes each member's "__-->__"
      // key that the room currently holds, all in one property update.
      Hashtable hashtable = new Hashtable();
      hashtable.Add("__|running|__", "0");
      hashtable.Add("__|player|__", null);
      
      foreach(PhotonPlayer photonPlayer in Members)
      {
        string photonPlayerPattern = "__-->__" + photonPlayer.name;
        if(PhotonNetwork.room.customProperties.ContainsKey(photonPlayerPattern))
        {
          hashtable.Add(photonPlayerPattern, null);
        }
      }
    
      
      PhotonNetwork.room.SetCustomProperties(hashtable);
      
    }
  }

  /// <summary>
  /// Unlike EndMatch there is no latch, so each call finalizes and advances one round. Only deaths
  /// and health are reset.
  /// </summary>
  [PunRPC]
  public void EndRound()
  {
    EndMatchHandler handler = OnRoundEnded;
    
    if (handler != null)
    {
      //finish this round.
      if(mGameController != null)
      {
        mGameController.finalizeRound();
        mGameController.proceedToNextRound();
      }
      
      //Reset deads
      deadMembers.Clear();
      
      //Reset health
      List<string> keys = new List<string>(playerHealth.Keys);
      foreach (string key in keys)
      {
        playerHealth[key] = 100;
      }
      
      handler();
    }
  }
  
  [PunRPC]
  public void CompleteMatchSelection(string aPlayerName)
  {
    // Stores the chosen player name in GameManager before notifying listeners, so they can read it
    // from there.
    GameManager.Manager.gameMPSelectedPlayername = aPlayerName;
    
    if ( GameManager.On_MP_Match_Selection_Completed != null)
    {
      GameManager.On_MP_Match_Selection_Completed(aPlayerName);
    }
  }
  
  [PunRPC]
  public void LaunchMatchSelection(float aRandomRange)
  {
    if ( GameManager.On_MP_Match_Voting_Completed != null)
    {
      // Values outside 10 to 20 become 15; for example, 25 becomes 15 while 12 is kept. The clamp
      // happens only when a listener is subscribed.
      if((aRandomRange < 10) ||
         (aRandomRange > 20))
      {
        //Force to 15 s if receiving an invalid value!
        aRandomRange = 15;
      }
      
      GameManager.On_MP_Match_Voting_Completed(aRandomRange);
    }
  }
  
  [PunRPC]
  public void Ready(string name)
  {
    readyMembers.Add(name);
  }

	[PunRPC]
  public void LevelLoaded(string name)
  {
    levelLoadedMembers.Add(name);
  }
  
  [PunRPC]
  public void NotifyJoined(bool aJoined)
  {
    Joined = aJoined;
  }
  
  /// <summary>
  /// A request is granted only if nobody on the requester's team, or nobody at all in non-team
  /// games, already holds the speaker. The grant is then broadcast through matchMaking. An occupied
  /// channel drops the request silently, and names never added are ignored. Example: A on team 1
  /// asks while B on team 2 talks, and A is granted.
  /// </summary>
  [PunRPC]
  public void AcquireSpeakerOwnership(string aPlayerName)
  {
    lock(mLock)
    {
      if(playerSpeakerOwner.ContainsKey(aPlayerName))
      {
        bool aTeamCanTalk = false;
        //Check if already done by same team...
        List<string> keys = new List<string>(playerSpeakerOwner.Keys);
        foreach (string key in keys)
        {
          if((!isTeamGame()) || (arePlayersPartOfSameTeam(aPlayerName, key)))
          {
            aTeamCanTalk = playerSpeakerOwner[key];
            
            if(aTeamCanTalk)
            {
              break;
            }
          }
        }
        
        // Clears the relevant peers before setting the requester, so each team keeps at most one
        // owner.
        if(!aTeamCanTalk)
        {
          //set speaker for all...
          foreach (string key in keys)
          {
            if((!isTeamGame()) || (arePlayersPartOfSameTeam(aPlayerName, key)))
            {
              playerSpeakerOwner[key] = false;
            }
          }
          
          playerSpeakerOwner[aPlayerName] = true;
        
          GameManager.debugLog("AcquireSpeakerOwnership(): " + aPlayerName + " acquired speaker ownership!");
          matchMaking.speakerOwnershipAcquired(aPlayerName);
        }
      }
    }
  } 
  
  /// <summary>
  /// Applies a grant without checking for an existing owner. The requester's teammates, or everyone
  /// in non-team games, lose ownership, and the change event is raised.
  /// </summary>
  [PunRPC]
  public void SpeakerOwnershipAcquired(string aPlayerName)
  {
    if(playerSpeakerOwner.ContainsKey(aPlayerName))
    {
      //Reset others...
      List<string> keys = new List<string>(playerSpeakerOwner.Keys);
      foreach (string key in keys)
      {
        if((!isTeamGame()) || (arePlayersPartOfSameTeam(aPlayerName, key)))
        {
          playerSpeakerOwner[key] = false;
        }
      }
      
      playerSpeakerOwner[aPlayerName] = true;
      
      GameManager.debugLog("SpeakerOwnershipAcquired(): " + aPlayerName + " acquired speaker ownership!");
      
      if ( GameManager.On_MP_Voice_Owner_Changed != null)
      {
        GameManager.On_MP_Voice_Owner_Changed(aPlayerName, true);
      }
    }
  }
  
  /// <summary>
  /// Clears ownership for every player regardless of team, but only when the releasing name is
  /// known.
  /// </summary>
  [PunRPC]
  public void ReleaseSpeakerOwnership(string aPlayerName)
  {
    if(playerSpeakerOwner.ContainsKey(aPlayerName))
    {
      //Reset others...
      List<string> keys = new List<string>(playerSpeakerOwner.Keys);
      foreach (string key in keys)
      {
        playerSpeakerOwner[key] = false;
      }
      
      GameManager.debugLog("ReleaseSpeakerOwnership(): speaker ownership released!");
      
      if ( GameManager.On_MP_Voice_Owner_Changed != null)
      {
        GameManager.On_MP_Voice_Owner_Changed(aPlayerName, false);
      }
    }
  }
  
  [PunRPC]
  public void UpdateObject(string aObjectName, Vector3 aPos, Quaternion aRot, string aAnim)
  {
    if ( GameManager.On_MP_Object_Update != null)
    {
      GameManager.On_MP_Object_Update(aObjectName, aPos, aRot, aAnim);
    }
  }
  
  /// <summary>
  /// The status event is skipped for the local player's own updates. An object named "yp_dead"
  /// forces match completion whoever sent it.
  /// </summary>
  [PunRPC]
  public void UpdateObjectStatus(string aObjectName, string aPlayerName, bool aEnable)
  {
    if ((!GameManager.Manager.IsLocalPlayer(aPlayerName)) && ( GameManager.On_MP_Object_Update_Status != null))
    {
      GameManager.On_MP_Object_Update_Status(aObjectName, aPlayerName, aEnable);
    }
    
    if (aObjectName.Equals("yp_dead"))
    {
      if (mGameController != null)
      {
        mGameController.forceMatchCompletion(aPlayerName);
      }
    }
  }
  
  /// <summary>
  /// The enemy-dead event is raised only for remote players. Each call appends one entry to the
  /// dead list, and Respawn later removes one entry.
  /// </summary>
  [PunRPC]
  public void Dead(string name, bool aSpectating)
  {
    if ((!GameManager.Manager.IsLocalPlayer(name)) && ( GameManager.On_MP_Enemy_Dead != null))
    {
      GameManager.On_MP_Enemy_Dead(name, Vector3.zero, Vector3.zero, aSpectating);
    }
    
    deadMembers.Add(name);
  }

  /// <summary>
  /// Respawn clears the dead mark and restores health to 100, and raises the respawn event for
  /// remote players only.
  /// </summary>
  [PunRPC]
  public void Respawn(string name, Vector3 aPosition)
  {
    if ((!GameManager.Manager.IsLocalPlayer(name)) && ( GameManager.On_MP_Enemy_Respawn != null))
    {
      GameManager.On_MP_Enemy_Respawn(name, aPosition);
    }
    
    if (deadMembers.Contains(name))
    {
        deadMembers.Remove(name);
    }
    
    if (playerHealth.ContainsKey(name))
    {
      playerHealth[name] = 100;
    }
  }

  /// <summary>
  /// Applies a hit to the victim's health, and on a kill updates deaths, kills, headshots, strong
  /// kills and team progress. It then raises the UI events. Nothing happens without a controller,
  /// and unknown victims are only logged.
  /// </summary>
  [PunRPC]
  public void Damaged(string shooterName, string playerName, int aDamage, bool aIsHeadShot, bool aIsDead, int aWeaponID, Vector3 aSource, Vector3 aHitpoint)
  {
    if(!playerHealth.ContainsKey(playerName))
    {
      GameManager.debugLog("Trying to update a health for unknown player");
      //ERROR
    }
    else if(mGameController != null)
    {
      int finalDamage = aDamage;
      bool isAutoKill = shooterName.Equals(playerName);
              
      // A victim already at 0 ignores further hits, so a repeated lethal message cannot count a
      // second death.
      if(playerHealth[playerName] <= 0)
      {
        GameManager.debugLog("Already death. This is a redondant call, ignore it!");
        return;
      }
      
      if(aIsDead)
      {
        // A lethal flag forces 110 damage, more than the maximum health of 100, so the victim dies
        // whatever health is left.
        finalDamage = 110;
      }
      
      // Health is capped at 100, so negative damage heals up to full: 40 with -30 becomes 70, and
      // 90 with -30 becomes 100.
      playerHealth[playerName] = Mathf.Min(playerHealth[playerName] - finalDamage, 100);
      
      if(playerHealth[playerName] <= 0)
      {
        //looser
        playerHealth[playerName] = 0;
        
        playerDeath[playerName]++;
        GameManager.debugLog("Death(): " + playerName + " --> Death count = " + playerDeath[playerName]);
        // Self-inflicted deaths add a death but give no kill, headshot or strong-kill credit.
        if(!isAutoKill)
        {
          // A shooter who was never added is ignored by setIllkReyalp, so no kill is recorded for
          // that name.
          setIllkReyalp(shooterName, getIllkReyalp(shooterName) + 1);
          GameManager.debugLog("Kill(): " + shooterName + " --> Kill count = " + getIllkReyalp(shooterName));
          
          mGameController.updateTeamBasedGameProgress(KILL_FLAG);
          
          if(aIsHeadShot)
          {
            playerHeadShot[shooterName]++;
            GameManager.debugLog("HeadShot(): Winner " + shooterName + " --> " + playerHeadShot[shooterName]);
          }

          //Add strongKill evaluation according to the MP score difference
          int diff = playerMPScores[playerName] - playerMPScores[shooterName];
          int diffAbs = Mathf.Abs(diff);
          if(diff > 0)
          {
            if((playerMPScores[playerName] < 7000) && (playerMPScores[shooterName] < 7000))  //ignore big user for now!
            {
              if((diffAbs >= 200) && (diffAbs < 400))
              {
                if(aIsHeadShot)
                {
                  playerStrongKill[shooterName]  += 1;
                }
                else
                {
                  playerStrongKill[shooterName]  += 1;
                }
                
                GameManager.debugLog("StrongKill(500): Winner " + shooterName + " --> " + playerStrongKill[shooterName]);
                GameManager.debugLog("StrongKill(500): Looser " + playerName + " --> " + playerStrongKill[playerName]);
              }
              else if((diffAbs >= 400) && (diffAbs < 800))
              {
                if(aIsHeadShot)
                {
                  playerStrongKill[shooterName]  += 1;
                }
                else
                {
                  playerStrongKill[shooterName]  += 1;
                }
                GameManager.debugLog("StrongKill(1000): Winner " + shooterName + " --> " + playerStrongKill[shooterName]);
                GameManager.debugLog("StrongKill(1000): Looser " + playerName + " --> " + playerStrongKill[playerName]);
              }
              else if((diffAbs >= 800) && (diffAbs < 1500))
              {
                if(aIsHeadShot)
                {
                  playerStrongKill[shooterName] += 1;
                  playerStrongKill[playerName]  -= 1;
                }
                else
                {
                  playerStrongKill[shooterName] += 1;
                  playerStrongKill[playerName]  -= 1;
                }
                
                GameManager.debugLog("StrongKill(2000): Winner " + shooterName + " --> " + playerStrongKill[shooterName]);
                GameManager.debugLog("StrongKill(2000): Looser " + playerName + " --> " + playerStrongKill[playerName]);
              }
              else if((diffAbs >= 1500) && (diffAbs < 2500))
              {
                if(aIsHeadShot)
                {
                  playerStrongKill[shooterName] += 2;
                  playerStrongKill[playerName]  -= 2;
                }
                else
                {
                  playerStrongKill[shooterName] += 2;
                  playerStrongKill[playerName]  -= 2;
                }
                
                GameManager.debugLog("StrongKill(3000): Winner " + shooterName + " --> " + playerStrongKill[shooterName]);
                GameManager.debugLog("StrongKill(3000): Looser " + playerName + " --> " + playerStrongKill[playerName]);
              }
              else if(diffAbs >= 2500)
              {
                if(aIsHeadShot)
                {
                  playerStrongKill[shooterName] += 3;
                  playerStrongKill[playerName]  -= 3;
                }
                else
                {
                  playerStrongKill[shooterName] += 2;
                  playerStrongKill[playerName]  -= 2;
                }
                
                GameManager.debugLog("StrongKill(4000): Winner " + shooterName + " --> " + playerStrongKill[shooterName]);
                GameManager.debugLog("StrongKill(4000): Looser " + playerName + " --> " + playerStrongKill[playerName]);
              }
            }
          }
        }
        
        // Raised for every death, self-inflicted ones included.
        if ( GameManager.On_MP_Player_Killed != null)
        {
          GameManager.On_MP_Player_Killed(shooterName, playerName, aWeaponID);
        }
      }
      
      // The local victim gets the player-damaged event. A remote victim hit by a remote shooter
      // gets the enemy event. A remote victim hit by the local player gets neither here. The
      // damage reported is finalDamage, 110 for lethal flags.
      if (GameManager.Manager.IsLocalPlayer(playerName))
      {
        if ( GameManager.On_MP_Player_Damaged != null)
        {
          GameManager.On_MP_Player_Damaged(finalDamage, aSource);
        }
      }
      else if ( (!GameManager.Manager.IsLocalPlayer(shooterName)) && ( GameManager.On_MP_Enemy_Damage_Received != null) )
      {
        GameManager.On_MP_Enemy_Damage_Received(playerName, finalDamage, aHitpoint);
      }
      
      GameManager.debugLog("Damaged done on '" + playerName + "', his health is now " + playerHealth[playerName]);
    }
  }
      
  /// <summary>
  /// Builds each playing member's in-match score, adds kill-rank bonuses, then writes placements
  /// into playerRank. The score is kills - deaths + headshots + strong kills + 5 × the controller
  /// result, doubled in a bonus session; for example, 12 - 5 + 3 + 1 + 5 = 16, or 32 with the
  /// bonus.
  /// </summary>
  private void computeGameScore()
  {
    MyUIPlayerInfo playerInfo;
    List<MyUIPlayerInfo> listGameRank = new List<MyUIPlayerInfo>();
    List<MyUIPlayerInfo> listGameRankKills = new List<MyUIPlayerInfo>();
    // Only names in playerScores are ranked. After SyncGameScore that is the set of names the
    // sender included.
    List<string> keys = new List<string>(playerScores.Keys);
    bool isBonusSession = GameManager.Manager.isBonusSession();
    
    //Reset data
    playerKillBonus.Clear();
    
    foreach (string key in keys)
    {
      // Members whose profile is incomplete give null here and are left out of both rankings.
      playerInfo = getMemberInfo(key);
      if(playerInfo != null)
      {
        if(mGameController != null && (!isPlayerSpectator(key)) && playerScores.ContainsKey(key))
        {
          //MP Session uses Kill & Death data to compute the in-game score
          playerScores[key] = getIllkReyalp(key) - playerDeath[key] + playerHeadShot[key] + playerStrongKill[key];
          playerScores[key] += (mGameController.computeGameScore(key) * 5);
          
          //If bonus session, multiply score by two!!!
          if(isBonusSession)
          {
            playerScores[key] = playerScores[key] * 2;
          }
          
          playerInfo.score = playerScores[key];
          
          playerKillBonus.Add(key, 0);
          
          //Create list sorted by kills.
          bool added = false;
          // Insertion into a list sorted by kills, highest first. An equal count goes ahead of
          // existing entries, so among ties the later key leads.
          for(int i = 0 ; i < listGameRankKills.Count ; i++)
          {
            if(getIllkReyalp(key) >= listGameRankKills[i].kill)
            {
              listGameRankKills.Insert(i, playerInfo);
              added = true;
              
              break;
            }
          }
          
          if(!added)
          {
            listGameRankKills.Add(playerInfo);
          }
        }
      }
    }
    
    //Add some bonus according to ranking!!
    for(int i = 0 ; i < listGameRankKills.Count ; i++)
    {
      // First place gets +18 at 20 or more kills, or +10 at 10 or more. Second place gets +7 and
      // third +5, each only at 10 or more kills. Bonuses are added after the doubling. Example: 22
      // kills in first place adds 18.
      if((i == 0) && (getIllkReyalp(listGameRankKills[i].playerName) >= 10))
      {
        if(getIllkReyalp(listGameRankKills[i].playerName) >= 20)
        {
          playerScores[listGameRankKills[i].playerName] = playerScores[listGameRankKills[i].playerName] + 18;
          playerKillBonus[listGameRankKills[i].playerName] = 18;
        }
        else
        {
          playerScores[listGameRankKills[i].playerName] = playerScores[listGameRankKills[i].playerName] + 10;
          playerKillBonus[listGameRankKills[i].playerName] = 10;
        }
      }
      else if((i == 1) && (getIllkReyalp(listGameRankKills[i].playerName) >= 10))
      {
        playerScores[listGameRankKills[i].playerName] = playerScores[listGameRankKills[i].playerName] + 7;
        playerKillBonus[listGameRankKills[i].playerName] = 7;
      }
      else if((i == 2) && (getIllkReyalp(listGameRankKills[i].playerName) >= 10))
      {
        playerScores[listGameRankKills[i].playerName] = playerScores[listGameRankKills[i].playerName] + 5;
        playerKillBonus[listGameRankKills[i].playerName] = 5;
      }
      
      // The loop stops after index 3, so only the first three places can receive a bonus.
      if(i > 2)
      {
        break;
      }
    }
    
    //re-evaluate the score => step 2!!!
    foreach (string key in keys)
    {
      // A second pass is needed because the bonuses changed scores after the first list was built.
      playerInfo = getMemberInfo(key);
      if(playerInfo != null)
      {
        if(mGameController != null && (!isPlayerSpectator(key)) && playerScores.ContainsKey(key))
        {
          playerInfo.score = playerScores[key];
          bool added = false;
          for(int i = 0 ; i < listGameRank.Count ; i++)
          {
            if(playerInfo.score >= listGameRank[i].score)
            {
              listGameRank.Insert(i, playerInfo);
              added = true;
              
              break;
            }
          }
          
          if(!added)
          {
            listGameRank.Add(playerInfo);
          }
        }
      }
    }
    
    //Now create the list!
    for(var i = 0 ; i < listGameRank.Count ; i++)
    {
      // Placements start at 1. Spectators and incomplete members keep whatever rank they had
      // before.
      playerRank[listGameRank[i].playerName] = i + 1;
    }
    
    listGameRank.Clear();
    listGameRankKills.Clear();
  }
  
  /// <summary>
  /// Returns the first non-spectator holding that rank, or null. Rank 0 matches players never
  /// ranked since AddMember.
  /// </summary>
  public MyUIPlayerInfo getPlayerInfoByRank(int aTargetRank)
  {
    List<string> keys = new List<string>(playerRank.Keys);
    foreach (string key in keys)
    {
      if(isPlayerSpectator(key))
      {
        continue;
      }
      
      if(aTargetRank == playerRank[key])
      {
        return getMemberInfo(key);
      }
    }
    
    return null;
  }
  
  /// <summary>
  /// In ranked play each player's in-match score is added to the account score with a floor of
  /// 5000; for example, 5100 + (-150) = 4950 becomes 5000. The local results are saved only when
  /// the sum of absolute scores is above zero.
  /// </summary>
  public void updateMPScore()
  {
    int totalScore = 0;
    List<string> keys = new List<string>(playerScores.Keys);
    foreach (string key in keys)
    {
      if(isPlayerSpectator(key))
      {
        continue; //Spectator is always 0 points
      }
      
      if(GameManager.Manager.PlayingRanked)
      {
        playerMPScores[key] = playerScores[key] + playerMPScores[key];
        
        if(playerMPScores[key] < 5000) //Secure below the minimal!
        {
          playerMPScores[key] = 5000;
        }
      }
      totalScore += Mathf.Abs(playerScores[key]);
    }
    
    if(!isPlayerSpectator(GameManager.Manager.PlayerName) && (totalScore > 0))
    {
      // Passes the local values to GameManager. The local player must be present in the score,
      // death, headshot, strong-kill and bonus tables, because they are indexed directly.
      GameManager.Manager.setPlayerScore(playerMPScores[GameManager.Manager.PlayerName],
                                         playerScores[GameManager.Manager.PlayerName],
                                         getIllkReyalp(GameManager.Manager.PlayerName),
                                         playerDeath[GameManager.Manager.PlayerName],
                                         playerHeadShot[GameManager.Manager.PlayerName],
                                         playerStrongKill[GameManager.Manager.PlayerName],
                                         GameManager.Manager.PlayingRanked,
                                         mGameController.computeGameScore(GameManager.Manager.PlayerName),
                                         playerKillBonus[GameManager.Manager.PlayerName]);
      
      //Update Game played !!!
      GameManager.Manager.setGPReyalp(GameManager.Manager.getGPReyalp() + 1);
      
      GameManager.Manager.PlayerKillsStat += getIllkReyalp(GameManager.Manager.PlayerName);
      GameManager.Manager.PlayerDeathsStat += playerDeath[GameManager.Manager.PlayerName];
      GameManager.Manager.PlayerHeadshotsStat += playerHeadShot[GameManager.Manager.PlayerName];
    }
  }

  /// <summary>
  /// Removes the first "Pickup"-tagged object with the same inventory name whose x and z lie within
  /// 0.5 units of the given position; height is ignored. Each tagged object is expected to carry a
  /// vp_Pickup component.
  /// </summary>
  [PunRPC]  
  public void RemovePickup(string aPickupName, Vector3 aPosition)
  {
    GameManager.debugLog("RemovePickup(): aPickupName = " + aPickupName);
    GameObject[] pickupList = GameObject.FindGameObjectsWithTag("Pickup");
    foreach(GameObject pickup in pickupList)
    {
      vp_Pickup pickupCom = pickup.GetComponent<vp_Pickup>();
      if(pickupCom.InventoryName.Equals(aPickupName))
      {
        if(Mathf.Abs(pickup.transform.position.x - aPosition.x) <= 0.5f)
        {
          if(Mathf.Abs(pickup.transform.position.z - aPosition.z) <= 0.5f)
          {
            GameManager.debugLog("This is most likely my pickup, remove it! = pickupCom " + pickupCom.InventoryName);
            pickupCom.doDepleted();
            break;

          }
        }
      }
    }
  }
  
  [PunRPC]
  public void UpdateSlomoMode(bool aSlomoActive)
  {
    GameManager.debugLog("UpdateSlomoMode(): aSlomoActive = " + aSlomoActive);
    // The slow-motion state is set on the player event handler before the pickup sound plays.
    GameManager.Manager.mAppManager.PlayerEventHandler.SlomoActive.Set(aSlomoActive);
    
    if(aSlomoActive)
    {
      GameObject pickupSlomo = GameObject.Find("PickupSlomo");
      if((pickupSlomo != null) && GameManager.Manager.mConfig.mSFXSoundEnabled)
      {
        // The pitch follows Time.timeScale, so the sound slows down with the game.
        pickupSlomo.GetComponent<AudioSource>().pitch = Time.timeScale;
        pickupSlomo.GetComponent<AudioSource>().Play();
      }
    }
  }

  [PunRPC]
  public void SyncGameScore(Dictionary<string, int> scores)
  {
    // Replaces the whole dictionary with the received one, so later lookups see only the names the
    // sender included.
    playerScores = scores;
  }
  
  [PunRPC]
  public void SyncPlayerDamagePosition(string aMemberName, Vector3 aHitPoint, Vector3 aForce, string aHitCollider)
  {
    GameManager.debugLog("SyncPlayerDamagePosition(): receiving damage info for --> " + aMemberName);
    // Only hits on the local player are queued. Hit messages about other players are logged and
    // dropped.
    if(GameManager.Manager.IsLocalPlayer(aMemberName))
    {
      playerDamageInfo.Add(new DeadInfo(aHitPoint, aForce, aHitCollider));
    }
  }
  
  [PunRPC]
  public void SyncGameCountry(string aMemberName, int aCountryIndex)
  {
    // The Sync* RPCs below follow one pattern: add unknown names through AddMember with the
    // spectator default, overwrite one field, then try to complete the join.
    if (!playerCountryIndex.ContainsKey(aMemberName))
    {
      GameManager.debugLog("SyncGameCountry(): Trying to add a country for unknown player, adding it!");
      AddMember(PhotonNetwork.room, aMemberName);
    }

    playerCountryIndex[aMemberName] = aCountryIndex;
    GameManager.debugLog("SyncGameCountry(): Country for " + aMemberName + " has been updated to " + aCountryIndex);
    
    // complete join
    completePlayerJoin(aMemberName);
  }
    
  [PunRPC]
  public void SyncGameClan(string aMemberName, string aClan)
  {
    if (!playerClan.ContainsKey(aMemberName))
    {
      GameManager.debugLog("SyncGameClan(): Trying to add a clan for unknown player, adding it!");
      AddMember(PhotonNetwork.room, aMemberName);
    }

    playerClan[aMemberName] = aClan;
    GameManager.debugLog("SyncGameClan(): Clan for " + aMemberName + " has been updated to " + aClan);
    
    // complete join
    completePlayerJoin(aMemberName);
  }
  
  [PunRPC]
  public void SyncGameMPScore(string aMemberName, int aScore)
  {
    if (!playerMPScores.ContainsKey(aMemberName))
    {
      GameManager.debugLog("SyncGameScore(): Trying to add a score for unknown player, adding it!");
      AddMember(PhotonNetwork.room, aMemberName);
    }

    playerMPScores[aMemberName] = aScore;
    GameManager.debugLog("SyncGameScore(): Score for " + aMemberName + " has been updated to " + aScore);
    
    // complete join
    completePlayerJoin(aMemberName);
  }
  
  [PunRPC]
  public void SyncGameMPRank(string aMemberName, long aRank)
  {
    if (!playerMPRank.ContainsKey(aMemberName))
    {
      GameManager.debugLog("SyncGameMPRank(): Trying to add a rank for unknown player, adding it!");
      AddMember(PhotonNetwork.room, aMemberName);
    }

    playerMPRank[aMemberName] = aRank;
    GameManager.debugLog("SyncGameMPRank(): Rank for " + aMemberName + " has been updated to " + aRank);
    
    // complete join
    completePlayerJoin(aMemberName);
  }
  
  [PunRPC]
  public void SyncGameMPKills(string aMemberName, long aKills)
  {
    if (!playerMPKills.ContainsKey(aMemberName))
    {
      GameManager.debugLog("SyncGameMPKills(): Trying to add a MP kills for unknown player, adding it!");
      AddMember(PhotonNetwork.room, aMemberName);
    }

    playerMPKills[aMemberName] = aKills;
    GameManager.debugLog("SyncGameMPKills(): Kills for " + aMemberName + " has been updated to " + aKills);
    
    // complete join
    completePlayerJoin(aMemberName);
  }
  
  [PunRPC]
  public void SyncGameMPDeaths(string aMemberName, long aDeaths)
  {
    if (!playerMPDeaths.ContainsKey(aMemberName))
    {
      GameManager.debugLog("SyncGameMPDeaths(): Trying to add a deaths for unknown player, adding it!");
      AddMember(PhotonNetwork.room, aMemberName);
    }

    playerMPDeaths[aMemberName] = aDeaths;
    GameManager.debugLog("SyncGameMPDeaths(): Deaths for " + aMemberName + " has been updated to " + aDeaths);
    
    // complete join
    completePlayerJoin(aMemberName);
  }
  
  [PunRPC]
  public void SyncGameMPHeadshot(string aMemberName, long aHeadshots)
  {
    if (!playerMPHeadshot.ContainsKey(aMemberName))
    {
      GameManager.debugLog("SyncGameMPHeadshot(): Trying to add a HS for unknown player, adding it!");
      AddMember(PhotonNetwork.room, aMemberName);
    }

    playerMPHeadshot[aMemberName] = aHeadshots;
    GameManager.debugLog("SyncGameMPHeadshot(): HS for " + aMemberName + " has been updated to " + aHeadshots);
    
    // complete join
    completePlayerJoin(aMemberName);
  }
  
  [PunRPC]
  public void SyncGameMPGameplayed(string aMemberName, int aGamesPlayed)
  {
    if (!playerMPGameplayed.ContainsKey(aMemberName))
    {
      GameManager.debugLog("SyncGameMPGameplayed(): Trying to add a GP for unknown player, adding it!");
      AddMember(PhotonNetwork.room, aMemberName);
    }

    playerMPGameplayed[aMemberName] = aGamesPlayed;
    GameManager.debugLog("SyncGameMPGameplayed(): GP for " + aMemberName + " has been updated to " + aGamesPlayed);
    
    // complete join
    completePlayerJoin(aMemberName);
  }
  
  [PunRPC]
  public void SyncGameSoldierColorIdx(string aMemberName, int aColorIdx)
  {
    if (!playerColor.ContainsKey(aMemberName))
    {
      GameManager.debugLog("SyncGameSoldierColorIdx(): Trying to add a color for unknown player, adding it!");
      AddMember(PhotonNetwork.room, aMemberName);
    }

    playerColor[aMemberName] = aColorIdx;
    GameManager.debugLog("SyncGameSoldierColorIdx(): Color for " + aMemberName + " has been updated to " + aColorIdx);
    
    // complete join
    completePlayerJoin(aMemberName);
  }
  
  [PunRPC]
  public void SyncGameSoldierHeadColorIdx(string aMemberName, int aColorIdx)
  {
    if (!playerHeadColor.ContainsKey(aMemberName))
    {
      GameManager.debugLog("SyncGameSoldierHeadColorIdx(): Trying to add a head color for unknown player, adding it!");
      AddMember(PhotonNetwork.room, aMemberName);
    }

    playerHeadColor[aMemberName] = aColorIdx;
    GameManager.debugLog("SyncGameSoldierHeadColorIdx(): Head color for " + aMemberName + " has been updated to " + aColorIdx);
    
    // complete join
    completePlayerJoin(aMemberName);
  }
    
  [PunRPC]
  public void SyncGameSoldierHeadIdx(string aMemberName, int aHeadIdx)
  {
    if (!playerHead.ContainsKey(aMemberName))
    {
      GameManager.debugLog("SyncGameSoldierHeadIdx(): Trying to add a head for unknown player, adding it!");
      AddMember(PhotonNetwork.room, aMemberName);
    }

    playerHead[aMemberName] = aHeadIdx;
    GameManager.debugLog("SyncGameSoldierHeadIdx(): Head for " + aMemberName + " has been updated to " + aHeadIdx);
    
    // complete join
    completePlayerJoin(aMemberName);
  }
  
  [PunRPC]
  public void SyncGameSoldierCamoIdx(string aMemberName, int aCamoIdx)
  {
    if (!playerCamo.ContainsKey(aMemberName))
    {
      GameManager.debugLog("SyncGameSoldierCamoIdx(): Trying to add a camo idx for unknown player, adding it!");
      AddMember(PhotonNetwork.room, aMemberName);
    }

    playerCamo[aMemberName] = aCamoIdx;
    GameManager.debugLog("SyncGameSoldierCamoIdx(): Camo idx for " + aMemberName + " has been updated to " + aCamoIdx);
    
    // complete join
    completePlayerJoin(aMemberName);
  }
  
  [PunRPC]
  public void SyncGameSoldierWeaponIdx(string aMemberName, int aWeaponIdx)
  {
    if (!playerWeapon.ContainsKey(aMemberName))
    {
      GameManager.debugLog("SyncGameSoldierWeaponIdx(): Trying to add a weapon for unknown player, adding it!");
      AddMember(PhotonNetwork.room, aMemberName);
    }

    playerWeapon[aMemberName] = aWeaponIdx;
    GameManager.debugLog("SyncGameSoldierWeaponIdx(): Weapon for " + aMemberName + " has been updated to " + aWeaponIdx);
    
    // complete join
    completePlayerJoin(aMemberName);
  }
  
  [PunRPC]
  public void SyncPlayerPhoto(string aMemberName, byte[] aPhotoData)
  {
    // Both paths are resolved to full form so that ".." parts are removed before the prefix test.
    string baseFolder = Path.GetFullPath(Application.persistentDataPath);
    string pngFilename = Path.GetFullPath(Path.Combine(baseFolder, aMemberName + ".png"));
    // A trailing separator keeps a sibling folder from passing: a base of "/data" must not accept
    // "/data2/x.png".
    string baseFolderPrefix = baseFolder.EndsWith(Path.DirectorySeparatorChar.ToString()) ? baseFolder : baseFolder + Path.DirectorySeparatorChar;

    // Any name whose resolved file lies outside the persistent data folder, such as one starting
    // with "../", is logged and ignored.
    if(!pngFilename.StartsWith(baseFolderPrefix, StringComparison.Ordinal))
    {
      GameManager.debugLog("SyncPlayerPhoto(): Ignoring photo with invalid member name " + aMemberName);
      return;
    }

    // Payloads of zero or one byte delete the stored photo; File.Delete does not throw when the
    // file is absent. Larger payloads replace the file.
    if(aPhotoData.Length <= 1) //no photo or special char "~"
    {
      GameManager.debugLog("SyncPlayerPhoto(): Receiving photo (DELETION) from " + aMemberName);
      File.Delete(pngFilename);
    }
    else
    {
      GameManager.debugLog("SyncPlayerPhoto(): Receiving photo from " + aMemberName);
      File.WriteAllBytes(pngFilename, aPhotoData);
    }
    
    GameManager.debugLog("SyncPlayerPhoto(): Done");
  }
  
  [PunRPC]
  public void SyncGamePowerfullDevice(string aMemberName, bool aIsPowerfullDevice)
  {
    if (!playerPowerfullDevice.ContainsKey(aMemberName))
    {
      GameManager.debugLog("SyncGamePowerfullDevice(): Trying to add a powerfull for unknown player, adding it!");
      AddMember(PhotonNetwork.room, aMemberName);
    }

    playerPowerfullDevice[aMemberName] = (aIsPowerfullDevice) ? 1 : 0;
    GameManager.debugLog("SyncGamePowerfullDevice(): " + aMemberName + " is using a PowerFull device: " + aIsPowerfullDevice);
    
    // complete join
    completePlayerJoin(aMemberName);
  }

  [PunRPC]
  public void SyncGameFriends(string aMemberName, string[] aFriends)
  {
    if (!playerFriends.ContainsKey(aMemberName))
    {
      GameManager.debugLog("SyncGameFriends(): Trying to add a friends for unknown player, adding it!");
      AddMember(PhotonNetwork.room, aMemberName);
    }
    
    GameManager.debugLog("SyncGameFriends(): aFriends count == " + aFriends.Length);
    // Empty names and the member's own name are dropped from the received list, the same filter
    // AddMember applies to the local list.
    List<string> playerFriendsList = new List<string>();
    foreach(string friendName in aFriends)
    {
      GameManager.debugLog("SyncGameFriends(): testing " + friendName);
      if((!string.IsNullOrEmpty(friendName)) && (!aMemberName.Equals(friendName)))
      {
        playerFriendsList.Add(friendName);
        GameManager.debugLog("SyncGameFriends(): " + aMemberName + " as now a friend registred --> " + friendName);
      }
    }
    
    playerFriends[aMemberName] = playerFriendsList;
    GameManager.debugLog("SyncGameFriends(): " + aMemberName + " as now his friends registred! --> " + playerFriends[aMemberName].Count);
    
    // complete join
    completePlayerJoin(aMemberName);
  }
  
  [PunRPC]
  public void SyncSpectator(string aMemberName, bool aIsSpectator)
  {
    if (!playerSpectator.ContainsKey(aMemberName))
    {
      GameManager.debugLog("SyncSpectator(): Trying to add a spectator for unknown player, adding it!");
      AddMember(PhotonNetwork.room, aMemberName);
    }
    
    //Become hot join from spectator...
    if((playerSpectator[aMemberName] == 1) && (!aIsSpectator))
    {
      playerHotJoin.Add(aMemberName);
      
      //if survival is YES, we need to update life otherwise replacement will get spectated big timmmmmm
      if((mGameController != null) && (!mGameController.isRespawnAllowed()) && playerHealth.ContainsKey(aMemberName))
      {
        playerHealth[aMemberName] = 100; //Intantly reset life
      }
      
      if ( GameManager.On_MP_Player_Become_HotJoin != null)
      {
        GameManager.On_MP_Player_Become_HotJoin(aMemberName);
      }
    }

    playerSpectator[aMemberName] = (aIsSpectator) ? 1 : 0;
    GameManager.debugLog("SyncSpectator(): " + aMemberName + " is Spectator : " + aIsSpectator);
    
    // complete join
    completePlayerJoin(aMemberName);
  }
  
  [PunRPC]
  public void SyncPlayerTeam(string aMemberName, bool aPartOfTeam1)
  {
    // Removing then adding amounts to an overwrite; the new entry is set whether or not one
    // existed.
    if(playerTeam1.ContainsKey(aMemberName))
    {
      playerTeam1.Remove(aMemberName);
    }

    playerTeam1.Add(aMemberName, aPartOfTeam1);
  }
  
  [PunRPC]
  public void SyncWolfInfo(string aPlayerNameGrabbed, bool aWolfGrabbed)
  {
    // Only a grab raises the status event. A release message does nothing here.
    if(GameManager.On_MP_Object_Update_Status != null && aWolfGrabbed)
    {
      GameManager.On_MP_Object_Update_Status("yp", aPlayerNameGrabbed, true);
    }
  }
  
  [PunRPC]
  public void SyncPlayerCulling(string aPlayerNameToCull, bool aSeen)
  {
    GameManager.debugLog("SyncPlayerCulling(): Local player is currently seen : " + aSeen + " by the following player: " + aPlayerNameToCull);
    // Only players already tracked get a new rate; other names are ignored.
    if(playerSyncRate.ContainsKey(aPlayerNameToCull))
    {
      playerSyncRate[aPlayerNameToCull] = aSeen ? 90 : 165;
    }
  }

  [PunRPC]
  public void SyncPlayerUpdate(string aMemberName, Vector3 aPos, Quaternion aRot, float aRotX, string aAnim, short aPackedId)
  {
    // Unknown names are ignored. The grenade target is reset to zero position and identity
    // rotation, so a plain update also clears the last throw.
    if(playerSyncData.ContainsKey(aMemberName))
    {
      Player.PlayerSyncData syncData = playerSyncData[aMemberName];
      syncData.pos = aPos;
      syncData.rot = aRot;
      syncData.animName = aAnim;
      syncData.rotCamX = aRotX;
      syncData.packeId = aPackedId;
      
      syncData.posG = Vector3.zero; //reset the grenade target position to Zero
      syncData.rotG = Quaternion.identity;
      
      playerSyncData[aMemberName] = syncData;
    }
  }
  
  [PunRPC]
  public void SyncPlayerAndGrenadeUpdate(string aMemberName, Vector3 aPos, Quaternion aRot, float aRotX, string aAnim, short aPackedId, Vector3 aPosGrenade, Quaternion aRotGrenade)
  {
    // Same as the plain update, but it stores the grenade target instead of clearing it.
    if(playerSyncData.ContainsKey(aMemberName))
    {
      Player.PlayerSyncData syncData = playerSyncData[aMemberName];
      syncData.pos = aPos;
      syncData.rot = aRot;
      syncData.animName = aAnim;
      syncData.rotCamX = aRotX;
      syncData.packeId = aPackedId;
      syncData.posG = aPosGrenade;
      syncData.rotG = aRotGrenade;
      
      playerSyncData[aMemberName] = syncData;
    }
  }
  
  [PunRPC]
  public void SendPhotonPlayerInfo(string aMemberName)
  {
    SendRemotePlayerHandler acceptedHandler = OnSendPhotonPlayerInfo;
    if(acceptedHandler != null)
    {
      acceptedHandler(aMemberName);
    }
  }
  
  [PunRPC]
  public void SendPhotonBasicPlayerInfo(string aMemberName)
  {
    SendRemotePlayerHandler acceptedHandler = OnSendPhotonBasicPlayerInfo;
    if(acceptedHandler != null)
    {
      acceptedHandler(aMemberName);
    }
  }
  
  [PunRPC]
  public void Chatting(string aPlayerName, string aMsg)
  {
    if ( GameManager.On_MP_Match_Chat != null)
    {
      GameManager.On_MP_Match_Chat(aPlayerName, aMsg);
    }
  }
  
  [PunRPC]
  public void BombState(string aPlayerName, bool aPlanted, int aTargetIdx)
  {
    if ( GameManager.On_MP_Bomb_State_Changed != null)
    {
      GameManager.On_MP_Bomb_State_Changed(aPlayerName, aPlanted, aTargetIdx);
    }
    
    // A bomb update with aPlanted false forces the controller's completion for that player.
    // Planting only notifies listeners.
    if((!aPlanted) && (mGameController != null))
    {
      mGameController.forceMatchCompletion(aPlayerName);
    }
  }
  
  /// <summary>
  /// Overwrites the counters for names already tracked and hands the round and win totals to the
  /// controller, including its team flag.
  /// </summary>
  [PunRPC]
  public void SyncInGameStats(string aPlayerName, int aKills, int aDeaths, int aHeadShots, int aStrongKills, int aTeam1Wins, int aTeam2Wins, int aRound, bool aTeamGame)
  {
    if(playerKill.ContainsKey(aPlayerName))
    {
      setIllkReyalp(aPlayerName, aKills);
    }
    if(playerDeath.ContainsKey(aPlayerName))
    {
      playerDeath[aPlayerName] = aDeaths;
    }
    if(playerHeadShot.ContainsKey(aPlayerName))
    {
      playerHeadShot[aPlayerName] = aHeadShots;
    }
    if(playerStrongKill.ContainsKey(aPlayerName))
    {
      playerStrongKill[aPlayerName] = aStrongKills;
    }
    
    if(mGameController != null)
    {
      mGameController.setStats(aTeam1Wins, aTeam2Wins, aRound, aTeamGame);
    }
  }
  
  /// <summary>
  /// All outputs are zero or false without a controller, so callers always get defined values.
  /// </summary>
  public void getStats(out int aTeam1Wins, out int aTeam2Wins, out int aRound, out bool aTeamGame)
  {
    aTeam1Wins  = 0;
    aTeam2Wins  = 0;
    aRound      = 0;
    aTeamGame   = false;
    
    if(mGameController != null)
    {
      mGameController.getStats(out aTeam1Wins, out aTeam2Wins, out aRound, out aTeamGame);
    }
  }
  
  /// <summary>
  /// Sets each existing in-match score to 0; names missing from the table stay missing.
  /// </summary>
  public void ResetGameScore()
  {
    List<string> keys = new List<string>(playerScores.Keys);
    foreach (string key in keys)
    {
      playerScores[key] = 0;
    }
  }
  
  /// <summary>
  /// For each current room player, restores health to 100, zeroes the counters, marks them as not
  /// spectating, restores the 90 rate and sets the packet id to 0. Tracked names that have left the
  /// room are not touched.
  /// </summary>
  public void ResetGameHealth(bool aSurvivalMode)
  {
    foreach(PhotonPlayer photonPlayer in Members)
    {
      if(playerHealth.ContainsKey(photonPlayer.name))
      {
        playerHealth[photonPlayer.name] = aSurvivalMode ? 100 : 100;
      }
      
      if(playerKill.ContainsKey(photonPlayer.name))
      {
        setIllkReyalp(photonPlayer.name, 0);
      }
      
      if(playerDeath.ContainsKey(photonPlayer.name))
      {
        playerDeath[photonPlayer.name] = 0;
      }
      
      if(playerHeadShot.ContainsKey(photonPlayer.name))
      {
        playerHeadShot[photonPlayer.name] = 0;
      }
      
      if(playerStrongKill.ContainsKey(photonPlayer.name))
      {
        playerStrongKill[photonPlayer.name] = 0;
      }
      
      if(playerSpectator.ContainsKey(photonPlayer.name))
      {
        playerSpectator[photonPlayer.name] = 0;
      }
      
      if(playerSyncRate.ContainsKey(photonPlayer.name))
      {
        playerSyncRate[photonPlayer.name] = 90;
      }
      
      if(playerSyncData.ContainsKey(photonPlayer.name))
      {
        Player.PlayerSyncData syncData = playerSyncData[photonPlayer.name];
        syncData.packeId = 0;
        playerSyncData[photonPlayer.name] = syncData;
      }
    }
  }
  
  #endregion
  
  /// <summary>
  /// Details of one hit on the local player, queued by SyncPlayerDamagePosition and taken by
  /// consumeDamageInfo.
  /// </summary>
  public class DeadInfo
  {
    public Vector3 hitPoint;
    public Vector3 force;
    public string hitCollider;
    
    public DeadInfo(Vector3 aHitPoint, Vector3 aForce, string aHitCollider)
    {
      hitPoint = aHitPoint;
      force = aForce;
      hitCollider = aHitCollider;
    }
  }
  
  #region Game controllers
  
  /// <summary>
  /// Shared state for the mode controllers: team flag, round counter, win counters and completion
  /// flag. Subclasses change the flags in their constructors and override the scoring hooks.
  /// </summary>
  public abstract class BaseGameController
  {
    protected MatchController mController;
    
    protected bool mTeamGame;
    protected bool mMatchCompleted;
    protected int mMatchRoundCounter;
    protected bool mRespawnAllowed;
    protected bool mRoundBased;
    
    protected int mSurviveTeamDuration;
    protected int mTeam1Wins;
    protected int mTeam2Wins;
    
    public BaseGameController(MatchController aController)
    {
      mController = aController;
      mRespawnAllowed = true;
      mRoundBased = false;
      mMatchCompleted = false;
      mTeamGame = false;
      mMatchRoundCounter = 0;
      mSurviveTeamDuration = 0;
      mTeam1Wins = 0;
      mTeam2Wins = 0;
    }
    
    public bool isTeamGame()
    {
      return mTeamGame;
    }
    
    public virtual bool isMatchCompleted()
    {
      return mMatchCompleted;
    }
    
    public virtual bool isMatchReallyCompleted()
    {
      return mMatchCompleted;
    }
    
    //Used in round based only
    public void proceedToNextRound()
    {
      // The counter always rises, but the completion flag and survive time are cleared only while
      // it stays under 4. From the fourth call on, a completed match stays completed.
      mMatchRoundCounter++;
      
      if(mMatchRoundCounter < 4)
      {
        mMatchCompleted = false;
        mSurviveTeamDuration = 0;
      }
    }
    
    public void getStats(out int aTeam1Wins, out int aTeam2Wins, out int aRound, out bool aTeamGame)
    {
      aRound = mMatchRoundCounter;
      aTeam1Wins = mTeam1Wins;
      aTeam2Wins = mTeam2Wins;
      aTeamGame = mTeamGame;
    }
    
    public void setStats(int aTeam1Wins, int aTeam2Wins, int aRound, bool aTeamGame)
    {
      // Overwrites the counters and the team flag with the synchronised values, so a received team
      // flag replaces the one set by the subclass constructor.
      mMatchRoundCounter = aRound;
      mTeam1Wins  = aTeam1Wins;
      mTeam2Wins = aTeam2Wins;
      mTeamGame = aTeamGame;
    }
    
    public virtual void finalizeRound()
    {
    }
    
    public int getRound()
    {
      return mMatchRoundCounter;
    }
    
    public bool isRoundBased()
    {
      return mRoundBased;
    }
    
    public virtual bool isLocalPlayerWinLastRound()
    {
      return false;
    }
    
    public virtual bool isLocalPlayerProtecting()
    {
      return true;
    }
    
    public bool isRespawnAllowed()
    {
      return mRespawnAllowed;
    }
    
    public virtual void updateTeamBasedGameProgress(int aFlag)
    {
    }

    public virtual void forceMatchCompletion(string aPlayerName)
    {
    }
    
    public virtual int computeGameScore(string aPlayerName)
    {
      return 0;
    }
    
    public virtual bool isTeam1Winners()
    {
      return false;
    }
    
    public virtual bool isTeam2Winners()
    {
      return false;
    }
    
    public virtual bool isTeamDraw()
    {
      return false;
    }
  }
  
  /// <summary>
  /// Uses the base defaults: no teams, respawn allowed, and no own completion trigger. The match
  /// ends only through isMatchCompleted's check for at most one active player.
  /// </summary>
  public class FFAController : BaseGameController, IGameController
  {
    public FFAController(MatchController aController) : base (aController)
    {
    }
  }
  
  public class TDMController : BaseGameController, IGameController
  {
    /// <summary>
    /// Team game that ends on kill totals, with respawn kept on.
    /// </summary>
    public TDMController(MatchController aController) : base (aController)
    {
      mTeamGame = true;
    }
    
    /// <summary>
    /// Sums the kills of every tracked player by side, counting anyone not in team 1 as team 2.
    /// Example: team 1 with 30 and team 2 with 50 completes the match and reports progress 0.6 and
    /// 1.0.
    /// </summary>
    public override void updateTeamBasedGameProgress(int aFlag)
    {
      if(aFlag == KILL_FLAG) //kill flag
      {
        List<string> keys = new List<string>(mController.playerKill.Keys);
        int sumTeam1 = 0;
        int sumTeam2 = 0;
        foreach (string key in keys)
        {
          if(mController.isPlayerPartOfTeam1(key))
          {
            sumTeam1 += mController.getIllkReyalp(key);
          }
          else
          {
            sumTeam2 += mController.getIllkReyalp(key);
          }
        }
        
        //Update progression
        mTeam1Wins = sumTeam1;
        mTeam2Wins = sumTeam2;
        
        mMatchCompleted = ((mTeam1Wins >= FFA_KILL_MAX_PER_MATCH) ||
                           (mTeam2Wins >= FFA_KILL_MAX_PER_MATCH));
        
        if ( GameManager.On_MP_Team_Progress_Changed != null)
        {
          float valTeam1 = (float)mTeam1Wins / FFA_KILL_MAX_PER_MATCH;
          float valTeam2 = (float)mTeam2Wins / FFA_KILL_MAX_PER_MATCH;
          
          GameManager.On_MP_Team_Progress_Changed(valTeam1, valTeam2);
        }
      }
    }
    
    /// <summary>
    /// +1 for the leading side, -1 for the trailing side, 0 on a draw. The draw test comes first,
    /// so a false team1Wins means team 2 leads.
    /// </summary>
    public override int computeGameScore(string aPlayerName)
    {
      int result = 0;
      bool team1Wins = isTeam1Winners();
      
      if(isTeamDraw()) //draw is nobody win !
      {
        result = 0;
      }
      else if((team1Wins && mController.isPlayerPartOfTeam1(aPlayerName)) || (!team1Wins && !mController.isPlayerPartOfTeam1(aPlayerName)))
      {
        result = 1;
      }
      else if((team1Wins && !mController.isPlayerPartOfTeam1(aPlayerName)) || (!team1Wins && mController.isPlayerPartOfTeam1(aPlayerName)))
      {
        result = -1;
      }
      
      return result;
    }
    
    public override bool isTeam1Winners()
    {
      return mTeam1Wins > mTeam2Wins;
    }
    
    public override bool isTeam2Winners()
    {
      return mTeam2Wins > mTeam1Wins;
    }
    
    public override bool isTeamDraw()
    {
      return mTeam2Wins == mTeam1Wins;
    }
  }
  
  public class SDController : BaseGameController, IGameController
  {
    public SDController(MatchController aController) : base (aController)
    {
      mTeamGame = true;
    }
    
    public override void updateTeamBasedGameProgress(int aFlag)
    {
      // Each call while the wolf is grabbed adds one to the carrier's team. The pace therefore
      // depends on how often MatchController.updateTeamBasedGameProgress is called.
      if(aFlag == DOG_FLAG) //Dog flag grabbed
      {
        if(GameManager.Manager.WolfGrabbed)
        {
          if(mController.isPlayerPartOfTeam1(GameManager.Manager.PlayerWhoGrabbed))
          {
            mTeam1Wins++;
          }
          else
          {
            mTeam2Wins++;
          }
          
          mMatchCompleted = ((mTeam1Wins >= DOG_SECOND_GRABBED_MAX_PER_MATCH)||
                             (mTeam2Wins >=DOG_SECOND_GRABBED_MAX_PER_MATCH));
          
          if ( GameManager.On_MP_Team_Progress_Changed != null)
          {
            float valTeam1 = (float)mTeam1Wins / DOG_SECOND_GRABBED_MAX_PER_MATCH;
            float valTeam2 = (float)mTeam2Wins / DOG_SECOND_GRABBED_MAX_PER_MATCH;
            
            GameManager.On_MP_Team_Progress_Changed(valTeam1, valTeam2);
          }
        }
      }
    }

    public override int computeGameScore(string aPlayerName)
    {
      int result = 0;
      bool team1Wins = isTeam1Winners();
      
      if(isTeamDraw()) //draw is nobody win !
      {
        result = 0;
      }
      else if((team1Wins && mController.isPlayerPartOfTeam1(aPlayerName)) || (!team1Wins && !mController.isPlayerPartOfTeam1(aPlayerName)))
      {
        result = 1;
      }
      else if((team1Wins && !mController.isPlayerPartOfTeam1(aPlayerName)) || (!team1Wins && mController.isPlayerPartOfTeam1(aPlayerName)))
      {
        result = -1;
      }
      
      return result;
    }
    
    public override bool isTeam1Winners()
    {
      return mTeam1Wins > mTeam2Wins;
    }
    
    public override bool isTeam2Winners()
    {
      return mTeam2Wins > mTeam1Wins;
    }
    
    public override bool isTeamDraw()
    {
      return mTeam2Wins == mTeam1Wins;
    }
  }
  
  /// <summary>
  /// Round-based team mode in which sides swap roles by round parity. Rounds end through
  /// forceMatchCompletion, and finalizeRound awards the round.
  /// </summary>
  public class SPController : BaseGameController, IGameController
  {
    private bool mLastRoundTeam1Wins;
    private bool mForcedToCompleted;
    private string mPlayernameWolfHunter;
    
    public SPController(MatchController aController) : base (aController)
    {
      mRoundBased = true;
      mTeamGame = true;
      mForcedToCompleted = false;
      mPlayernameWolfHunter = null;
      mLastRoundTeam1Wins = false;
    }
    
    public override void updateTeamBasedGameProgress(int aFlag)
    {
      if(aFlag == DOG_FLAG) //Dog flag grabbed
      {
        if ( GameManager.On_MP_Team_Progress_Changed != null)
        {
          // Progress is reported against 4 wins; for example, 2 wins shows 0.5.
          float valTeam1 = (float)mTeam1Wins / 4;
          float valTeam2 = (float)mTeam2Wins / 4;
          
          GameManager.On_MP_Team_Progress_Changed(valTeam1, valTeam2);
        }
      }
    }
    
    public override void forceMatchCompletion(string aPlayerName)
    {
      // Records the player and marks the round as completed and forced. finalizeRound uses the
      // forced flag to decide which side wins.
      mPlayernameWolfHunter = aPlayerName;
      mForcedToCompleted = true;
      mMatchCompleted = true;
    }
    
    public override bool isLocalPlayerProtecting()
    {
      // On even rounds team 1 protects, and on odd rounds the other side does.
      if(((mMatchRoundCounter % 2) == 0) && (mController.isPlayerPartOfTeam1(GameManager.Manager.PlayerName)))
      {
        return true;
      }
      else if(((mMatchRoundCounter % 2) != 0) && (!mController.isPlayerPartOfTeam1(GameManager.Manager.PlayerName)))
      {
        return true;
      }
      
      return false;
    }
    
    public override void finalizeRound()
    {
      // An even round without forced completion goes to team 1, and a forced one goes to team 2;
      // odd rounds are the reverse. Example: round 1 forced gives team 1 a win.
      if((mMatchRoundCounter % 2) == 0)
      {
        if(!mForcedToCompleted)
        {
          mTeam1Wins++;
          mLastRoundTeam1Wins = true; 
        }
        else
        {
          mTeam2Wins++;
          mLastRoundTeam1Wins = false;
        }
      }
      else if((mMatchRoundCounter % 2) != 0)
      {
        if(!mForcedToCompleted)
        {
          mTeam2Wins++;
          mLastRoundTeam1Wins = false;
        }
        else
        {
          mTeam1Wins++;
          mLastRoundTeam1Wins = true; 
        }
      }
      
      // Per-round flags are cleared so the next round starts unforced.
      mPlayernameWolfHunter = null;
      mForcedToCompleted = false;
    }
    
    public override bool isLocalPlayerWinLastRound()
    {
      bool isLocalPlayerTeam1 = mController.isPlayerPartOfTeam1(GameManager.Manager.PlayerName);
      return ((isLocalPlayerTeam1 && mLastRoundTeam1Wins) || (!isLocalPlayerTeam1 && !mLastRoundTeam1Wins));
    }
    
    public override bool isMatchCompleted()
    {
      return mMatchCompleted;
    }
    
    public override bool isMatchReallyCompleted()
    {
      GameManager.debugLog("isMatchReallyCompleted(): counter = " + mMatchRoundCounter);
      // True once the counter passes 2, that is, after the third proceedToNextRound.
      return (mMatchRoundCounter > 2); //counter start at 0 so "End = 2 / 3 Rounds run!"
    }
    
    public override int computeGameScore(string aPlayerName)
    {
      int result = 0;
      bool team1Wins = isTeam1Winners();
      
      if(isTeamDraw()) //draw is nobody win !
      {
        result = 0;
      }
      else if((team1Wins && mController.isPlayerPartOfTeam1(aPlayerName)) || (!team1Wins && !mController.isPlayerPartOfTeam1(aPlayerName)))
      {
        result = 1;
      }
      else if((team1Wins && !mController.isPlayerPartOfTeam1(aPlayerName)) || (!team1Wins && mController.isPlayerPartOfTeam1(aPlayerName)))
      {
        result = -1;
      }
      
      return result;
    }
    
    public override bool isTeam1Winners()
    {
      return mTeam1Wins > mTeam2Wins;
    }
    
    public override bool isTeam2Winners()
    {
      return mTeam2Wins > mTeam1Wins;
    }
    
    public override bool isTeamDraw()
    {
      return mTeam1Wins == mTeam2Wins;
    }
  }
  
  /// <summary>
  /// Round-based team mode like the one above, but the round winner depends on whether a bomb
  /// object exists and on which side reported a defuse through forceMatchCompletion.
  /// </summary>
  public class BDController : BaseGameController, IGameController
  {
    private bool mDefusedTeam1;
    private bool mDefusedTeam2;
    private bool mForcedToCompleted;
    private string mPlayernameDefused;
    private bool mLastRoundTeam1Wins;
    
    public BDController(MatchController aController) : base (aController)
    {
      mRoundBased = true;
      mTeamGame = true;
      mDefusedTeam1 = false;
      mDefusedTeam2 = false;
      mForcedToCompleted = false;
      mPlayernameDefused = null;
      mLastRoundTeam1Wins = false;
    }
    
    public override void updateTeamBasedGameProgress(int aFlag)
    {
      if(aFlag == BOMB_FLAG) //Bomb flag
      {
        if ( GameManager.On_MP_Team_Progress_Changed != null)
        {
          float valTeam1 = (float)mTeam1Wins / 4;
          float valTeam2 = (float)mTeam2Wins / 4;
          
          GameManager.On_MP_Team_Progress_Changed(valTeam1, valTeam2);
        }
      }
    }
    
    public override void forceMatchCompletion(string aPlayerName)
    {
      // The defuser's team is flagged only for a non-empty name. An empty name still marks the
      // round as completed.
      mPlayernameDefused = aPlayerName;
      mForcedToCompleted = true;
      mMatchCompleted = true;
      GameManager.debugLog("forceMatchCompletion(): " + aPlayerName + "...");
      if(!string.IsNullOrEmpty(aPlayerName))
      {
        if(mController.isPlayerPartOfTeam1(aPlayerName))
        {
          GameManager.debugLog("forceMatchCompletion(): " + aPlayerName + " has defused and he is part of team 1");
          mDefusedTeam1 = true;
        }
        else
        {
          GameManager.debugLog("forceMatchCompletion(): " + aPlayerName + " has defused and he is part of team 2");
          mDefusedTeam2 = true;
        }
      }
    }
    
    public override bool isLocalPlayerProtecting()
    {
      if(((mMatchRoundCounter % 2) == 0) && (mController.isPlayerPartOfTeam1(GameManager.Manager.PlayerName)))
      {
        return true;
      }
      else if(((mMatchRoundCounter % 2) != 0) && (!mController.isPlayerPartOfTeam1(GameManager.Manager.PlayerName)))
      {
        return true;
      }
      
      return false;
    }
    
    public override void finalizeRound()
    {
      // If "Bomb(Clone)" exists and the defending side has not defused, the side named in the log
      // wins: team 1 on even rounds, team 2 on odd. Otherwise the other side wins; for example,
      // round 0 with team 2 having defused gives team 2 the win.
      bool terroristWinsTheirRounds = false;
      GameObject footballBomb = GameObject.Find("Bomb(Clone)");
      if(footballBomb != null)
      {
        //terro are not playing with the bomb any more...
        if(((mMatchRoundCounter % 2) == 0 ) && (!mDefusedTeam2))
        { 
          GameManager.debugLog("finalizeRound(): Terrorist (team1) win their round!");
          mTeam1Wins++;
          mLastRoundTeam1Wins = true;
          terroristWinsTheirRounds = true;
        }
        else if(((mMatchRoundCounter % 2) != 0 ) && (!mDefusedTeam1))
        {
          GameManager.debugLog("finalizeRound(): Terrorist (team2) win their round!");
          mTeam2Wins++;
          mLastRoundTeam1Wins = false;
          terroristWinsTheirRounds = true;
        }
      }
      
      if(!terroristWinsTheirRounds)
      {
        if((mMatchRoundCounter % 2) == 0)
        {
          mTeam2Wins++;
          mLastRoundTeam1Wins = false;
        }
        else
        {
          mTeam1Wins++;
          mLastRoundTeam1Wins = true;
        }
      }
      
      // Defuse and forced flags are cleared, so each round is judged only on its own events.
      mDefusedTeam1 = false;
      mDefusedTeam2 = false;
      mPlayernameDefused = null;
      mForcedToCompleted = false;
    }
    
    public override bool isLocalPlayerWinLastRound()
    {
      bool isLocalPlayerTeam1 = mController.isPlayerPartOfTeam1(GameManager.Manager.PlayerName);
      return ((isLocalPlayerTeam1 && mLastRoundTeam1Wins) || (!isLocalPlayerTeam1 && !mLastRoundTeam1Wins));
    }
    
    public override bool isMatchCompleted()
    {
      return mMatchCompleted;
    }
    
    public override bool isMatchReallyCompleted()
    {
      GameManager.debugLog("isMatchReallyCompleted(): counter = " + mMatchRoundCounter);
      return (mMatchRoundCounter > 2); //counter start at 0 so "End = 2 / 3 Rounds run!"
    }
    
    public override int computeGameScore(string aPlayerName)
    {
      int result = 0;
      bool team1Wins = isTeam1Winners();
      
      if(isTeamDraw()) //draw is nobody win !
      {
        result = 0;
      }
      else if((team1Wins && mController.isPlayerPartOfTeam1(aPlayerName)) || (!team1Wins && !mController.isPlayerPartOfTeam1(aPlayerName)))
      {
        result = 1;
      }
      else if((team1Wins && !mController.isPlayerPartOfTeam1(aPlayerName)) || (!team1Wins && mController.isPlayerPartOfTeam1(aPlayerName)))
      {
        result = -1;
      }
      
      return result;
    }
    
    public override bool isTeam1Winners()
    {
      // The log lines show the counters before the comparison that decides the winner.
      GameManager.debugLog("isTeam1Winners(): mTeam1Wins == " + mTeam1Wins);
      GameManager.debugLog("isTeam1Winners(): mTeam2Wins == " + mTeam2Wins);
      return mTeam1Wins > mTeam2Wins;
    }
    
    public override bool isTeam2Winners()
    {
      GameManager.debugLog("isTeam2Winners(): mDefusedTeam1 == " + mDefusedTeam1);
      GameManager.debugLog("isTeam2Winners(): mDefusedTeam2 == " + mDefusedTeam2);
      return mTeam2Wins > mTeam1Wins;
    }
    
    public override bool isTeamDraw()
    {
      return mTeam1Wins == mTeam2Wins;
    }
  }
  
  #endregion
}
