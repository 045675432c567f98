/*
 * Declares the NetworkVoiceController class, which has no members.
 */
using UnityEngine;
using ExitGames.Client.Photon;


public class NetworkVoiceController  {
}
