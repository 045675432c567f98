/*
 * A Unity component that puts an already connected Photon client into a multiplayer room, then
 * raises GameManager.On_MP_Network_Init_Completed. Start waits up to 10 seconds for the room list.
 * It then asks for a friend's room by name or for a random room, and polls once a second until the
 * client is in a room or mRemainingTime runs out. Photon's failure callbacks steer the retries: a
 * failed direct join sets mJoinRoomFailed, which the polling loop answers with a new request. A
 * failed random join picks a room by its "s" property, defers a join to a closed room, or creates
 * a new room. Each of these paths resets mRemainingTime to give the loop more time.
 */
using UnityEngine;
using System;
using System.Collections;
using ExitGames.Client.Photon;
using Hashtable = ExitGames.Client.Photon.Hashtable;



public class Network : MonoBehaviour {
  /// <summary>
  /// Set by the join-failure callback and cleared by Start's polling loop, which then issues the
  /// join again on the next tick.
  /// </summary>
  bool                            mJoinRoomFailed;

  /// <summary>
  /// Counts deferred joins to closed rooms. It is only ever incremented, so the retry limit covers
  /// every failure for the life of this component.
  /// </summary>
  int                             mJoinTried;

  /// <summary>
  /// Seconds left in whichever wait loop Start is running. OnPhotonRandomJoinFailed resets it to 5.
  /// </summary>
  int                             mRemainingTime;

  string                          mBestRoom;

  /// <summary>
  /// Start counts these timeouts down in one-second ticks. The deferred value is the delay in
  /// seconds handed to vp_Timer.In.
  /// </summary>
  const int MAX_TIME_TO_CONNECT_ROOM          = 5;
  const float MAX_TIME_TO_CONNECT_ROOM_DEFFERED = 3;
  const int MAX_RETRY_TO_CONNECT_ROOM         = 8;
  const int MAX_TIME_TO_CONNECT_FRIEND_ROOM   = 60;
  const int MAX_TIME_TO_RECEIVE_ROOM_LIST     = 10;
  /// <summary>
  /// A strong device must wait this many seconds after LastConnectRequestTime before it asks for a
  /// room filtered by its "s" value.
  /// </summary>
  const float MIN_TIME_TO_USE_PERFECT_ROOM_MATCHING = 60.0f;

  //=============================================================================

  public void OnPhotonJoinRoomFailed() {
    GameManager.debugLog("OnPhotonJoinRoomFailed()");
    mJoinRoomFailed = true;
  }

  /// <summary>
  /// Scans the cached room list. A null or empty name never matches, so it returns null.
  /// </summary>
  RoomInfo getRoomByName(string aName) {
    for(int roomCounter = 0; roomCounter < PhotonNetwork.GetRoomList().Length; roomCounter ++) {
      RoomInfo room = PhotonNetwork.GetRoomList()[roomCounter];
      if(!string.IsNullOrEmpty(aName) && (room.name).Equals(aName)) {
        return room;
      }
    }

    return null;
  }

