// Stand-in for PUN classic's Photon.MonoBehaviour, PhotonView, PunRPC, PhotonTargets and
// PhotonMessageInfo. RPCs run by reflection on the [PunRPC] methods of the view's GameObject, for
// the targets that are in this process (see PhotonNetwork.SendRpc).
using System;

namespace Photon
{
	public class MonoBehaviour : UnityEngine.MonoBehaviour
	{
		public PhotonView photonView
		{
			get { return GetComponent<PhotonView>(); }
		}
	}
}

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute
{
}

public enum PhotonTargets
{
	All,
	Others,
	MasterClient,
	AllBuffered,
	OthersBuffered,
	AllViaServer,
	AllBufferedViaServer
}

public struct PhotonMessageInfo
{
	public PhotonPlayer sender;
	public PhotonView photonView;
	public double timestamp;

	internal PhotonMessageInfo(PhotonPlayer aSender, PhotonView aView)
	{
		sender = aSender;
		photonView = aView;
		timestamp = UnityEngine.Time.realtimeSinceStartup;
	}
}

public class PhotonView : UnityEngine.MonoBehaviour
{
	// PUN's numbering: viewID = owner's player ID * 1000 + a number; below 1000 is a scene view.
	public int viewID { get; set; }

	public void RPC(string methodName, PhotonTargets target, params object[] parameters)
	{
		PhotonNetwork.SendRpc(this, methodName, target, null, parameters);
	}

	public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters)
	{
		PhotonNetwork.SendRpc(this, methodName, PhotonTargets.Others, targetPlayer, parameters);
	}
}
