/*
 * Implements a stationary explosive unit. It sits on a sphere of radius fCurrentOrbit at angular
 * position qAngularPos and drifts until it lands. It then explodes when a detonation timer runs
 * out, or after a delay once the player enters its detection radius. Awake prepares the squared
 * radius, the orientation and the glow; UpdateLogic sets the detection flag; FixedUpdate counts
 * down and starts the OnDestroyed coroutine once, guarded by m_bDestroyed; OnDestroyedV applies
 * the camera effect and player damage.
 */
using UnityEngine;

// --------------------------------------------------------- 
// UNITS //////////////////////////////////////////////////
public class UnitStaticExplosive : Unit
{
    public	float				m_fExplosionRadius			= 20.0f;
    public	float				m_fExplosionPower			= 20.0f;
    public	float				m_fExplosionModifier		= 3.0f;
    public	int					m_nExplosionDamage			= 10;
    public	bool				m_bIsExplosive				= true;

    public	float				m_fDetonationTimer;
    public	float				m_fDetonationRadius;
    public	bool				m_bExplosionDelayed			= false;
    public	bool				m_bIsProximity				= false;
    public	float				m_fProximityDelay			= 0.0f;
    public	float				m_fExplosionKillPlayerRadius = 0.0f;

    public	AnimationClip		m_AnimationProximity;
    public	AnimationClip		m_AnimationIdle;

    private	bool				m_bIsPlayerDetected			= false;

    public	bool				m_bFixOrientation			= false;
    private	Vector3				m_vPreviousDir2;

    public	bool				m_bRandomRotation			= false;
    public	Vector3				m_vRandomRotationMin		= new Vector3( 0.0f, 0.0f, 0.0f );
    public	Vector3				m_vRandomRotationMax		= new Vector3( 0.0f, 0.0f, 0.0f );
    private	Quaternion			m_qRotation					= Quaternion.identity;

    Quaternion					m_qOrbitRotation			= Quaternion.identity;

    private	float				m_fSqrDetonationRadius;
    private	Vector3				m_vGlowInitScale;

	// --------------------------------------------------------- 
	//
    void Start()
	{
        m_bMovable		= false;
        
        base.Start();
		// Places the unit on the orbit sphere: with identity rotation and orbit 50 it sits at (0,
		// 0, 50).
		m_transform.position = qAngularPos * ( Vector3.forward * fCurrentOrbit );
        m_bLogic	 = true;		//<- important!
        
        // The first unit to start takes a pending static powerup request, which is then cleared.
        if (SceneServer.m_RequestedPowerup)
        { 
           SetPowerup( SceneServer.m_RequestedPowerup );
           SceneServer.m_RequestedPowerup = null;
        }
        
		// World-space bounding center, recomputed after every move below.
		m_vCenter = m_transform.position + m_transform.rotation * m_vBoundingCenter;
	}
	
	// --------------------------------------------------------- 
	//
	public void Awake()
	{
		base.Awake();
		
        // Squared once so UpdateLogic can compare squared distances without a square root; a
        // radius of 5 gives 25.
        m_fSqrDetonationRadius = m_fDetonationRadius * m_fDetonationRadius;

        if ( m_bFixOrientation )
        {
		    Vector3 dir2 = MathFast.Normalize( m_transform.position );
		    // Points the unit's up axis away from the sphere center; the direction is kept so
		    // FixRotation can apply only the change.
		    m_transform.rotation = Quaternion.FromToRotation( Vector3.up, dir2 );
			m_vPreviousDir2	= dir2;
        }

		m_vGlowInitScale = m_GlowScale;
        if ( m_GlowType == Billboard_Type.Pulse_1sec )
        {
            // The pulse glow starts invisible and is scaled up from the stored size while the
            // timer runs.
            m_GlowScale = Vector3.zero;
        } 
    }
    
	// --------------------------------------------------------- 
	//
    public void Update()
	{
        base.Update();
    }

