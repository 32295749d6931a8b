/*
 * Forwards fade requests by SendMessage to the assigned CameraFX transform, starting a five-second
 * fade-in on Start; without CameraFX nothing happens.
 */
using UnityEngine;

[AddComponentMenu("Camera-Control/CameraAnimator")]
public class CameraAnimator : MonoBehaviour {
    // CameraFX
    public Transform CameraFX;

    void Start(){
        FadeIn(5.0f);
    }

    void FadeIn(float fTime) {
       if(CameraFX)
            CameraFX.SendMessage("FadeIn", fTime);
    }

    // Fade the render output to black.
    void FadeOut(float fTime) {
        if(CameraFX)
            CameraFX.SendMessage("FadeOut", fTime);
    }
}
