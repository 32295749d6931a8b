/*
 * Holds inspector-set effect objects for thrust and turning in each direction, plus a collision
 * volume.
 */
using UnityEngine;

public class SpecialEffects : MonoBehaviour {

public GameObject positiveThrustEffect;
public GameObject negativeThrustEffect;
public GameObject positiveTurnEffect;
public GameObject negativeTurnEffect;

public float collisionVolume = 0.01f;

}
