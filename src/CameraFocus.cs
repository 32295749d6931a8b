using UnityEngine;

public class CameraFocus : MonoBehaviour
{
    private CameraScrolling cameraScrolling;

    private int selected = 0;
    public Transform[] targets;

    // Use this for initialization
    void Start () {
    }

    // Update is called once per frame
    void Update () {

    }

    /// <summary>
    /// Needs a CameraScrolling on this object and at least two targets. targets[1] is snapped to
    /// and made controllable, and every other target is sent false.
    /// </summary>
    void Awake () {
        // Find the camera scrolling component.
        cameraScrolling = GetComponent(typeof(CameraScrolling)) as CameraScrolling;

        // Select the second target initially.
        cameraScrolling.SetTarget(targets[1], true);

        // Make sure we tell the selected target that it's selected so it can handle input or whatever else it needs to do.
        for ( int i = 0; i < targets.Length; i++ )
            targets[i].gameObject.SendMessage("SetControllable", i == 1, SendMessageOptions.DontRequireReceiver);
    }
}
