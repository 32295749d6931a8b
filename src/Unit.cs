using UnityEngine;
using System.Collections;

/// <summary>
/// Random picks a random flight direction in Awake. Angle is set when SetSpeed gives an explicit
/// speed vector.
/// </summary>
public enum Orientation_Type {
	FixedAngle,
	Random,
	TowardsPlayer,
	Angle,
	WorldSpace
};

public enum Size_Type {
	NormalSize,
	BigSize
};

public enum MaterialSize_Type {
	NormalMaterial,
	BigMaterial
};

/// <summary>
/// Billboard and Y_Billboard draw at the unit. Pulse_Billboard and Pulse_1sec draw 2 units towards
/// the camera, and only Pulse_Billboard varies its scale.
/// </summary>
public enum Billboard_Type {
	None,
	Billboard,
	Pulse_Billboard,
	Y_Billboard,
	Pulse_1sec
};

/// <summary>
/// Base unit on a sphere around the origin: its position is a direction from qAngularPos times an
/// orbit radius. It spawns hidden at the spawn radius, descends to the orbit radius, then moves
/// across it.
/// </summary>
public class Unit : MonoBehaviour {
	
	public float				fSpeedMin				= 2.0f;			// minimum speed
	public float				fSpeedMax				= 5.0f; 		// maximum speed
	public float				fAccel					= 1.0f; 		// acceleration
	
	public int					iHealth					= 100;			// unit health
	public int					iScore					= 100;			// player score bonus

	public bool					bRandomizeSpawnAngle	= true;			// whether to Randomize spawn position or not	
	public float				fMaxSpawnAngle			= 90.0f; 		// maximum spawn angle
	public float				fSpeedAngle;
	public Vector3				vecSpeed				= new Vector3(0, 0, 0);	// speed vector
	
	public bool					m_bSpawnRelPlayer		= true;			// whether to spawn relative to the player
	public Quaternion			m_qLocalRotation		= Quaternion.identity;

	public Transform			m_fx;							// parent transform for spawned fx and powerups
	public bool					m_bMovable				= true;			// whether the unit is movable
	public bool					m_bDestructable			= true;			// whether the unit is destructable
	
	public float				m_fAlpha;
	public float				m_fBeta;
	
	public float				m_fLogicDelay			= 0.1f;			// delay between two logic updates
	public float				m_fPrevUpdateLogic;						// time of the previous logic update

	public Transform			m_fxDeath;						// transform for the near world unit death fx
	public float				m_fSpawnDelay			= 0;			// unit spawning delay time
	/// <summary>
	/// Negative means inactive; NormalUpdate counts it down while non-negative.
	/// </summary>
	public float				m_fBonusTimer			= -1.0f;

	public Orientation_Type		m_OrientationType		= Orientation_Type.Random;	// type of the orientation

	public bool					m_bDrawSpawnMarker		= true;			// whether to draw the spawn place
	
	public Vector3				m_vBoundingCenter		= Vector3.zero;	// transformed bounding box center
	public Vector3				m_vCenter				= Vector3.zero;	// bounding box center
	public float				m_fBoundingRadius		= 1.0f;			// bounding radius
	public float				m_fSqrBoundingRadius	= 1.0f;			// squared bounding radius
	/// <summary>
	/// 3025 is 55 squared. The value is shared by all units.
	/// </summary>
	public static float			m_fSqrClippingDistance	= 3025;			// squared clipping distance from spawn radius
	
 	public Weapon[]				m_Weapons;							// unit weapons
    public Vector3[]			m_WeaponsDir;						// weapon directions
    public Vector3[]			m_WeaponsOffset;					// weapon muzzle offsets
    public float[]				m_WeaponsDelay;						// weapon firing delays
    public float[]				m_WeaponsAngle;						// weapon firing angles
    public float[]				m_WeaponsFireTime;					// weapon firing delay time
    public float[]				m_WeaponsSalvoTime;					// weapon salvo delay time
    public int[]				m_WeaponsSalvoRepeatNum;			// weapon salvo repeat number
    public Quaternion[]			m_WeaponsCurrentAngle;				// weapon current firing angle
    
	public int					m_nUnitIdx				= - 1;			// unit index
	public Vector3				m_vAngles				= new Vector3(0, 0, 0);
	
    public bool					m_bFirePrimarySalvo		= false;		// whether to start firing a salvo
    public bool					m_bFirePrimary			= false;		// whether to start firing
    
   	public bool					m_bAllowRam				= true;			// whether the unit allows ramming the player ship
  
