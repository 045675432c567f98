using UnityEngine;

// The wolf: carried by a soldier (as its child) in the wolf modes, and released when the carrier dies
// or leaves
public class AnimalAI : MonoBehaviour
{
	public string AIname;

	// Records who holds the wolf; a released wolf leaves its carrier and stays where it is
	public void releaseTheWolf(bool aGrabbed, string aPlayerName)
	{
		GameManager.debugLog("AnimalAI.releaseTheWolf(): " + aGrabbed + ", " + aPlayerName);
		GameManager.Manager.WolfGrabbed = aGrabbed;
		GameManager.Manager.PlayerWhoGrabbed = aGrabbed ? aPlayerName : "";
		if (!aGrabbed)
		{
			transform.SetParent(null, true);
		}

		if (GameManager.Manager.IsLocalPlayer(aPlayerName) && GameManager.On_Wolf_Grabbed != null)
		{
			GameManager.On_Wolf_Grabbed(aGrabbed);
		}
	}
}
