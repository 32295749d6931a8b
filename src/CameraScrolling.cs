/*
 * Drives the main camera to orbit a target around the world origin, with a field-of-view fade-in,
 * Perlin camera shake and an optional two-camera stereo mode. Start calls ResetZoom and then
 * FadeIn. Update animates the field of view, hands control to the player ship when the fade ends,
 * and adds shake. FixedUpdate calls MoveCamera, which restores the stored position m_vPosition,
 * eases toward the goal from GetGoalPosition, saves the result and repositions the eye cameras.
 * SetupStereo must run after Awake has found the child cameras. It must also run before
 * UpdateStereo, because it computes the eye half distance and toe-in rotations that UpdateStereo
 * uses.
 */
using System;
using UnityEngine;
using System.Collections;

public class CameraScrolling : MonoBehaviour {
  /// <summary>
  /// Extra distance past the target along the ray from the world origin, so the camera sits outside
  /// the target looking back in.
  /// </summary>
  public float distance = 15.0f;
  /// <summary>
  /// Seconds the fade-in takes to go from FovStart to the target field of view; zero or less skips
  /// the fade.
  /// </summary>
  public float FovChangeTime = 2.0f;

  public float FovStart;

  private Transform target;
  private PlayerSpaceship spaceship;

  private RigidbodyInterpolation savedInterpolationSetting;

  /** The FX script called autmatically on specific events */
  public CameraFX m_CameraFX;

  private float ShakeCamTimeTotal;
  public float m_fTransformModifier = 0.7f;
  public float m_fRotationModifier = 0.4f;

  /// <summary>
  /// Seconds of shake left; shake runs only while this is above zero.
  /// </summary>
  private float ShakeCamTTL = 0.0f;
  private float ShakeCamAmplitude = 1.0f;
  private float ShakeCamSpeed = 1.0f;
  private float m_fFovChangeStart = 0.0f;
  private float m_fFovTarget=0.0f;

  private float m_fFovStart=0.0f;

  /// <summary>
  /// True while the fade-in runs; MoveCamera then snaps to the goal instead of easing toward it.
  /// </summary>
  private bool m_bFovChange=true;

  private Perlin2 m_Perlin;

  /// <summary>
  /// Camera position kept without shake; MoveCamera starts every fixed step from here, so offsets
  /// that Update adds are thrown away rather than built up.
  /// </summary>
  private Vector3 m_vPosition;

  int m_oldCullingMask=0;

  private StereoCam			m_LeftCamera=null;
  private StereoCam			m_RightCamera=null;

  public float				m_fEyeDistance = 2.0f;
  private float				m_fEyeHalfDistance;

  public Color m_AmbientLightColor;
  public Material			m_anaglyphMaterial;

  /// <summary>
  /// Distance ahead at which the two eye view directions cross.
  /// </summary>
  public float				m_fStereoDepth = 50.0f;

  Quaternion				m_qRotateLeftCamera;
  Quaternion				m_qRotateRightCamera;

  public bool				m_bCrossCameras=true;
  public bool				m_bDoubleRed=true;

  public bool				m_bStereo=true;

  Rect						rectFull;

  public Shader				m_shaderGrilli3D=null;

  /** The shader being used to draw red cyan anaglyph 3D */
  public Shader				m_shaderAnaglyphRedCyan=null;
  /** The shader being used to draw magenta green anaglyph 3D */
  public Shader				m_shaderAnaglyphGreenMagenta=null;

  /** The texture for Grilli3D */
  public Texture2D			m_GrilliTexture=null;

  Rect						rectMedium;
  Rect						rectSmall;

  Camera						cameraBloom=null;
  BloomFX					m_bloomFX=null;

  /** If this is selected then fade-in doesn't happen */
  public bool				m_IgnoreFade=false;

  private SceneServer		sceneServer;

  private bool				targetLock;

  public RenderTexture		renderTexture;
  private GUITexture		guiLeft;
  private Texture2D			texLeftCamera;
  private RenderTexture		renderTextureTemp;