    protected bool				m_bLogic				= false;		// whether the unit updates its logic
    protected float				fCurrentSpeed;							// current speed of the unit
    protected float				fCurrentOrbit;							// current orbit of the unit
    protected float				fTargetSpeed;							// target speed of the unit
    protected float				fTargetOrbit;							// target orbit of the unit
    
    public bool					m_bUseDot3Light			= false;		// whether the units renderer uses the dot3 lighting system
    
	protected Quaternion		rotSpeed;								// unit roatation speed
    public Quaternion			qAngularPos;							// unit angular position
    public Vector3				m_vSpeed				= new Vector3(0, 0, 0);	// unit speed
    public int					m_nBonusScore			= 0;			// player score bonus
    public bool					m_bDestroyed			= false;		// whether the unit is destoyrd
    public bool					m_bLanded				= false;		// whether the unit is on ground
    public float				m_fDestroyDelay			= 0;			// unit destroy dleay time
    public float				m_fTTL					= 0;			// unit time to live
    public Vector3				m_vPreviousDir;							// previous direction
    
    private Powerup				m_Powerup				= null;			// unit powerup
    private static Dot3Light	scriptDot3Light;						// dot light manager
    private float				m_fGravity				= 0.0f;			// unit gravity
    
	
	public static SceneServer	sceneServer				= null;			// scene server singleton instance
	public static PlayerSpaceship pPlayer				= null;			// player singleton instance

	public static LevelAttributes levelAttributes;						// level attributes singleton instance

	public float				m_fLandingModifier;						// landing modifier
	private float				m_fLandingTime;							// landing time
	public static float			m_fLandingTimeTotal		= 1.25f;		// total landing time
	private float				m_fPreviousOrbit;						// previous orbit
	
    public bool					m_bStaticUnit			= false;		// whether the unit is static unit
    public Material				m_matOld;								// material to store the old material of the renderer during transitions
    public float				m_fFadeTTL				= 0;			// time left until the hit material is replaced
    
	public Transform			m_fxHit;								// hit fx transform
	public AudioClip			m_sfxHit;								// hit fx sound
	
    public static Material		m_matWhite;								// white material
    public Material				m_matHit				= null;			// hit material
    
    public bool					m_bIsTrigger			= false;		// whether the units collider is a trigger collider

	public Renderer				m_renderer;								// renderer component
	public SphereCollider		m_collider;								// sphere collider component
	public Rigidbody			m_rigidbody;							// rigid body component
	public Transform			m_transform;							// transform component
	
	public static Rigidbody		m_transformPlayer;						// transform of the player spaceship
    public static Transform		m_camera;								// transform of the camera
    
	public int 					m_nDeathIDX; 							// fx index for unit destruction
	
	public static FXManager		m_fxManager;							// fx manager singleton instance
	
	public Mesh					m_GlowMesh;								// glow mesh
	public Material				m_GlowMaterial;							// glow material
	public Billboard_Type		m_GlowType				= Billboard_Type.None;	// glow billboard type
	public Vector3				m_GlowScale				= Vector3.one;	// gloa scale
	public float				m_GlowYOffset			= 0.0f;			// glow y offset
	
	public Vector2				m_uvGlowStart;							// glow material uv start
	public Vector2				m_uvGlowScale;							// glow material uv scale
	[HideInInspector]
	public Vector3				m_GlowPulse;							// pulsating glow scale

	public static float			m_fGlobalScale			= 1.0f;			// global unit scale
	
	public virtual void StartV() {

    }
    
    public void Start() {
		if(m_rigidbody) {
            m_rigidbody.position = (qAngularPos *  Vector3.forward) * fCurrentOrbit;
            m_vPreviousDir = Vector3.Normalize(m_rigidbody.position);
        } else {
            m_transform.position = (qAngularPos *  Vector3.forward) * fCurrentOrbit;
            m_vPreviousDir = Vector3.Normalize(m_transform.position);
        }

		if(!sceneServer) {
			sceneServer = SceneServer.GetInstance();
		}
		
        m_fx = sceneServer.m_FX;
        // Layer 12 marks static units here, in Awake and in DetonateStaticObjects.
        if(gameObject.layer == 12) {
            m_transform.parent = sceneServer.m_StaticObjects;
        }
	}
	