  /// <summary>
  /// With aNoFilter it returns the first room that is not full, open or not. Otherwise it returns
  /// the open, non-full room whose "s" is nearest the player's value. Example: wanted 5, rooms with
  /// s=9 then s=6 give distances 4 then 1, so the second room wins. An exception is logged, and the
  /// room chosen so far is returned.
  /// </summary>
  RoomInfo getBestRoom(bool aNoFilter) {
    int wantedPingFilter = GameManager.Manager.getPlayerRoomFilter(GameManager.Manager.getEroceReyalp());
    // This sentinel means no candidate has been taken yet.
    int distanceToWanted = -100000;
    RoomInfo targetRoom = null;
    try {
      for(int roomCounter = 0; roomCounter < PhotonNetwork.GetRoomList().Length; roomCounter ++) {
        RoomInfo room = PhotonNetwork.GetRoomList()[roomCounter];
        GameManager.debugLog("OnPhotonRandomJoinFailed(): Room #" + roomCounter + " --> " + room.name + "(open:" + room.open + ", # of players:" + room.playerCount + ", maxplayers:" + room.maxPlayers + ")");
        if(aNoFilter || room.open) {
          int demandedRoomMaxPlayers = GameManager.Manager.IsPowerfullDevice() ? 8 : 8;
          if(room.playerCount < room.maxPlayers && room.playerCount < demandedRoomMaxPlayers) {
            if(aNoFilter) {
              targetRoom = room;
              break;
            }

            if(distanceToWanted == -100000) {
              targetRoom = room;
              // The first candidate is taken without comparison. Later rooms need an "s" key and a
              // strictly smaller distance, so on a tie the earlier room stays.
              distanceToWanted = Math.Abs(wantedPingFilter - (int) room.customProperties["s"]);
            } else {
              if(room.customProperties.ContainsKey("s")) {
                int distanceToWantedForThisRoom = Math.Abs(wantedPingFilter - (int) room.customProperties["s"]);
                if(distanceToWantedForThisRoom < distanceToWanted) {
                  targetRoom = room;
                  distanceToWanted = distanceToWantedForThisRoom;
                }
              }
            }
          }
        }
      }
    }
    catch(Exception exc){
      GameManager.debugLog("getBestRoom(): Exception --> " + exc);
    }

    return targetRoom;
  }
  
  /// <summary>
  /// Fallback order: the best open room now, then a room with space after a delay, then a new room
  /// of our own.
  /// </summary>
  public void OnPhotonRandomJoinFailed() {
    RoomInfo targetRoom = getBestRoom(false);

    if(targetRoom != null) {
      GameManager.debugLog("OnPhotonJoinRoomFailed(): we got a best room, try it!");
      mRemainingTime = MAX_TIME_TO_CONNECT_ROOM;
      PhotonNetwork.JoinRoom(targetRoom.name);
    } else {    // No free room, try with a room maybe closed
      targetRoom = getBestRoom(true);

      if(targetRoom != null) {
        GameManager.debugLog("OnPhotonJoinRoomFailed(): we got a room which has space but was closed, try it soon!");

        // mJoinTried values 0 through 8 pass this check, which allows up to 9 deferred joins.
        if(mJoinTried <= MAX_RETRY_TO_CONNECT_ROOM) {
          mRemainingTime = MAX_TIME_TO_CONNECT_ROOM;
          // The delegate joins the room picked now, after the deferral delay.
          vp_Timer.In(MAX_TIME_TO_CONNECT_ROOM_DEFFERED, delegate {
            mJoinTried ++;
            PhotonNetwork.JoinRoom(targetRoom.name);
          });
        } else {
          GameManager.debugLog("OnPhotonRandomJoinFailed(1): Not able to join any room!! Either the first one or others are full, so no choice.");
          CreateMyRoom();
        }
      } else {
        GameManager.debugLog("OnPhotonRandomJoinFailed(2): Not able to join any room!! Either the first one or others are full, so no choice.");
        CreateMyRoom();
      }
    }
  }
  
  public void OnJoinedRoom() {
    GameManager.debugLog("OnJoinedRoom()");
    // joinRandomRoom measures from this timestamp.
    GameManager.Manager.LastConnectRequestTime = Time.time;
  }
  
  public void OnCreatedRoom() {
    GameManager.debugLog("OnCreatedRoom()");
  }

  /// <summary>
  /// Passing a null name to CreateRoom lets Photon name the room. "s" and "low" are exposed to the
  /// lobby so that the filtered random joins can match them.
  /// </summary>
  void CreateMyRoom() {
    RoomOptions roomOptions = new RoomOptions();
    roomOptions.customRoomProperties = new Hashtable();
    roomOptions.customRoomPropertiesForLobby = new string[2];
    roomOptions.maxPlayers = (byte) (GameManager.Manager.IsPowerfullDevice() ? 8 : 8);
    roomOptions.customRoomProperties.Add("s", GameManager.Manager.getPlayerRoomFilter(GameManager.Manager.getEroceReyalp()));
    roomOptions.customRoomProperties.Add("low", true);
    roomOptions.customRoomPropertiesForLobby[0] = "s";
    roomOptions.customRoomPropertiesForLobby[1] = "low";
    PhotonNetwork.CreateRoom(null, roomOptions, null);
  }