  /// <summary>
  /// TTL and total start equal, so the shake strength fTTL/total starts at 1 and falls linearly to
  /// 0; a new call restarts the shake at full strength.
  /// </summary>
  public void  ShakeCamera(float fTime, float fAmplitude, float fSpeed) {
    ShakeCamTimeTotal = ShakeCamTTL = fTime;
    ShakeCamAmplitude = fAmplitude;
    ShakeCamSpeed = fSpeed;
  }

  public void Flash(float fTime) {
    m_CameraFX.Flash(fTime);
  }

  public void Flash(float fTime, float fMaxVal) {
    m_CameraFX.Flash(fTime, fMaxVal);
  }

  public void Flash(float fTime, Color col) {
    m_CameraFX.Flash(fTime, col);
  }
  public void Flash(float fTime, float fMaxVal, Color col) {
    m_CameraFX.Flash(fTime, fMaxVal, col);
  }

  IEnumerator  GrabFrame() {
    // Wait for graphics rendering
    yield return 0;
  }

  // called after a camera finished rendering the scene.
  void OnPostRender() {
    // In stereo mode this camera culls every layer (see SetupStereo), so the screen image comes
    // only from this blit of the eye textures through the anaglyph material.
    if (m_bStereo) {
      Graphics.Blit(null, null, m_anaglyphMaterial);

    } else if (m_bloomFX && m_bloomFX.active) {
      m_bloomFX.active = false;
    }
  }

  public void ResetZoom() {
    if (m_IgnoreFade==true) {
      m_fFovStart = m_fFovTarget = camera.fieldOfView ;
      return;
    }

    // Worked example: with the default zoom 100, fZoom = 100 - 20 = 80, and an aspect value of 1.5
    // gives 80 - 22.5 = 57.5 degrees; zoom 0 gives 100 before the aspect term.
    float fZoom = Mathf.Clamp(PlayerPrefs.GetFloat("optionCameraZoom", 100.0f), 0.0f, 100.0f);
    fZoom = 100.0f - 20.0f*fZoom*0.01f;
    m_fFovStart = m_fFovTarget = fZoom - Device.m_instance.GetAspect()*15.0f;

    camera.fieldOfView = m_fFovTarget;
    if (m_LeftCamera) {
	  m_LeftCamera.GetComponent<Camera>().fieldOfView = m_fFovTarget;
	  m_RightCamera.GetComponent<Camera>().fieldOfView = m_fFovTarget;
    }

  }

  void Start() {
    if (cameraBloom) m_bloomFX = (BloomFX)cameraBloom.GetComponent(typeof(BloomFX));

    // Must come before FadeIn, which compares FovStart against the target field of view set here.
    ResetZoom();

    FadeIn();

    if (!spaceship)
      spaceship = FindObjectOfType(typeof(PlayerSpaceship)) as PlayerSpaceship;
  }

  public void FadeIn() {
    // The fade runs only when the start field of view differs from the target and the duration is
    // positive; otherwise no FOV animation happens.
    if (FovStart!=m_fFovTarget && FovChangeTime>0.0f) {
      m_fFovChangeStart = Time.time;
      camera.fieldOfView = FovStart;
      if (cameraBloom) cameraBloom.fieldOfView = FovStart;
      m_bFovChange = true;

    } else {
      m_bFovChange = false;
    }

    // Resets the stored position so the next MoveCamera starts from where the camera is now.
    m_vPosition = transform.position;

  }

