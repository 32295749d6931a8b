/*
 * Fires projectiles for a player ship or a unit, using pooled trails. SetupPlayer or SetupUnit
 * binds the owner's pose, angular position, velocity and audio source. Fire is then called
 * repeatedly with timing state (last fire time, salvo start, shots fired); it copies that state
 * into fields, advances it and exposes it through GetFireTime, GetSalvoTime and SalvoRepeatNum.
 * Each shot goes through SetTrail, which builds one inactive template Trail on first use and then
 * takes a TrailLT from the shared pool. The projectile and FX roots, the pool, the FX manager and
 * a fire-rate multiplier are static and shared by every weapon.
 */
using UnityEngine;

public class Weapon : MonoBehaviour
{
    public bool				m_bRandomSpeed				= false;

    public float			m_Speed						= 1.0f;
    public float			m_SpeedMax					= 1.0f;
    public float			m_Spread					= 0.0f;
    public float			m_SpreadPos					= 0.0f;
    public bool				m_Active					= false;
    public int				m_Damage					= 2;
    
    public float			m_fBlastRadius				= 0.0f;
    public float			m_fBlastDelay				= 0.0f;
    public bool				m_bProximity				= false;
    public bool				m_bHoming					= false;

    public float			m_FireRate;
    public float			m_fSalvoLength				= 0.0f;

    public Trail_Type		m_type;
    public Fire_Type		m_typeFire					= Fire_Type.Single;
    public Transform		m_trail						= null;
    public Transform		m_fxHit						= null;
    public Transform		m_fxFire					= null;
    public Transform		m_fxTimeOut					= null;
    public Transform		m_fxIdle					= null;
    
    public float			m_TTL						= 2.0f;
    public bool				m_bAlphaFadeOut				= true;
    public bool				m_bDestroyOnColl			= true;
    public int				m_nSalvoRepeats				= 1;
    /// <summary>
    /// Starting rotation for Triangle and Radial fans; Spiral fire overwrites it each shot with the
    /// next angle, which GetCurrentAngle reads back.
    /// </summary>
    public Quaternion		m_qAngleMin;
    public Quaternion		m_qAngleStep;
    public float			m_fAngleMin					= -10.0f;
    public float			m_fAngleMax					= 10.0f;
    public float			m_fAngleStep				= 5;
    public int				m_nTrails					= 4;
    public bool				m_bPrimary					= true;
    protected static Transform m_projectiles;
    public Quaternion		qAngularPos;
    public float			fCurrentOrbit				= 0;
    public int				m_nDestroyOnColl			= 1;
    public float			m_nOnCollModifier			= 1.0f;
    public int				m_nSplits					= 1;
    public float			m_nSplitAngle				= 90.0f;

    protected static Transform m_fx						= null;
    public int				m_nOwnerID;
    public Quaternion		m_qTempRot;
    public Vector3			m_vSpeed;
    public float			m_fDestroyDelay				= 0.0f;
    public float			m_fStartRadius				= 0.0f;
    
    public AudioClip		m_audioSFXClip				= null;
    public float			m_audioSFXVolume			= 1.0f;
    public float			m_audioSFXPitch				= 1.0f;
    public float			m_audioSFXPitchDelta		= 0.0f;
    public bool				m_bSFXLoop					= false;
    
    public float			m_fxHitRate					= 0.1f;
    public float			m_fDamageMult				= 1.0f;

    public Transform		m_owner						= null;

    public Quaternion		m_qAngularSpeed;
    private bool			m_bPlayer					= false;
    public Transform		m_transform					= null;
        
    public float			m_fSpeed;

    /// <summary>
    /// Owner velocity captured at setup, zero for non-player units; it lengthens the trail scale.
    /// </summary>
    private Vector3			m_vVelocity					= Vector3.zero;
	private float			m_fSalvoTime				= 0.0f;
	private float			m_fFireTime					= 0.0f;
    private int				m_nRepeatNum				= 0;
    private AudioSource		m_audioSource				= null;
    private Trail			m_Trail						= null;
    private TrailLT			m_TrailLT					= null;
    