  /// <summary>
  /// Example: last join at t=100 and now t=130 gives 30 &lt; 60, so a strong device asks for any
  /// room. Other devices filter on low=true, which CreateMyRoom sets on every room it makes.
  /// </summary>
  void joinRandomRoom() {
    if(GameManager.Manager.IsPowerfullDevice()) {
      if((Time.time - GameManager.Manager.LastConnectRequestTime) >= MIN_TIME_TO_USE_PERFECT_ROOM_MATCHING) {
        Hashtable filter = new Hashtable();
        filter.Add("s", GameManager.Manager.getPlayerRoomFilter(GameManager.Manager.getEroceReyalp()));
        PhotonNetwork.JoinRandomRoom(filter, 0);
        GameManager.debugLog("Network: JOINING A SKILL RANDOM ROOM");
      } else {
        PhotonNetwork.JoinRandomRoom();
        GameManager.debugLog("Network: JOINING A PURE RANDOM ROOM, USER IMPACIENT");
      }
    } else {
      Hashtable filter = new Hashtable();
      filter.Add("low", true);
      PhotonNetwork.JoinRandomRoom(filter, 0);
    }
  }

  /// <summary>
  /// If Photon is not connected, both loops are skipped and the completion callback fires at once.
  /// </summary>
  IEnumerator Start() {
    GameManager.debugLog("Network: BEGIN");

    bool connectingToFriendRoom = false;
    if(PhotonNetwork.connected) {
      mRemainingTime = MAX_TIME_TO_RECEIVE_ROOM_LIST;
      // Gives the room list time to fill, because getRoomByName and getBestRoom read it.
      while(!GameManager.Manager.RoomListReady && mRemainingTime > 0) {
        mRemainingTime --;
        yield return new WaitForSeconds(1);
      }

      mRemainingTime = MAX_TIME_TO_CONNECT_ROOM;

      if(string.IsNullOrEmpty(GameManager.Manager.FriendRoomToJoin)) {
        joinRandomRoom();
      } else {
        GameManager.debugLog("Network: JOINING a room (friend): " + GameManager.Manager.FriendRoomToJoin);
        RoomInfo targetRoom = getRoomByName(GameManager.Manager.FriendRoomToJoin);
        // The friend's room is joined only if it is listed and has space. Otherwise the client
        // takes a random room.
        if(targetRoom != null && targetRoom.playerCount < targetRoom.maxPlayers) {
          connectingToFriendRoom = true;
          PhotonNetwork.JoinRoom(GameManager.Manager.FriendRoomToJoin);
          mRemainingTime = MAX_TIME_TO_CONNECT_FRIEND_ROOM;
        } else {  // No hay sala o la sala está llena, me meto en una cualquiera
          joinRandomRoom();
        }
      }

      // The friend path has a 60-second budget. The other paths have 5 seconds unless a failure
      // callback resets the count.
      while(!PhotonNetwork.inRoom && mRemainingTime > 0) {
        mRemainingTime --;
        GameManager.debugLog("Network: CONNECTING TO A ROOM..." + mRemainingTime);
        yield return new WaitForSeconds(1);
        if(mJoinRoomFailed) {
          mJoinRoomFailed = false;
          if(connectingToFriendRoom) {
            PhotonNetwork.JoinRoom(GameManager.Manager.FriendRoomToJoin);
          } else {
            joinRandomRoom();
          }
        }
      }
    }

    // Fires whether or not a room was joined.
    if(GameManager.On_MP_Network_Init_Completed != null) {
      GameManager.On_MP_Network_Init_Completed();
    }


    GameManager.debugLog("Network: END");
  }
  
  void OnDisable () {
    GameManager.debugLog("Network: OnDisable");
    // Leaving here keeps the client from staying in a room while the component is off.
    if(PhotonNetwork.inRoom) {
      GameManager.debugLog("Network: Disconnecting from current room");
      PhotonNetwork.LeaveRoom();
    }
  }
}
