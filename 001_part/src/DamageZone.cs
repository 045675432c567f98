/*
 * Holds a damage amount for this object, one by default.
 */
using UnityEngine;

public class DamageZone : MonoBehaviour
{
    public float Damage = 1f;
}