  void Update() {
    // Do not update when time is 0
    if (Time.deltaTime <= 0) return;

    if (m_bFovChange==true) {
      if (m_fFovChangeStart+FovChangeTime>Time.time) {
        float fTimeDelta;

        fTimeDelta = (Time.time-m_fFovChangeStart)/FovChangeTime;

        // Ease-out curve: at fTimeDelta 0.5, sin(pi/4) is about 0.707, so the field of view is
        // already about 71% of the way to the target.
        float f = Mathf.Sin( Mathf.Lerp(0.0f, Mathf.PI/2.0f, fTimeDelta) );

        camera.fieldOfView = Mathf.Lerp(FovStart, m_fFovTarget, f);

      } else {

        // The player ship is made controllable only once the fade has finished.
        if (!spaceship)
          spaceship = FindObjectOfType(typeof(PlayerSpaceship)) as PlayerSpaceship;
        if (spaceship) spaceship.SetControllable(true);

        m_bFovChange = false;
        camera.fieldOfView = m_fFovTarget;
      }

    }

    // The eye cameras copy the main field of view each frame so both eyes match it.
    if (m_LeftCamera) {
      m_LeftCamera.GetComponent<Camera>().fieldOfView = camera.fieldOfView;
      m_RightCamera.GetComponent<Camera>().fieldOfView = camera.fieldOfView;
    }

    if (cameraBloom) cameraBloom.fieldOfView = camera.fieldOfView;

    if (ShakeCamTTL > 0.0f) {
      // calculate shake scalar
      float fScalar = ShakeCamTTL/ShakeCamTimeTotal;

      // Each axis samples the noise at a different rate, so the axes move out of step; the input
      // also shrinks with the shake strength, which slows the wobble as it fades.
      float fOffsetX = Time.time*ShakeCamSpeed*0.1365143f*fScalar;
      float fOffsetY = Time.time*ShakeCamSpeed*1.21688f*fScalar;
      float fOffsetZ = Time.time*ShakeCamSpeed*2.5564f*fScalar;

      Vector3 p = new Vector3(m_Perlin.Noise(fOffsetX),
                              m_Perlin.Noise(fOffsetY),
                              m_Perlin.Noise(fOffsetZ));

      // The offset shrinks linearly with the remaining time, up to ShakeCamAmplitude at the start.
      transform.position += p*ShakeCamAmplitude*fScalar;

      ShakeCamTTL -= Time.deltaTime;
    }
  }
  // Awake is only called once when the script instance is being loaded.
  void Awake () {
	RenderSettings.ambientLight = m_AmbientLightColor;

    sceneServer = SceneServer.GetInstance();

    Transform trans;

    // Children are looked up by these exact names; a missing child leaves its field null.
    trans = transform.Find("Bloom Camera");
    if (trans) {
      cameraBloom = trans.GetComponent<Camera>();
    }

    trans = transform.Find("Left Camera");
    if (trans) m_LeftCamera = (StereoCam) trans.gameObject.GetComponent(typeof(StereoCam));
    trans = transform.Find("Right Camera");
    if (trans) m_RightCamera = (StereoCam) trans.gameObject.GetComponent(typeof(StereoCam));

    float fViewDistance = 45.0f;

    // The changed array is assigned back in full, because editing the returned array alone does
    // not change the camera; layers 0, 8, 11, 12 and 20 are culled beyond 45 units.
    float[] layerDist = camera.layerCullDistances;
    layerDist[0] = fViewDistance;
    layerDist[8] = fViewDistance;
    layerDist[11] = fViewDistance;
    layerDist[12] = fViewDistance;
    layerDist[20] = fViewDistance;
    camera.layerCullDistances = layerDist;

    rectFull = new Rect(0.0f, 0.0f,480.0f,320.0f);
    rectMedium = new Rect(351.0f, 0.0f,128.0f,128.0f);
    rectSmall = new Rect(0.0f, 0.0f,8.0f,8.0f);

    // Kept so that turning stereo off can restore the normal layer mask.
    m_oldCullingMask = camera.cullingMask;

    if (m_Perlin == null) m_Perlin = new Perlin2();

  }