    public	Weapon			m_Casual					= null;
    public	Weapon			m_Normal					= null;
      
    private static 			TrailPool m_Pool			= null;
    
    public	static			FXManager m_fxManager		= null;

    // *******************************************************
	//
    private static float	m_fFireRateMod				= 1.0f;
	void Start ()
	{
		// The roots are static, so the first weapon to start finds them by absolute path and the
		// rest reuse them.
		if ( !m_projectiles )
		{
			m_projectiles = transform.Find( "/Projectiles" );
		}

		if ( !m_fx )
		{
			m_fx = transform.Find( "/FX" );
		}
		
		if ( !m_fxHit )
		{
			m_fxHit	= LevelAttributes.GetInstance().fxHit;
		}

		m_Pool = TrailPool.GetInstance();

		// Every weapon start resets these shared counters.
		TrailLT.m_nHit		= 0;
		TrailLT.m_nFired	= 0;
		
		// reset the extern fire rate modifier.
		m_fFireRateMod		= 1.0f;
	}

    public Transform GetProjectiles()
    {
		return m_projectiles;
    }

	// --------------------------------------------------------- 
	//
    public bool Fire( Transform pOwner, Transform pTarget, Vector3 vDir,
					  float fFireTime, float fSalvoTime, float fDelay, int nRepeatNum,
					  Quaternion qAngle, bool bFire, float fSpreadMult, float fDamageMult,
					  float fVolume, Vector3 vPosition )
    {
		m_fSalvoTime		= fSalvoTime;
		m_nRepeatNum		= nRepeatNum;
		m_fFireTime			= fFireTime;
		m_fDamageMult		= fDamageMult;
	    float fTime         = Time.time;

	    bool bFireContinue	= true;

		// Continue Salvo Burst if Player keep FIRING
		if ( m_fSalvoLength > 0 && fTime - m_fSalvoTime > m_fSalvoLength*m_fFireRateMod && bFire )
		{
												// Opening a new salvo backdates the fire time by one
												// period so a shot is due at once: rate 0.2 at time
												// 10 gives 9.8, and dt below is 0.
												m_fSalvoTime = fTime;
			m_fFireTime							= fTime - m_FireRate * m_fFireRateMod;
			m_nRepeatNum						= 0;
		}

		if ( m_nRepeatNum < m_nSalvoRepeats )
		{
		    // Time left until the next shot; zero or less means a shot is due.
		    float dt = m_fFireTime + m_FireRate*m_fFireRateMod - fTime;
            if ( dt <= 0 )
            {
                // A shot overdue by 0.1 s or more drops the backlog. Smaller lateness is carried
                // so the cadence holds: due at 5.00 and called at 5.03 gives dt -0.03, and the
                // next shot is due at 5.17 at rate 0.2.
                if ( dt <= -0.1f )
                {
                    dt = 0.0f;
                }

                // A looping source is restarted only once it stops, so a held loop is not cut off
                // each shot. Volume, velocity mode and the restart run whichever loop setting was
                // chosen.
                if ( m_audioSFXClip && m_audioSource && ( m_audioSource.loop == false || m_audioSource.loop && m_audioSource.isPlaying == false ) )
                {
					m_audioSource.clip = m_audioSFXClip;
					if ( m_bSFXLoop )
						m_audioSource.loop	= true;
					else
						m_audioSource.loop	= false;
						m_audioSource.volume = m_audioSFXVolume*fVolume;
						m_audioSource.velocityUpdateMode = AudioVelocityUpdateMode.Fixed;
						m_audioSource.Stop();
						m_audioSource.Play();
                }

				++m_nRepeatNum;
				
				if ( m_Spread > 0 )
				{
				    // Random roll of up to plus or minus spread*fSpreadMult degrees about the z
				    // axis.
				    m_qTempRot = Quaternion.Euler( 0, 0, Random.Range( -m_Spread * fSpreadMult, m_Spread * fSpreadMult ) );
				    vDir = m_qTempRot * vDir;
				}

                if ( m_bRandomSpeed )
                {
                    m_fSpeed = Random.Range( m_Speed, m_SpeedMax );
                }
                else
                {
                    m_fSpeed = m_Speed;
				}
				
				m_fFireTime	= fTime + dt;
		
				m_vSpeed	= vDir;

		        if ( m_typeFire == Fire_Type.Single )
		        {
				    // Direction components are used as Euler angles for the spawn rotation that
				    // the instantiating trail helpers read.
				    m_qTempRot = Quaternion.Euler( -vDir.y, vDir.x, 0 );

				    SetTrail( pOwner, vPosition );
		        }
		        else if ( m_typeFire == Fire_Type.Triangle || m_typeFire == Fire_Type.Radial )
		        {
					// The fan starts at m_qAngleMin, and each of the m_nTrails shots turns one
					// m_qAngleStep further.
					m_vSpeed	= m_qAngleMin * m_vSpeed;
				    vDir		= m_qAngleMin * vDir;
		            for ( int i = 0; i < m_nTrails; ++i )
		            {
				        m_qTempRot = Quaternion.Euler( -vDir.y, vDir.x, 0 );
				        SetTrail( pOwner, vPosition );
				        vDir	= m_qAngleStep * vDir;
				        m_vSpeed = vDir;
		            }
		        }
		        else if ( m_typeFire == Fire_Type.Spiral )
		        {
				    m_vSpeed	= qAngle * m_vSpeed;
				    vDir		= qAngle * vDir;
				    m_qTempRot	= Quaternion.Euler( -vDir.y, vDir.x, 0 );
				    SetTrail( pOwner, vPosition );
				    // Next spiral angle, exposed through GetCurrentAngle.
				    m_qAngleMin = qAngle * m_qAngleStep;
				}
			}
		}
		else
		{
		    // Once the salvo's shots are used up, firing stops when its window ends; holding fire
		    // reopens a salvo at once.
		    if ( m_fSalvoTime + m_fSalvoLength*m_fFireRateMod <= fTime )
		    {
		        bFireContinue = false;
				if ( bFire )
				{
						m_fSalvoTime = fTime;
					m_nRepeatNum = 0;
				}
		    }
		}
		
		// Also true when no shot was due on this call.
		return bFireContinue;
    }