	public void Awake() {
	#region Getting Useful References
        // First of all: Map components
		if(renderer) {
			m_renderer = renderer;
		}
		
		if(collider) {
            // The collider must be a SphereCollider; the cast throws otherwise.
            m_collider = ((SphereCollider)collider);
        }
        
        if(rigidbody) {
            m_rigidbody =  rigidbody;
        }

        if(transform) {
        	m_transform = transform;
        }
        
        // If the unit has no hit material -> Use the standard one
        if(m_matHit == null) {
            m_matHit = m_matWhite;
        }
        
        // Take over global unit scale
        transform.localScale *= m_fGlobalScale;

        m_bIsTrigger = false;
        m_nUnitIdx = -1;
        
        // If the scene server and/or the player are not existing yet, try obtaining them from the scene
        if(!sceneServer) {
			sceneServer = SceneServer.GetInstance();
        }
        if(!pPlayer) {
				pPlayer = sceneServer.GetPlayer();
        }

        if(!m_transformPlayer) {
			// Requires the scene server to return a player.
			m_transformPlayer = pPlayer.rigidbody;
        }
        
        // Dot3 light to set the light direction in dot3 shader programs
		if(!scriptDot3Light) {
			scriptDot3Light = Dot3Light.GetInstance();
		}

        // Level attributes to get the orbit radius
		if(!levelAttributes) {
			levelAttributes = LevelAttributes.GetInstance();
		}
		
		// Setting up orbits
		fCurrentOrbit = levelAttributes.spawnRadius;
		// The descent is interpolated from this starting orbit to fTargetOrbit.
		m_fPreviousOrbit = fCurrentOrbit;
		fTargetOrbit = levelAttributes.orbitRadius;
       
        // A zero modifier keeps the rigidbody velocity at zero until landing is underway.
        m_fLandingModifier = 0.0f;
		
		#endregion
		
		#region Setting up spawn
		
		// If fSpeedMin and fSpeedMax differ, use them to randomize speed
		if(fSpeedMax != fSpeedMin) {
            fTargetSpeed = Random.Range(fSpeedMin, fSpeedMax);
        } else {
            fTargetSpeed = fSpeedMax;
        }

        // StartV runs before the difficulty multipliers below, so health and speeds it sets are
        // still scaled.
        StartV();

		if(m_bDrawSpawnMarker) {
			// The marker delay is added on top of any delay already set.
			m_fSpawnDelay += levelAttributes.spawnMarkerDelay;
		}
		
		if(bRandomizeSpawnAngle) {
		    qAngularPos = Quaternion.Euler(Random.Range(-fMaxSpawnAngle, fMaxSpawnAngle),
                                   Random.Range(-fMaxSpawnAngle, fMaxSpawnAngle), 0);
   		}
		
		// The random offset is applied in the player's frame, so spawn positions are relative to
		// the player.
		if(m_bSpawnRelPlayer && pPlayer) {
            qAngularPos = pPlayer.GetAngularPos() * qAngularPos;
        }
        #endregion

		// Spawn in flight direction
        if(m_OrientationType == Orientation_Type.Random) {
            // Random direction in the local xy plane. If both components are near zero, Normalize
            // leaves a zero vector and the unit has no speed.
            m_vSpeed.x = Random.Range(-1.0f, 1.0f);
            m_vSpeed.y = Random.Range(-1.0f, 1.0f);
            m_vSpeed.z = 0;
            m_vSpeed.Normalize();
        }
        // Spawn towards player
        else if(m_OrientationType == Orientation_Type.TowardsPlayer) {
        	
        }

        // Awake places the unit on the unit sphere. Start runs later and scales this direction out
        // to the spawn radius.
        m_transform.position = qAngularPos * Vector3.forward;
        m_vPreviousDir = Vector3.Normalize(m_transform.position);

        // The int cast truncates: 75 health at a 0.5 multiplier becomes 37.
        iHealth = (int)(iHealth * sceneServer.GetHealthMultiplier());
        fSpeedMin *= sceneServer.GetSpeedMultiplier();
        fSpeedMax *= sceneServer.GetSpeedMultiplier();
        fTargetSpeed *= sceneServer.GetSpeedMultiplier();
        
        m_fGravity = levelAttributes.gravity;

        if(gameObject.layer == 12) {
            m_bStaticUnit = true;
            // Static units get a random orientation on all three axes.
            m_transform.rotation = Quaternion.Euler(Random.Range(0.0f, 360.0f), Random.Range(0.0f, 360.0f), Random.Range(0.0f, 360.0f));
        }
        
        // Hide the unit on start
        if(m_renderer) {
			// Hidden and without collisions until the spawn delay ends. FixedUpdate shows the
			// renderer again, but collisions return only on landing.
			m_renderer.enabled = false;
		}
		
		if(m_rigidbody) {
			m_rigidbody.detectCollisions = false;
		}
		
		// Use bounding box
        if(m_collider) {
            // Example: a uniform scale of 2 has magnitude ≈ 3.46, so a collider radius of 1 gives
            // a bounding radius of about 1.73.
            m_fBoundingRadius = m_transform.localScale.magnitude * m_collider.radius * 0.5f;
            m_fSqrBoundingRadius = m_fBoundingRadius * m_fBoundingRadius;

            m_vBoundingCenter = Vector3.Scale(m_collider.center, m_transform.localScale);
			m_vCenter = m_transform.position + (m_transform.rotation * m_vBoundingCenter);

            // Trigger colliders are removed, but the unit is still registered below and
            // m_bIsTrigger records the kind. Only units with a collider are added to the scene
            // server.
            if(m_collider.isTrigger) {
				// Destroy takes effect at the end of the frame, so m_collider is cleared now to
				// stop further use.
				Destroy(collider);
                m_collider = null;
                m_bIsTrigger = true;
            }

			sceneServer.AddUnit(this);
        }

        // Adjust weapons according to the game mode
		if(SceneServer.m_GameMode == Game_Mode.Casual) {
            // m_Weapons must not be null. Each slot is swapped for its mode variant only once; the
            // variant's own variants are not followed.
            for(int i = 0; i < m_Weapons.Length; ++i) {
                if(m_Weapons[i].m_Casual) {
                    m_Weapons[i] = m_Weapons[i].m_Casual;
                }
            }
        } else if(SceneServer.m_GameMode == Game_Mode.ArcadeNormal) {
            for(int i = 0; i < m_Weapons.Length; ++i) {
                if(m_Weapons[i].m_Normal) {
                    m_Weapons[i] = m_Weapons[i].m_Normal;
                }
            }
        }

	if(m_GlowMesh)
	{
		// Expects at least four UVs and takes the bounding box of the first four. Example:
		// (0.5,0), (1,0), (0.5,0.5), (1,0.5) give start (0.5,0) and scale (0.5,0.5).
		Vector2 uvMin = m_GlowMesh.uv[0];
		Vector2 uvMax = uvMin;
		for(int i=1; i<4; ++i)
		{
			uvMin = Vector2.Min(uvMin, m_GlowMesh.uv[i]);
			uvMax = Vector2.Max(uvMax, m_GlowMesh.uv[i]);
		}
		m_uvGlowStart = uvMin;
		m_uvGlowScale = uvMax - uvMin;
		
		m_GlowPulse = m_GlowScale;
	}
	
        // OnSpawned runs one frame later from a coroutine.
        StartCoroutine("OnSpawnedC");
    }
    
