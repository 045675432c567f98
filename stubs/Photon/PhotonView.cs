// Stand-in for PUN classic's Photon.MonoBehaviour, PhotonView, PunRPC, PhotonTargets and
// PhotonMessageInfo. RPCs run by reflection on the [PunRPC] methods of the view's GameObject, for
// the targets that are in this process (see PhotonNetwork.SendRpc).
using System;
using System.Collections.Generic;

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
	// Views by viewID, filled when a viewID is set.
	internal static readonly Dictionary<int, PhotonView> sViews = new Dictionary<int, PhotonView>();

	int mViewID;

	// PUN's numbering: viewID = owner's player ID * 1000 + a number; below 1000 is a scene view.
	public int viewID
	{
		get { return mViewID; }
		set
		{
			if (mViewID != 0 && sViews.TryGetValue(mViewID, out PhotonView old) && old == this)
			{
				sViews.Remove(mViewID);
			}
			mViewID = value;
			if (value != 0)
			{
				sViews[value] = this;
			}
		}
	}

	public PhotonPlayer owner
	{
		get { return PhotonPlayer.Find(mViewID / 1000); }
	}

	// Ours when we own it, or when it is a scene view and we are the master client.
	public bool isMine
	{
		get
		{
			int ownerId = mViewID / 1000;
			return (ownerId != 0 && ownerId == PhotonNetwork.player.ID) || (ownerId == 0 && PhotonNetwork.isMasterClient);
		}
	}

	public static PhotonView Find(int aViewID)
	{
		PhotonView view;
		return sViews.TryGetValue(aViewID, out view) && view != null ? view : null;
	}

	public void RPC(string methodName, PhotonTargets target, params object[] parameters)
	{
		PhotonNetwork.SendRpc(this, methodName, target, null, parameters);
	}

	public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters)
	{
		PhotonNetwork.SendRpc(this, methodName, PhotonTargets.Others, targetPlayer, parameters);
	}

	void OnDestroy()
	{
		viewID = 0;
	}
}
