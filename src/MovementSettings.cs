using UnityEngine;

// A representation of how a GravityMen should accelerate.

// Keeping track of these numbers in a separate place helps the GravityMen motor to be used with a variety of different GravityMens.

public class MovementSettings : MonoBehaviour {
  public float maxSpeed;
  public float positiveAcceleration;
  public float negativeAcceleration;
  public float dragWhileCoasting;
  public float dragWhileBeyondMaxSpeed;
  public float dragWhileAcceleratingNormally;

  // If there is an achievable max speed we compute deceleration forces that will give smooth movement into the max speed, and smooth acceleration away from it.

  float ComputeDrag (float input, Vector3 velocity) {
    // Input within ±0.01 counts as none and gets coasting drag. With input, the drag depends on
    // whether speed exceeds maxSpeed.
    if (Mathf.Abs(input) > 0.01f) {
      if (velocity.magnitude > maxSpeed) {
        return dragWhileBeyondMaxSpeed;
      } else {
        return dragWhileAcceleratingNormally;
      }
    } else {
      return dragWhileCoasting;
    }
  }
}
