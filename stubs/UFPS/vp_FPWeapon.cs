// Stand-in for UFPS's vp_FPWeapon: one weapon of the player, a child object of the camera, named
// "<id><name>" (e.g. "1AssaultRifle", "25KnifeKabar", "31Grenades"). Its rounds are kept here; a clip
// of ClipType (an inventory item of vp_FPWeaponHandler) refills it.
using System.Collections.Generic;
using UnityEngine;

public class vp_FPWeapon : MonoBehaviour
{
	public GameObject WeaponModel;
	public List<Object> AnimationAmbient = new List<Object>();
	// Rounds loaded, and how many a clip holds (0: the weapon uses no rounds, e.g. a knife).
	public int AmmoCount;
	public int MaxAmmo;
	public string ClipType = "AmmoClip";
}