    public void Update()
    {
	// During the spawn delay neither movement nor glow runs; FixedUpdate counts the delay down.
	if(m_fSpawnDelay <= 0.0f) {
	    NormalUpdate();
	    
		// Pulsating or billboard glow
		if(m_GlowType != Billboard_Type.None)
		{
			// Compute vector from unit to camera and normalize it
			Vector3	vec = m_camera.position - m_transform.position;
			Vector3 vecNormalized = Vector3.Normalize(vec);
			
			// Add glow offset
			Vector3 vecGlow = m_transform.position;
			vecGlow += m_transform.up * m_GlowYOffset;
			
			if(m_GlowType == Billboard_Type.Pulse_Billboard)
		        {
		            // Drawn 2 units towards the camera from the glow position.
		            DynamicMeshRenderer.instance.DrawGlow(vecGlow + vecNormalized * 2.0f, m_GlowPulse, m_GlowMaterial, m_uvGlowStart, m_uvGlowScale, Color.white);
		        }
		        else if(m_GlowType == Billboard_Type.Billboard)
		        {
		            DynamicMeshRenderer.instance.DrawGlow(vecGlow, m_GlowScale, m_GlowMaterial, m_uvGlowStart, m_uvGlowScale, Color.white);
		        }
		        else if(m_GlowType == Billboard_Type.Y_Billboard)
		        {
		        	vec = m_transform.up;
		        	
		        	// Compute dot product between the two vectors
		        	// The value of the dot product gives an idea how "orthogonal" the two vectors are to each other
		        	float	dotProduct = Vector3.Dot( vecNormalized, vec );
		        	// Since cos⁻¹(0.35) ≈ 69.5°, the glow shows only while the camera lies between
		        	// about 69.5° and 110.5° from the unit's up axis.
		        	float	tolerance = 0.35f;
		        	
		        	// Only in this range the y-Billboard should be rendered, otherwise it becomes too large
		        	if( dotProduct > -tolerance && dotProduct < tolerance )
		        	{
			        	// Inside the band, the y scale ends up between 0.65 and 1.35 times
			        	// m_GlowScale.y. Example: 0.7 at a dot product of 0.3.
			        	Vector3 vecScale = m_GlowScale;
			        	
			        	// As the dot product approaches the value 1 the y-Billboard become extraordinary large
			        	// That's why we introduce a damping factor that decreases the size of the y-Billboard as the dot product approaches the value 1
			        	vecScale.y *= (1.0f - dotProduct);
			        	
			        	// Rotate that it's always up to you
		        		Quaternion rot = Quaternion.LookRotation(vec, vecNormalized);
		        		
				    	DynamicMeshRenderer.instance.DrawGlowY(vecGlow, rot, vecScale, m_GlowMaterial, m_uvGlowStart, m_uvGlowScale, Color.white);
		        	}
		        }
		        else if(m_GlowType == Billboard_Type.Pulse_1sec)
		        {
			        DynamicMeshRenderer.instance.DrawGlow(vecGlow + vecNormalized * 2.0f, m_GlowScale, m_GlowMaterial, m_uvGlowStart, m_uvGlowScale, Color.white);
		        }
		}
	}
	}
    
