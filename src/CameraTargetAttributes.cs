using UnityEngine;

/// <summary>
/// Optional overrides. CameraScrolling looks these up on its current target and uses defaults when
/// the component is absent.
/// </summary>
public class CameraTargetAttributes : MonoBehaviour {
  // The amount of height the cameraScrolling should have when focussed on this target.
  public float heightOffset = 0.0f;

  // The distance multiplier for how far away the cameraScrolling should be when focussed on this target.
  public float distanceModifier = 1.0f;

  // The look ahead factor for velocity.  The algorithm is complicated, but in most cases, using something like 0.5 will yield a nice result.
  public float velocityLookAhead = 0.15f;

  // The maximum amount of look ahead the cameraScrolling can apply.

  public Vector2 maxLookAhead = new Vector2(3f, 3f);
}
