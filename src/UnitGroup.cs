using UnityEngine;

/// <summary>
/// Holds only slot positions and has no behaviour of its own.
/// </summary>
public class UnitGroup : MonoBehaviour {
	
	public Vector3[] tSlots;
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