	// --------------------------------------------------------- 
	//
	private void SetTrail( Transform pOwner, Vector3 vPosition )
	{
        if ( !m_Trail )
        {
			// Runs on first use only: a template trail is instantiated, deactivated with
			// collisions off, parented under the projectiles root and registered with the pool.
			Transform trailTransform = (Transform) Instantiate( m_trail, pOwner.transform.position, pOwner.transform.rotation );
	        m_Trail		= (Trail)trailTransform.GetComponent( typeof(Trail) );
	        trailTransform.position	= Vector3.zero;
			trailTransform.rotation	= Quaternion.identity;
	        m_Trail.gameObject.active = false;
	        m_Trail.rigidbody.detectCollisions = false;
			m_Trail.Setup( this );
			m_Trail.transform.parent = m_projectiles;
			m_TrailLT		= m_Pool.BuildTrail( m_Trail );
		}

		TrailLT t		= m_Pool.AddTrail( m_TrailLT );
		// When the pool returns null, nothing is launched for this shot.
		if ( t == null ) return;

		// World direction scaled by 20 times speed. With a unit m_vSpeed, speed 1 and owner
		// velocity 10, the vertical scale is 20 + 5 = 25.
		Vector3 vDirection		= qAngularPos * m_vSpeed * 20f * m_fSpeed;
	 
		float	fVerticalScale	= vDirection.magnitude + m_vVelocity.magnitude * 0.5f;

	    t.Setup( this, vPosition, Vector3.Normalize( vDirection ), m_bPlayer, fVerticalScale );
	}
    