    public void NormalUpdate()
    {
    	// Call logic update, if logic is activated and delay has passed
        if(m_bLogic && m_fLogicDelay > 0.0f && (m_fPrevUpdateLogic + m_fLogicDelay) <= Time.time) {
            m_fPrevUpdateLogic = Time.time;

            UpdateLogic();

        }

		// If the unit is movable, calculate the current position
        if(m_bMovable) {
            if(m_rigidbody) {
            	// Setting the current flight direction
                if(!m_bLanded) {
                	// If the unit is not landed (Entering the orbit) 
                	// the forward direction should orientate to the current position
                    Vector3 axis = MathFast.Normalize(m_transform.position);
                    // While descending, the angular position follows the actual position, so
                    // m_vSpeed is applied in the frame of the current point on the sphere.
                    qAngularPos.SetFromToRotation(Vector3.forward, axis);

                    // Velocity uses fSpeedMin scaled by the landing modifier, so it is zero for
                    // the first half of the descent.
                    m_rigidbody.velocity = (qAngularPos * m_vSpeed) * m_fLandingModifier * fSpeedMin;
                }

				// Get the normalized position and keep it on the current orbit
                Vector3 pos = MathFast.Normalize(m_transform.position);
                // Each frame the rigidbody is projected back onto the current orbit, so physics
                // can only move it across the sphere.
                m_rigidbody.position = pos * fCurrentOrbit;

			// If the unit has a transform only (no rigidbody)
			// Setting the position directly
            } else {
                // Transform-only units move solely through qAngularPos.
                m_transform.position = qAngularPos * (Vector3.forward * fCurrentOrbit);
            }
        }
        
        // Update bonus timer
        if(m_fBonusTimer >= 0) {
            // Counts down only while non-negative; the initial -1 marks it inactive.
            m_fBonusTimer -= Time.deltaTime;
        }
        
        // Check if the unit is autonomously firing
        if(m_bFirePrimary || m_bFirePrimarySalvo) {
            Fire();
        }
		
        // Check if the unit is dying
        if(m_fTTL > 0) {
            m_fTTL -= Time.deltaTime;

			// Mark the unit as destroyed
            if(m_fTTL <= 0 ) {
				iHealth = 0;

                // The m_bDestroyed guard keeps OnDestroyed from starting twice.
                if(!m_bDestroyed) {
                    m_bDestroyed = true;
                    StartCoroutine("OnDestroyed");
                }
            }
        }
         
        // When the hit fade time has passed -> restore old material from hit material
        if(m_fFadeTTL > 0) {
            m_fFadeTTL -= Time.deltaTime;
            if(m_fFadeTTL <= 0) {
                m_renderer.sharedMaterial = m_matOld;
                m_fFadeTTL = 0;
            }
        }
    }
    
    public virtual void UpdateLogic() {
    }
    
