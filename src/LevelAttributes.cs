using UnityEngine;

public class LevelAttributes : MonoBehaviour {
  /** size of planet */
  public float planetRadius = 45.0f;

  /** atmosphere radius */
  public float atmosphereRadius = 60.0f;

  /** orbit radius of asteroids */
  public float orbitRadius = 25.0f;

  /** the gravitation radius for stuff to stick to the ground */
  public float spawnRadius = 100.0f;

  /** gravity affecting asteroids, overrideable per Asteroid object */
  public float gravity = 0.2f;

  /** how many asteroids spawn within 1 second */
  public float asteroidDensity = 2.0f;

  /** acceleration gained per second, so that the game gets tougher */
  public float asteroidAccel = 1.25f;

  /** the minimum random speed added to an asteroid to increase randomness in game */
  public float asteroidSpeedMin = 2.5f;

  /** the maximum random speed added to an asteroid to increase randomness in game */
  public float asteroidSpeedMax = 5.0f;

  /** speed of autoaim, rotation over 1 seconds */
  public float asteroidAutoAimSpeed = 1.15f;

  /** fx when asteroid gets hit */
  public Transform fxHit;

  /** chance of fx hit to spawn */
  public float fxHitRate = 0.1f;

  /** fx when asteroid gets destroyed */
  public Transform fxDeath;

  /** current idx into the explosion spawn FIFO */
  public int fxDeathIDX=0;

  /** sound FX */
  public AudioClip audioFX_Hit;
  public AudioClip audioFX_Explode;

  /** the marker object spawned at the spawn location right before the asteroid spawns */
  public Transform spawnMarker;
  /** the delay befor the marker is destroyed */
  public float spawnMarkerDelay=0.25f;

  public float staticObjectsBlastRadius=8.0f;
  public int staticObjectsBlastDamage=50;

  /** Whether this level has the same specified model for all units or not. Use this if you have modified a 
      collidable unit  */
  public bool overrideAllUnits=false;
  /** Model to apply to every unit, see above setting */
  public Transform changeToPrefab;

  /** asteroids autoaim */
  public Vector3 vAutoAimStrengthLeft;
  public Vector3 vAutoAimStrengthRight;

  /** the shiny sphere hovering above the ground to make the planet appear larger */
  public Transform atmosphere;

  /** the swarm particles orbiting the planet */
  public Transform planet;

  /** the main light in this level*/
  public Light flareLight;

  /** white flash */
  public Material matFlash;

  /** units in this level */
  public Material matUnits;

  /** light from the units */
  public Light unitsLight;

  /** the gui skin to be applied */
  public GUISkin guiSkin;

  /** 2D billboard flare */
  public Flare flareAsset;

  /** whether the atmosphere should get lights from the transform lights */
  public bool AtmosphereForceLights=false;

  /** the skybox of this level */
  public Material skyboxMaterial;

  static LevelAttributes instance;

  void Awake() {
    // A flare on the assigned light replaces whatever flareAsset was set; a light without one
    // keeps it.
    if (flareLight && flareLight.flare) flareAsset = flareLight.flare;

    // Enable an initial direction for the autoaim enhancer
    vAutoAimStrengthLeft = Quaternion.Euler(0,-asteroidAutoAimSpeed,0) * Vector3.forward;
    vAutoAimStrengthRight = Quaternion.Euler(0,asteroidAutoAimSpeed,0) * Vector3.forward;

    // This is a static field, so the last LevelAttributes to wake sets it for every Unit.
    Unit.m_matWhite = matFlash;

    if (skyboxMaterial) {
      RenderSettings.skybox = skyboxMaterial;
    }
  }

  public static LevelAttributes GetInstance() {
    // The lookup is cached until OnDisable clears it. FindObjectOfType sees only active objects,
    // so with none active this returns null after the warning.
    if (!instance) {
      instance = FindObjectOfType(typeof(LevelAttributes)) as LevelAttributes;
      if (!instance) Debug.LogWarning("There needs to be one active LevelAttributes script on a GameObject in your scene.");
    }

    return instance;
  }

  void OnDisable () {
    // Clearing here makes the next GetInstance search again instead of returning a disabled or
    // destroyed instance.
    instance = null;
  }

  public Transform GetFXHit() {
    // The float range includes both ends. A rate of 1 or more always returns the effect, and 0.1
    // returns it about one time in ten.
    if (Random.Range(0.0f, 1.0f)<=fxHitRate) return fxHit;
    return null;
  }

}