	// -------------------------------------------------------- 
	//
	private void SetTrail2( Transform pOwner )
	{
        if ( !m_Trail )
        {
	        m_Trail				= (Trail)m_trail.GetComponent( typeof(Trail) );
			m_transform			= transform;
        }

		m_transform.rotation	= pOwner.rotation;
	    // Unpooled variant: each trail is instantiated and kept from colliding with its owner and
	    // every existing projectile.
	    Trail t = (Trail) Instantiate( m_Trail, pOwner.transform.position, m_qTempRot );
	    Physics.IgnoreCollision( t.collider, pOwner.collider );
        foreach ( Transform i in m_projectiles )
		    Physics.IgnoreCollision( t.collider, i.collider );

		t.m_transform.parent = m_projectiles;
        t.Setup( this );
	}

	// -------------------------------------------------------- 
	//
	private void SetTrail( Transform pOwner, int num, Quaternion qStep )
	{
        if ( !m_Trail )
        {
	        m_Trail = (Trail)m_trail.GetComponent( typeof(Trail) );
			m_transform = this.transform;
        }

		m_transform.rotation = pOwner.rotation;

	    Trail t; Trail[] a = new Trail[num];
        for( int i = 0; i < num; ++i )
        {
	        t = (Trail) Instantiate( m_Trail, pOwner.transform.position, m_qTempRot );
	        a[i] = t;
	        Physics.IgnoreCollision( t.collider, pOwner.collider );
		    foreach ( Transform child in m_projectiles )
			    Physics.IgnoreCollision( t.collider, child.collider );
	
	        t.m_transform.parent = m_projectiles;
	        t.Setup( this );
	        // m_vSpeed is turned by one qStep after each copy is set up.
	        m_vSpeed = qStep * m_vSpeed;
        }
	}

	public float GetFireTime()
	{
		return m_fFireTime;
	}

	public float GetSalvoTime()
	{
		return m_fSalvoTime;
	}

	public int SalvoRepeatNum()
	{
		return m_nRepeatNum;
	}

	public virtual void SetupPlayer( PlayerSpaceship u )
	{
		m_bPlayer				= true;
        m_transform				= transform;
        m_owner					= u.m_transform;
        // Copies the ship's rigidbody pose, velocity and angular speed, and plays its sounds
        // through the ship's audio source.
        m_transform.position	= u.m_rigidbody.position;
        m_transform.rotation	= u.m_rigidbody.rotation;
        qAngularPos				= u.GetAngularPos();
        m_vVelocity				= u.m_rigidbody.velocity;
        m_qAngularSpeed			= u.m_qAngularSpeed;
        m_audioSource			= u.audio;
	}

	public virtual void SetupUnit( Unit u )
	{
		m_bPlayer = false;
        m_transform = transform;
        m_owner = u.m_transform;
        // Units without a rigidbody take their pose from the transform.
        if ( u.m_rigidbody )
        {
            m_transform.position = u.m_rigidbody.position;
            m_transform.rotation = u.m_rigidbody.rotation;
        }
        else
        {
            m_transform.position    = u.m_transform.position;
            m_transform.rotation    = u.m_transform.rotation;
        }
        qAngularPos = u.GetAngularPos();
        m_vVelocity = Vector3.zero;
        m_audioSource = u.audio;
	}
	
	public float GetCurrentOrbit()
	{
		return fCurrentOrbit;
	}

	public Quaternion GetAngularPos()
	{
		return qAngularPos;
	}

	public Transform GetFxHit()
	{
		return m_fxHit;
	}

	public Quaternion GetCurrentAngle()
	{
		return m_qAngleMin;
	}

	public Vector3 GetVelocity()
	{
		return m_vVelocity;
	}

    public void FxHit( Vector3 vPos, Vector3 vNormal )
    {
        // m_fxHitRate is the chance per hit, so at 0.1 about one hit in ten launches the effect.
        // It is oriented along the surface normal and goes through the static FX manager, which
        // must be assigned first.
        if ( UnityEngine.Random.Range( 0.0f, 1.0f ) <= m_fxHitRate )
        {
		    Quaternion q = Quaternion.LookRotation( vNormal );
		    m_fxManager.LaunchFX( 6, vPos, q );
	    }
    }
}