    public void FixedUpdate() {
		if(m_GlowType == Billboard_Type.Pulse_Billboard)
		{
			// A new random factor, between 0.6 and 1.2 of the base scale, each physics step.
			m_GlowPulse = m_GlowScale * Random.Range(0.6f, 1.2f);
		}
        // If the spawning delay is set, decrease the time by Time.deltaTime
		if(m_fSpawnDelay > 0) {
		
			// Disable renderer until spawning delay has passed
			if(m_renderer) {
				if(m_renderer.enabled) {
					m_renderer.enabled = false;
				}
				if((m_rigidbody) && (m_rigidbody.detectCollisions)) {
					m_rigidbody.detectCollisions = false;
				}
			}
			
			m_fSpawnDelay -= Time.deltaTime;
			if(m_fSpawnDelay <= 0) {
				if(m_renderer) {
					m_renderer.enabled = true;
				}
			}
		// Unit is landing
        } else if(fCurrentOrbit > fTargetOrbit) {
			m_fLandingTime += Time.deltaTime;
			
			if(m_fLandingTime >= m_fLandingTimeTotal) {
				fCurrentOrbit = fTargetOrbit;
				m_fPreviousOrbit = fTargetOrbit;
			} else {
				// Interpolation between current orbit und target orbit
				m_fLandingModifier = m_fLandingTime / m_fLandingTimeTotal;
				// Sine ease-out from the starting orbit to the target orbit over
				// m_fLandingTimeTotal. Example: from 60 to 50, at 0.625 s of 1.25 s the modifier
				// is 0.5, sin(π/4) ≈ 0.707, so the orbit is about 60 - 7.07 = 52.93.
				fCurrentOrbit = m_fPreviousOrbit - Mathf.Sin(m_fLandingModifier * Mathf.PI * 0.5f) * (m_fPreviousOrbit - fTargetOrbit);
			}

            // Calculate landing modifier
            if(m_fLandingModifier > 0.5f) {
                m_fLandingModifier -= 0.5f;
                m_fLandingModifier *= Mathf.PI;
                m_fLandingModifier = Mathf.Sin(m_fLandingModifier);
            } else {
                m_fLandingModifier = 0;
            }

            // Notify all listeners, that the unit is landed
            if(fCurrentOrbit <= fTargetOrbit) {
                m_fLandingModifier = 1;
                m_fPreviousOrbit = fTargetOrbit;
                fCurrentOrbit = fTargetOrbit;
                StartCoroutine("OnLandedC");
            }

            // Fixing the unit position
            if(!m_bMovable) {
                if(m_rigidbody) {
                    m_rigidbody.position = (qAngularPos * Vector3.forward) * fCurrentOrbit;
                } else {
                    m_transform.position = (qAngularPos * Vector3.forward) * fCurrentOrbit;
                }
            }
            
            // Apply untransformed bounding box center to transformed bounding box center
            if(m_rigidbody) {
                m_vCenter = m_rigidbody.position + m_rigidbody.rotation * m_vBoundingCenter;
            } else {
                m_vCenter = m_transform.position + m_transform.rotation * m_vBoundingCenter;
            }

        } else if(m_bMovable) {
            if(m_rigidbody) {
				m_vCenter = m_rigidbody.position + (m_rigidbody.rotation * m_vBoundingCenter);
            } else {
				m_vCenter = m_transform.position + (m_transform.rotation * m_vBoundingCenter);
            }
        }
    }

    // Called once the unit is spawned and landed
    public virtual void OnLanded() {
        if(m_rigidbody) {
            // Collisions stay off from Awake until landing.
            m_rigidbody.detectCollisions = true;
        }
        
        m_bLanded = true;
    }
    
    private IEnumerator OnLandedC() {
        // Waiting a frame means OnLanded runs from the coroutine, not inside FixedUpdate.
        yield return 0;
        OnLanded();
        yield return 0 ;
    }
    
	public virtual void OnSpawned() {

    }
    
    private IEnumerator OnSpawnedC() {
        yield return 0;
        OnSpawned();
        yield return 0;
    }
    
    /// <summary>
    /// Setting health to zero or below destroys the unit at once.
    /// </summary>
    public void SetHealth(int h) {
        iHealth = h;
        CheckDestroyed();
    }
    
    // Applying unit damage
    public void ApplyDamage(int damage) {
        // Apply damage:
        // only do so if the unit is destructable and has the ability to show its hit material for a while
        if(m_bDestructable && m_renderer) {
            iHealth -= damage;

            // Captured only once, so hits during the flash never store the hit material as the one
            // to restore.
            if(!m_matOld) {
                m_matOld = m_renderer.sharedMaterial;
            }

            // Each hit restarts the 0.1 s flash. NormalUpdate restores m_matOld when it runs out.
            m_fFadeTTL = 0.1f;

            // The hit sound plays only when the flash is not already showing, so rapid hits within
            // 0.1 s play one sound.
            if(m_renderer.sharedMaterial != m_matHit) {
            	
				if(audio) {
					if(m_sfxHit) {
						audio.clip = m_sfxHit;
					} else {
						audio.clip = levelAttributes.audioFX_Hit;
					}
                	audio.volume = 1.0f;
                	audio.Play();
				} else if(m_sfxHit) {
					AudioSource.PlayClipAtPoint(m_sfxHit, m_transform.position, 1.0f);
				} else {
					AudioSource.PlayClipAtPoint(levelAttributes.audioFX_Hit, m_transform.position, 1.0f);
				}

				
            }
			
            m_renderer.sharedMaterial = m_matHit;
            
            CheckDestroyed();
        }
    }
    