	// --------------------------------------------------------- 
	//
    void FixedUpdate()
	{
        if ( m_bLanded )
        {
            if ( m_bIsProximity && m_bIsPlayerDetected )
            {
                m_fProximityDelay -= Time.deltaTime;
                if ( m_fProximityDelay <= 0.0f && !m_bDestroyed )
                {
                    m_bDestroyed = true;
                    StartCoroutine( "OnDestroyed" );
                }
            }
            
            if ( m_bExplosionDelayed )
            {
                m_fDetonationTimer -= Time.deltaTime;
                if ( m_GlowType == Billboard_Type.Pulse_1sec )
                {
 		            // Builds a sawtooth from the timer's fraction: a timer of 2.7 gives 0.7,
 		            // doubled to 1.4, wrapped to 0.4. The glow shrinks from full size to zero
 		            // twice per second.
 		            float t = m_fDetonationTimer - Mathf.Floor(m_fDetonationTimer);
		            t *= 2.0f;
		            if ( t > 1.0f )
		                --t;

		            m_GlowScale = m_vGlowInitScale * t;
               }
                
                // m_bDestroyed keeps the coroutine from starting a second time when both
                // countdowns expire.
                if ( m_fDetonationTimer <= 0.0f  && !m_bDestroyed )
                {
                    m_bDestroyed = true;
                    StartCoroutine( "OnDestroyed" );
                }
            }
        }
        else
        {
		    base.FixedUpdate();
        }

		if ( fTargetSpeed > 0 )
		{
			if ( !m_bLanded )
			{
				// The step rotation is rebuilt from m_vSpeed only while falling; after landing,
				// the last step keeps being applied each physics step.
				float fdt = fTargetSpeed * m_fLandingModifier * Time.deltaTime;
                m_qOrbitRotation = Quaternion.Euler( -m_vSpeed.y*fdt, -m_vSpeed.x*fdt, 0 );
			}
            
			qAngularPos = m_qOrbitRotation * qAngularPos;
			m_transform.position = qAngularPos * ( Vector3.forward * fCurrentOrbit );
			m_vCenter = m_transform.position + m_transform.rotation * m_vBoundingCenter;
		}
		
		if ( m_bRandomRotation )
		{
		    m_transform.rotation *= m_qRotation;
        }
	}

	// --------------------------------------------------------- 
	//
	public override void UpdateLogic()
	{
		if (m_bLanded)
		{
            // Squared distances avoid a square root; this class never clears the detection flag
            // once it is set.
            Vector3	v	= m_transform.position - m_transformPlayer.position;
            float sqrd	= v.sqrMagnitude;
            
            if (sqrd <= m_fSqrDetonationRadius)
            {
                m_bIsPlayerDetected = true;
                if (m_AnimationProximity)
                {
	                animation.clip = m_AnimationProximity;
	                animation.Play();
				}
            }
		}
	}

	// --------------------------------------------------------- 
	//
	public override void OnLanded()
	{
		base.OnLanded();
    }

	// --------------------------------------------------------- 
	//
    public override void OnDestroyedV()
	{
		Vector3 vExplosionPos = m_transform.position;

		if ( m_bIsExplosive )
		{
			float fDistance = Vector3.Distance( vExplosionPos, m_transformPlayer.position);
			sceneServer.CamFXExplode( m_fExplosionPower, m_fExplosionModifier, fDistance );

			// A positive kill radius replaces the explosion radius for damage. With radius 20,
			// kill radius 0 and distance 15, the player takes 10 damage.
			if ( m_fExplosionKillPlayerRadius <= 0.0f )
			{
				if ( fDistance <= m_fExplosionRadius )
					pPlayer.ApplyDamage( m_nExplosionDamage );
			}
			else
			{
				if ( fDistance <= m_fExplosionKillPlayerRadius )
					pPlayer.ApplyDamage( m_nExplosionDamage );
			}
		}
	}

	public void SetAsDropped( Unit u )
	{
		// Takes the dropping unit's orbit position and lands at once, with no spawn marker and no
		// delay.
		m_bDrawSpawnMarker = false;
		m_fSpawnDelay = 0.0f;
		qAngularPos = u.GetAngularPos();
		fCurrentOrbit = u.GetCurrentOrbit();
		m_transform.position = qAngularPos * ( Vector3.forward * fCurrentOrbit );
		OnLanded();
        m_renderer.enabled = true;
	}

	private void FixRotation()
	{
        Vector3 dir2 = MathFast.Normalize( m_transform.position );
		// Applies only the rotation between the old and new radial directions, so the unit's twist
		// about its up axis is kept.
		m_transform.rotation = Quaternion.FromToRotation( m_vPreviousDir2, dir2 ) * m_transform.rotation;
		m_vPreviousDir2 = dir2;
	}

	public override void OnSpawned()
	{
		if ( m_bFixOrientation )
		{
			FixRotation();
        }
        
		if ( m_bRandomRotation )
		{
            // Random Euler angles per axis, between the min and max vectors; FixedUpdate then
            // applies this rotation every physics step.
            m_qRotation = Quaternion.Euler( Random.Range( m_vRandomRotationMin.x, m_vRandomRotationMax.x ),
											Random.Range( m_vRandomRotationMin.y, m_vRandomRotationMax.y ),
											Random.Range( m_vRandomRotationMin.z, m_vRandomRotationMax.z ) );
        }
    }
}