  public void SetupStereo() {
    // Example: eye distance 2 and depth 50 put the right eye at x=1, looking along (-1,0,50),
    // about 1.15 degrees inward; the left eye mirrors this.
    m_fEyeHalfDistance = m_fEyeDistance/2.0f;

    Vector3 cameraCross = Vector3.zero ;
    Vector3 crossvector = Vector3.zero ;
    crossvector.z = m_fStereoDepth;

    cameraCross.x = m_fEyeHalfDistance;
    Vector3 displacementDirection = crossvector - cameraCross;
    m_qRotateRightCamera = Quaternion.LookRotation( Vector3.Normalize(displacementDirection) );

    cameraCross.x = -m_fEyeHalfDistance;
    displacementDirection = crossvector - cameraCross;
    m_qRotateLeftCamera = Quaternion.LookRotation( Vector3.Normalize(displacementDirection) );

    // Mono: the eye cameras are switched off, the main camera renders its layers again and clears
    // only depth.
    if (!m_bStereo) {
      sceneServer.SetGlobalLOD(200);
	  (m_LeftCamera.GetComponent<Camera>()).enabled = false;
	  (m_RightCamera.GetComponent<Camera>()).enabled = false;
      m_LeftCamera.gameObject.active = false;
      m_RightCamera.gameObject.active = false;

      camera.cullingMask = m_oldCullingMask;
      camera.clearFlags = CameraClearFlags.Depth;

    } else {
      m_LeftCamera.gameObject.active = true;
      m_RightCamera.gameObject.active = true;
	  (m_LeftCamera.GetComponent<Camera>()).enabled = true;
	  (m_RightCamera.GetComponent<Camera>()).enabled = true;

      // Stereo: the main camera renders and clears nothing; OnPostRender builds the image from the
      // two eye textures.
      camera.cullingMask = 0;
      camera.clearFlags = CameraClearFlags.Nothing;

      // Mode 2 selects the Grilli3D shader; otherwise stereoscopy 2 selects green/magenta, and any
      // other value, including an unset preference read as 0, selects red/cyan.
      int n3DMode = PlayerPrefs.GetInt("option3Dmode");
      if (n3DMode==2) {
        m_anaglyphMaterial.shader = m_shaderGrilli3D;
      } else {
        int nStereoscopy = PlayerPrefs.GetInt("optionStereoscopy");

        if (nStereoscopy==2) {
          m_anaglyphMaterial.shader = m_shaderAnaglyphGreenMagenta;
        } else {
          m_anaglyphMaterial.shader = m_shaderAnaglyphRedCyan;
        }
      }

      m_anaglyphMaterial.SetTexture("_LeftTex", m_LeftCamera.m_renderTexture);
      m_anaglyphMaterial.SetTexture("_RightTex", m_RightCamera.m_renderTexture);
      m_anaglyphMaterial.SetTexture("_GrilliTex", m_GrilliTexture);

      // Each texture is sampled over the full width and three quarters of its height.
      m_anaglyphMaterial.SetTextureScale("_LeftTex", new Vector2(1.0f,0.75f ) );
      m_anaglyphMaterial.SetTextureScale("_RightTex", new Vector2(1.0f,0.75f) );
      m_anaglyphMaterial.SetTextureScale("_GrilliTex", new Vector2(1.0f,0.75f) );

      Shader.SetGlobalFloat("_ScreenWidth", Screen.width/2.0f);
    }
  }

  public void EnableStereo(bool bEnable) {
    // Setup has to run before UpdateStereo so the new eye offsets and rotations are used right
    // away.
    m_bStereo = bEnable;
    SetupStereo();
    UpdateStereo();
  }

  Vector3 GetGoalPosition() {
    if (!target) {
      return transform.position;
    }

    // The heightOffset, distanceModifier, velocityLookAhead and maxLookAhead values may be altered by CameraTargetAttributes contained on the target, if present.
    float heightOffset = 0f;
    float distanceModifier = 1f;
    float velocityLookAhead = 0f;
    Vector2 maxLookAhead = new Vector2();

    // Now we look for overrides from CameraTargetAttributes.
    CameraTargetAttributes attributes = target.GetComponent(typeof(CameraTargetAttributes)) as CameraTargetAttributes;
    if (attributes) {
      heightOffset = attributes.heightOffset;
      distanceModifier = attributes.distanceModifier;
      velocityLookAhead = attributes.velocityLookAhead;
      maxLookAhead = attributes.maxLookAhead;
    }

    // Pushes the goal outward from the origin through the target, e.g. a target at (0,0,45) with
    // distance 15 gives (0,0,60); a target at the origin gives a zero direction, so the goal is
    // the target itself.
    Vector3 forwardLookAhead = target.position + (distance*Vector3.Normalize( target.transform.position ) );

    return forwardLookAhead;
  }

  // This method will "cut" to an entirely new position.  The "snap" argument is optional, and defaults to FALSE.

  public void SetTarget(Transform newTarget, bool snap) {
    if (target) {
      Rigidbody rigidbody = target.GetComponent(typeof(Rigidbody)) as Rigidbody;
    }

    target = newTarget;

    if (target) {
      Rigidbody rigidbody = target.GetComponent(typeof(Rigidbody)) as Rigidbody;
      if (rigidbody) {
      }
    }

    // Without snap, the camera reaches the new target through the easing in MoveCamera over later
    // fixed steps.
    if (snap) {
      transform.position = GetGoalPosition();
    }
  }