    public void ApplyNukeDamage(int damage) {
		// Only reaches units that also allow ramming. It clears the destroy delay, so the powerup
		// and removal do not wait.
		if(m_bDestructable && m_bAllowRam) {
            m_fDestroyDelay = 0;
            iHealth -= damage;
            CheckDestroyed();
        }
    }
    
    private void CheckDestroyed() {
        if(iHealth <= 0 ) {
            if(!m_bDestroyed) {
            	// If the unit is not allowed to ram the player ship, check for ship indestructability, before destroying the unit
                if(!m_bAllowRam) {
                    if(pPlayer.IsControllable()) {
                        pPlayer.SetIndestructible(true);
                    } else {
                        // Otherwise the unit is kept alive at 1 health, so the next damage runs
                        // this check again.
                        iHealth = 1;
                        return;
                    }
                }

                m_bDestroyed = true;
                StartCoroutine("OnDestroyed");
				sceneServer.DestroyedUnitsCounter();
				sceneServer.AddScore(iScore, m_vCenter);
            }
        }
    }
    
    // Called when the unit is destroyed
    public IEnumerator OnDestroyed() {
		// The effect and removal from the scene server happen at once. The powerup spawn and the
		// object's destruction wait for m_fDestroyDelay.
		m_fxManager.LaunchFX(m_nDeathIDX, m_vCenter, Quaternion.identity);

		sceneServer.RemoveUnit(this);

		yield return new WaitForSeconds(m_fDestroyDelay);

		// Spawn powerup, if available
        if(m_Powerup) {
			Powerup pwp = Instantiate(m_Powerup, m_vCenter, Quaternion.identity) as Powerup;
			
			pwp.m_transform.position = m_vCenter;
			// Powerups are parented under the FX transform, not this unit, so destroying the unit
			// leaves them in place.
			pwp.m_transform.parent = m_fx;
        }
		
		OnDestroyedV();

		// Start reparented static units under m_StaticObjects, so only the other units report to
		// their parent.
		if(!m_bStaticUnit) {
			m_transform.parent.SendMessage("DecUnits", SendMessageOptions.DontRequireReceiver);
		}
		
		yield return 0;
		// The object is destroyed one frame after OnDestroyedV.
		Destroy(gameObject);
		yield return 0;
    }
    
    // This method is called by the "OnDestroyed" method and is used by following objects
    public virtual void OnDestroyedV() {

    }
    
    public void FirePrimary() {
        m_bFirePrimary = true;
    }

    /// <summary>
    /// Only the single-shot flag is cleared. While m_bFirePrimarySalvo is set, Fire is called every
    /// frame.
    /// </summary>
    public virtual void Fire() {
        m_bFirePrimary = false;
    }
    
    public float GetCurrentOrbit() {
        return fCurrentOrbit;
    }
    
    public Quaternion GetAngularPos() {
        return qAngularPos;
    }
    
    public void SetAngularPos(Quaternion qPos) {
        qAngularPos = qPos;
        transform.position = qAngularPos * Vector3.forward;
        // m_vPreviousDir is the unit direction, taken before scaling to the orbit.
        m_vPreviousDir = transform.position;
        transform.position *= fCurrentOrbit;
    }
    
    // Called to initiate angular position
    public void InitAngularPos(Quaternion qPos) {
        qAngularPos = qPos;
        transform.position = qAngularPos * Vector3.forward;
        m_vPreviousDir = transform.position;
        // Unlike SetAngularPos, this places the unit at the spawn radius, not the current orbit.
        transform.position *= LevelAttributes.GetInstance().spawnRadius;
    }

    // Update the units angular position
    public void UpdateAngularPos(Quaternion qPos) {
        qAngularPos = qPos;
        transform.position = qAngularPos * Vector3.forward;
        m_vPreviousDir = transform.position;
        transform.position *= fCurrentOrbit;
    }

