/*
 * Pairs an audio clip with a volume multiplier that defaults to 1.
 */
using UnityEngine;

public class CollisionSoundEffect : MonoBehaviour
{
	public AudioClip audioClip;
	public float volumeModifier = 1.0f;
}