  // This method will simply initiate a smooth transition to the specified target, and call it a day.

  void SetTarget(Transform newTarget) {
    SetTarget(newTarget, false);
  }

  Transform GetTarget() {
    return target;
  }

  void LateUpdate(){
  }

//	How often updates occur does not matter, the camera will look the same. Fewer updates may cause choppiness, though.

  void FixedUpdate() {
    MoveCamera();
  }

  void MoveCamera() {

    // Step one:  figure out where we want the camera to be.
    Vector3 cameraPosition = GetGoalPosition();
    transform.position = m_vPosition;

    if (m_bFovChange==true) {
      transform.position = cameraPosition;
      // Skips the look rotation at the origin, where the direction to look along would be zero.
      if (transform.position.magnitude>0.0f) {
        if (!spaceship) spaceship = FindObjectOfType(typeof(PlayerSpaceship)) as PlayerSpaceship;
        if (spaceship) transform.rotation = Quaternion.LookRotation( -Vector3.Normalize(transform.position), spaceship.GetUp() );
      }
    } else {
      if (spaceship) {
        float fBoost = spaceship.GetBoost();
        if (fBoost>0.0f) {
          // Vector3.Slerp eases along an arc around the origin; boost raises the step, e.g. 0.7 +
          // 2*0.07 = 0.84 of the way per fixed step.
          transform.position = Vector3.Slerp( transform.position, cameraPosition, m_fTransformModifier+(fBoost*0.07f) );

          if (!spaceship) spaceship = FindObjectOfType(typeof(PlayerSpaceship)) as PlayerSpaceship;
          Quaternion cameraRotation = Quaternion.LookRotation( -Vector3.Normalize(transform.position), spaceship.GetUp() );

          transform.rotation = Quaternion.Slerp(transform.rotation, cameraRotation, m_fRotationModifier+(fBoost*0.07f) );

        } else {
          transform.position = Vector3.Slerp( transform.position, cameraPosition, m_fTransformModifier );

          if (!spaceship) spaceship = FindObjectOfType(typeof(PlayerSpaceship)) as PlayerSpaceship;
          Quaternion cameraRotation = Quaternion.LookRotation( -Vector3.Normalize(transform.position), spaceship.GetUp() );

          transform.rotation = Quaternion.Slerp(transform.rotation, cameraRotation, m_fRotationModifier );

        }

        // Speed is scaled so that at m_fSpeedMax v is 0.1, widening the target field of view by 2
        // degrees; the camera closes 2% of the gap per step.
        float v = spaceship.m_rigidbody.velocity.magnitude*0.1f/spaceship.m_fSpeedMax;
        m_fFovTarget = m_fFovStart + v*20;

        camera.fieldOfView = Mathf.Lerp(camera.fieldOfView, m_fFovTarget, 0.02f );

      }

    }

    m_vPosition = transform.position;
    UpdateStereo();
  }

  public void UpdateStereo() {
    if (m_bStereo==true) {
      Vector3 posCamera = transform.position;

      // Eyes sit half the eye distance to each side along the camera's right axis.
      m_LeftCamera.m_transform.position = posCamera - transform.right*m_fEyeHalfDistance;
      m_RightCamera.m_transform.position = posCamera + transform.right*m_fEyeHalfDistance;

      if (m_bCrossCameras==true) {
        // The toe-in rotations from SetupStereo are applied relative to the main camera, so both
        // eyes aim at the crossing point in front of it.
        m_LeftCamera.m_transform.rotation = transform.rotation*m_qRotateLeftCamera ;
        m_RightCamera.m_transform.rotation = transform.rotation*m_qRotateRightCamera ;
      } else {
        m_LeftCamera.m_transform.rotation = transform.rotation;
        m_RightCamera.m_transform.rotation = transform.rotation;
      }

    }

  }

  public void StereoCamClearFlags(CameraClearFlags flags) {
    // Only the left eye camera's clear flags change here.
    m_LeftCamera.GetComponent<Camera>().clearFlags = flags;
  }

  public bool IsFadeIn() {
    return m_bFovChange;
  }

}