    // Called to show the units spawn marker at it's spawn position
    public void ShowSpawnMarker() {
        if(m_bDrawSpawnMarker) {
            // The marker is placed at the orbit radius, where the unit will land, not at the spawn
            // radius.
            Vector3 pos = qAngularPos * (Vector3.forward * levelAttributes.orbitRadius);

			m_fxManager.LaunchFX(7, pos, qAngularPos);

            // Shown at most once per unit.
            m_bDrawSpawnMarker = false;
        }
    }
    
    public virtual bool IsMovable() {
        return m_bMovable;
    }
    
    public virtual bool IsDestructable() {
        return m_bDestructable;
    }

    // Set the units tranform parent
    public void SetParent(Transform p) {
        m_transform.parent = p;
    }

    // Set the units position
    public void SetPosition(Vector3 pos) {
        if(m_rigidbody) {
            m_rigidbody.position = pos;
        } else {
            m_transform.position = pos;
        }
    }

    // Set unit flight speed, considering the scene server speed multiplier
    public void SetMinMaxSpeed(float fMin, float fMax) {
        fSpeedMin = fMin * sceneServer.GetSpeedMultiplier();
        fSpeedMax = fMax * sceneServer.GetSpeedMultiplier();
        fTargetSpeed = Random.Range(fSpeedMin, fSpeedMax);
    }

    // Set unit flight speed in a vector2, considering the scene server speed multiplier
    public void SetMinMaxSpeed(Vector2 speed) {
        fSpeedMin = speed.x * sceneServer.GetSpeedMultiplier();
        fSpeedMax = speed.y * sceneServer.GetSpeedMultiplier();
        fTargetSpeed = Random.Range(fSpeedMin, fSpeedMax);
    }

    // Set the units powerup
    public void SetPowerup(Powerup pwp) {
        m_Powerup = pwp;
    }
    
    // Get the units powerup
	public Powerup GetPowerup() {
        return m_Powerup;
    }
    
    // Setting the speed vector
    public void SetSpeed(Vector3 vSpeed)
    {
       	// An explicit speed vector switches the orientation type to Angle.
       	m_OrientationType = Orientation_Type.Angle;
        m_vSpeed = vSpeed;
    }

    // Force the unit to destroy itself
    public virtual void OnTrailEnter(TrailLT t) {
        // Goes through CheckDestroyed, so score is awarded as for any other kill.
        t.Destroy();
        iHealth = 0;
        CheckDestroyed();
    }

    public virtual void OnPlayerEnter(PlayerSpaceship p) {
		// Units that may not be rammed make the player's collider solid instead of dealing damage.
		if(m_bAllowRam) {
            p.ApplyDamage(10);
            // ApplyDamage only takes effect for destructable units with a renderer.
            ApplyDamage(100);
			CheckDestroyed();
        } else {
            p.m_collider.isTrigger = false;
        }
    }

    // Damaging static objects within the blast radius
    private void DetonateStaticObjects() {
    	Vector3 vPosition = m_transform.position;
    	Vector3 vDistance = Vector3.zero;
    	Unit pUnit;

		float	fDistance = 0;

		float	fBlastRadius = levelAttributes.staticObjectsBlastRadius;
		// Falloff is linear in squared distance, not in distance. Example: with radius 10 and
		// damage 100, an object 5 units away gets (100 - 25) / 100 = 0.75, so 75 damage. The int
		// cast truncates.
		float	fBlastRadiusDistance = fBlastRadius * fBlastRadius;
		int		nBlastDamage = levelAttributes.staticObjectsBlastDamage;

		// Only scene slots below m_nUnitLast are scanned. Empty slots and units not on layer 12
		// are skipped.
		for(int i = 0; i < sceneServer.m_nUnitLast; ++i) {
			pUnit = sceneServer.m_sceneUnits[i];

			if((pUnit) && (pUnit.gameObject.layer == 12)) {
				vDistance = pUnit.transform.position - vPosition;
				fDistance = vDistance.sqrMagnitude;

				if(fDistance <= fBlastRadiusDistance) {
					fDistance = (fBlastRadiusDistance - fDistance) / fBlastRadiusDistance;
                	fDistance = Mathf.Clamp(fDistance, 0, 1.0f);

					int nDamage = (int)(nBlastDamage * fDistance);
					
                    pUnit.ApplyDamage(nDamage);
				}
			}
		}
    }

    // Whether the unit is a static unit
    public bool IsStatic() {
        return m_bStaticUnit;
    }
    
    public virtual void Build() {

    }
}
