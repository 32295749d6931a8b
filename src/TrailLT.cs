/*
 * TrailLTparams holds settings shared by one kind of bullet, and TrailLT is a pooled bullet that
 * is not a Unity component, so its Start, FixedUpdate and Render run only when its owner calls
 * them. m_params must be set before any Setup overload, which places the bullet from a weapon or
 * from a parent bullet that split. Each FixedUpdate moves it by a per-step displacement rebuilt
 * tangent to a sphere about the origin, refreshes its billboard, spends TTL and, every few steps,
 * tests overlap against scene units for player bullets or against the player otherwise.
 */
using UnityEngine;

/// <summary>
/// Bullets read this through m_params at setup and at every billboard refresh, so changes here also
/// affect live bullets.
/// </summary>
public class TrailLTparams
{
	public float m_fMass; // mass in kg
	public float m_fDrag; // in percent
	public float m_fRadius; // in world space units
	public float m_fDamage; 
	public float m_fExplosionRadius; 
	public float m_fExplosionPower;
	public float m_fExplosionDamage;
	public Vector3 m_vScale;
	public Billboard_Type m_typeBillboard;
	public Weapon m_weapon;
	public Trail m_trailPrefab;
	
	public Color m_colBase;
	
	public Mesh m_mesh;
	public Material m_material;
	public TrailLT m_template;
	
	// UV mapping to define Texture tile.
	public Mesh m_GlowMesh;
	public Vector3 m_vScaleGlow;
	public Vector2 m_uvGlowStart;
	public Vector2 m_uvGlowScale;
	/// <summary>
	/// The normal pair is used while the bullet is drawn stretched along its path, the glow pair
	/// while it is seen head-on.
	/// </summary>
	public Vector2 m_uvNormalStart;
	public Vector2 m_uvNormalScale;
	
	
}
public class TrailLT {
	
	// script variables
	public Quaternion m_qAngularPos; // position of bullet in device space
	public Quaternion m_qAngularSpeed; // angular speed of bullet in device space
	public Quaternion m_qRotation; // orientation in world space
	public Vector3 m_vPosition; // position in world space
	public Vector3 m_vDir; // current movement direction in word space
	public Vector3 m_vScale; // transformation scale in world space
	public float m_TTL; // time to live
	public float m_fDamage;
	public int m_nCollision; // collision counter for multy collision weapons
	public bool m_bPlayerOwner; // player fired object
	public Transform m_owner;
	public int m_nIDX; // index in pool
    public TrailLTparams m_params;
	
	
	public static TrailPool m_Pool; // pointer to pool.
    public static Transform m_Camera;
	public static int m_nFired;
	public static int m_nHit;
	/// <summary>
	/// Collision stride: 0 for player bullets tests every step, 3 for others tests every fourth
	/// step.
	/// </summary>
	public int m_nStepCol;
	public int m_nStepCurrent;
	public float m_fSize;// bullet size for calculations in world units
	public bool m_bDestroyed;
	private Matrix4x4 m_mtxBase;// weapon matrix base
	private Vector3 m_vTmpUp; //defines aim
	/// <summary>
	/// Displacement per fixed step, already scaled by the timestep, not a velocity.
	/// </summary>
	public Vector3 m_vSpeed; 
	/// <summary>
	/// Fixed at setup; crossing it with the current up gives the forward tangent each step.
	/// </summary>
	public Vector3 m_vRight; 
	public Vector3 m_vUp; // defines negative rotation
	public float m_fSpeed; //save speed because of billboards.
	public bool m_bRender = true;
	public bool m_bPosChanged ;
	public Unit m_lastTouch ;
	public float m_fFlashTime; // 0 to 1
	public float m_fFlashStep;
	
	public Mesh m_meshRender;
	public Vector2 m_uvStart;
	public Vector2 m_uvScale;
	
	public float m_fScaleModifier = 1.0f;
	// object pointers
	public static SceneServer sceneServer;
	public static PlayerSpaceship playerSpaceship;
	
	public void Start()
	{
		m_bDestroyed = false;
		m_nCollision = 0;
		m_bRender = true;
		
		m_vTmpUp = Vector3.zero; // alway update orientaton
	}
	// rendering bullets by calling this method
	public void Render(float fDeltaTime)
	{
		if(m_bDestroyed) return;
		
		// With fade out, width is base times TTL times 10: 1x at 0.1 s, half at 0.05 s, and 0 at
		// the end.
		if(m_TTL <= 0.1f)
		{
			if(m_params.m_weapon.m_bAlphaFadeOut) // if render fade out
			{
				m_vScale.x = m_params.m_vScale.x * m_TTL * 10;
				if(m_vScale.x < 0) m_vScale.x = 0;
			}
			DynamicMeshRenderer.instance.DrawTrail(m_vPosition,m_qRotation,m_vScale, m_uvStart, m_uvScale); // 100 us
			// A bullet reaching zero TTL is still drawn this frame before it is marked destroyed.
			if(m_TTL <= 0)
			{
				Destroy(); // free from pool
			}
		}
		else
		{
		DynamicMeshRenderer.instance.DrawTrail(m_vPosition,m_qRotation,m_vScale, m_uvStart, m_uvScale); // 100 us
		
		}

	}
	
	/// <summary>
	/// The start point is the given position carried one fixed step along the weapon's velocity.
	/// m_vUp comes from that point, and m_vRight from m_vUp and the speed. The bullet then advances
	/// one step, orients itself and jumps 10 to 20 more steps ahead.
	/// </summary>
	public void Setup( Weapon w, Vector3 vPos, Vector3 vSpeed, bool bPlayer, float fSpeed)
	{
		if(bPlayer)
		{
			m_bPlayerOwner = true;
			m_nStepCol = 0;
			m_nFired ++;
		}
		else
		{
			m_nStepCol = 3;
			m_bPlayerOwner = false;
		}
		
		m_owner = w.m_owner;
        m_TTL = w.m_TTL;
        m_fDamage = w.m_Damage * w.m_fDamageMult;
		m_qAngularPos = w.GetAngularPos();
		
		m_fSpeed = fSpeed;
		m_vSpeed = vSpeed ;
		m_vScale = m_params.m_vScale;
		
		// m_vDir holds the previous point, so UpdateBillboard measures the step just taken.
		m_vDir = m_vPosition = vPos + w.GetVelocity() * Time.fixedDeltaTime; ;
		
		MathFast.Normalize(ref m_vPosition, out m_vUp);
		m_vRight =  MathFast.Cross(ref m_vUp, ref m_vSpeed);
		
		m_vPosition += m_vSpeed* Time.fixedDeltaTime; ;
		m_bPosChanged = true;

		UpdateBillboard();
		
		m_bPosChanged = true;
		// Staggers bullets: with a 0.02 s fixed step the extra offset is 0.2 to 0.4 times vSpeed.
		m_vPosition += m_vSpeed* UnityEngine.Random.Range(10.0f,20.0f) * Time.fixedDeltaTime ;
 	}
	
	/// <summary>
	/// Orbit radius used by the quaternion-based Setup overloads, shared by all bullets.
	/// </summary>
	public static float m_fOrbit = 0;
	public void Setup( Weapon w, Vector3 vPos, Quaternion qSpeed, bool bPlayer)
	{
		if(bPlayer)
		{
			m_bPlayerOwner = true;
			m_nStepCol = 0;
			m_nFired ++;
		}
		else
		{
			m_nStepCol = 3;
			m_bPlayerOwner = false;
		}
		
		m_owner = w.m_owner;
        m_TTL = w.m_TTL;
        m_fDamage = w.m_Damage * w.m_fDamageMult;
		m_qAngularSpeed = qSpeed;
		m_qAngularPos = w.GetAngularPos();
		
		// A point on the orbit and the point one angular step later; the billboard is built from
		// the move between them.
		m_vDir = m_vPosition = m_qAngularPos * (Vector3.forward * m_fOrbit);
		
		m_vScale = m_params.m_vScale;
		Quaternion qPos = (m_qAngularPos * m_qAngularSpeed);
		Vector3 vPreviousDir = m_vDir = m_vPosition ;
		m_vPosition =  qPos * (Vector3.forward * m_fOrbit);
		
		UpdateBillboard();
		// Puts back the start point that UpdateBillboard replaced with the current one.
		m_vDir = vPreviousDir;
 	}
	
	public void Setup( TrailLT t, Quaternion qChangeRot,bool bPlayer)
	{
		m_bPlayerOwner = bPlayer;
		
		m_nStepCol = t.m_nStepCol;
		m_nStepCurrent = t.m_nStepCurrent;
		 	
		m_owner = t.m_owner;
		m_TTL = t.m_TTL ; 
        m_fDamage = t.m_fDamage;
		// The parent's angular speed is turned by qChangeRot, so the split leaves at an angle from
		// the same angular position.
		m_qAngularSpeed = qChangeRot * t.m_qAngularSpeed;
		m_qAngularPos = t.m_qAngularPos;
		
		m_vDir = m_vPosition = m_qAngularPos * (Vector3.forward * m_fOrbit);
		
		m_vScale = m_params.m_vScale * 0.7f;
		Quaternion qPos = (m_qAngularPos * m_qAngularSpeed);
		Vector3 vPreviousDir = m_vDir = m_vPosition ;
		m_vPosition =  qPos * (Vector3.forward * m_fOrbit);
		UpdateBillboard();
		m_vDir = vPreviousDir;
	}
	/// <summary>
	/// Copies the parent's collision count and stride phase, so the split keeps its hit budget and
	/// its check timing.
	/// </summary>
	public void Setup( TrailLT t, Vector3 vPos, Vector3 vSpeed, bool bPlayer, float fSpeed)
	{
		m_bPlayerOwner = bPlayer;
		
		m_nStepCol = t.m_nStepCol;
		m_nStepCurrent = t.m_nStepCurrent;
		
		m_owner = t.m_owner;
        m_TTL = t.m_TTL;
        m_fDamage = t.m_fDamage;
		m_nCollision = t.m_nCollision;
		
		m_fSpeed = fSpeed;
		m_vSpeed = vSpeed;
		
		m_vDir = m_vPosition = vPos;
		
		MathFast.Normalize(ref m_vPosition, out m_vUp);
		MathFast.Normalize(ref m_vSpeed, out m_vSpeed);
		m_vRight =  MathFast.Cross(ref m_vUp, ref m_vSpeed);
	
		// Moves half a speed vector before orienting and another half after, so the split starts
		// away from the parent's point.
		m_vPosition += m_vSpeed * 0.5f;
		m_bPosChanged = true;
		
		UpdateBillboard();
		
		m_bPosChanged = true;
		m_vPosition += m_vSpeed* 0.5f;
	}
	
	public void FixedUpdate(float fTimeStep)
	{
		// A bullet already at zero TTL is marked destroyed before it moves.
		if(m_TTL <= 0)
        {
			Destroy();return;
        }
		
		m_vPosition += m_vSpeed; // for billboard correctness
		m_vUp = Vector3.Normalize(m_vPosition);
		// Rebuilt from right and the new up so the direction stays tangent as the bullet travels
		// round the origin; m_fSpeed times the step sets its length.
		m_vSpeed = MathFast.Cross(ref m_vRight, ref m_vUp) * m_fSpeed * fTimeStep;
		
		UpdateBillboard();

        m_TTL -= fTimeStep;
		
		// With stride 3 the counter climbs 0, 1, 2, 3; the test runs when it reaches 3, and the
		// counter then resets.
		if(m_nStepCurrent >= m_nStepCol)
		{
			m_nStepCurrent = 0;
			if(m_bPlayerOwner)
			{
				CheckPlayerTrailWithUnits();
			}
			else
			{
				CheckCollisionWithPlayer();
			}
		}
		else
		{
			m_nStepCurrent++;
		}
		// Drag is used as a fraction per step: 0.02 turns speed 100 into 98, then 96.04.
		m_fSpeed -= (m_fSpeed * m_params.m_fDrag);
	}
	
	private void CheckUnitTrailWithUnits()
	{
		Unit u ;
		Vector3 vDist;
		float vSqrDist;
		float fBoundRad;
		for (int i = 0; i < sceneServer.m_nUnitLast; i++)  
    	{
			u = sceneServer.m_sceneUnits[i];
			if( u )
			{
				vDist = u.m_vCenter - m_vPosition;
				vSqrDist = vDist.sqrMagnitude;
				fBoundRad = u.m_fBoundingRadius + m_fSize;
				fBoundRad *= fBoundRad;
				if( (vSqrDist <= fBoundRad)&&(u.transform != m_owner))
				{
					if(u.m_bIsTrigger) // ignore collision but handle its own effect
					{
						u.OnTrailEnter(this);
					}
					else
					{
						OnCollisionEnter(u);
						Destroy(); // destructor ...
					}
					
					break;
				}
			}
		}
	}
	/// <summary>
	/// Handles only the first unit whose bounding sphere overlaps, skipping empty slots and the
	/// unit last touched.
	/// </summary>
	private void CheckPlayerTrailWithUnits()
	{
		Unit u;
		Vector3 vDist;
		float vSqrDist;
		float fBoundRad;
		for (int i = 0; i < sceneServer.m_nUnitLast; i++)  
    	{
			u = sceneServer.m_sceneUnits[i];
			// Without m_lastTouch, a piercing bullet still inside a unit would hit it again on the
			// next test.
			if((u)&&(m_lastTouch != u))
			{	
				vDist = u.m_vCenter - m_vPosition;
				vSqrDist = vDist.sqrMagnitude;
				fBoundRad = u.m_fBoundingRadius + m_fSize;
				// Compared squared to avoid a square root: a radius of 2 and a size of 0.5 hit
				// within squared distance 6.25.
				fBoundRad *= fBoundRad;
				if( vSqrDist <= fBoundRad)
				{
					m_lastTouch = u;
					
					if(u.m_bIsTrigger) // ignore collision but handle its own effect
					{
						// remove half damage
						sceneServer.UpdateMultiplier(m_fDamage * 0.5f, 1);
						u.OnTrailEnter(this);
					}
					else
					{
						// The second argument is the share of TTL left, so 1.5 of a prefab TTL of
						// 2 gives 0.75.
						sceneServer.UpdateMultiplier(m_fDamage, m_TTL / m_params.m_trailPrefab.m_TTL);
						OnCollisionEnter(u);
						Destroy(); // destructor ...
					}
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// A single sphere test against the player; damage is truncated to an int.
	/// </summary>
	private void CheckCollisionWithPlayer()
	{ 
		Vector3 vDist = playerSpaceship.m_vCenter - m_vPosition;
		float vSqrDist = vDist.sqrMagnitude;
		float fBoundRad = playerSpaceship.m_fBoundingRadius + m_fSize;
		fBoundRad *= fBoundRad;
		if( vSqrDist <= fBoundRad)
		{
			playerSpaceship.ApplyDamage((int)m_fDamage);
			Destroy();
		}
	
	}
	
	/// <summary>
	/// Picks how to draw the bullet. When the travel and view directions differ enough, it is a
	/// streak along its path; within about 26 degrees of parallel either way, it is a glow facing
	/// the camera.
	/// </summary>
	void UpdateBillboard()
	{
		Vector3 vTmpNormal = m_Camera.position - m_vPosition;
		m_vTmpUp = Vector3.Normalize(vTmpNormal);
		
		Vector3 vDirNormalized = m_vPosition - m_vDir;
		vDirNormalized = Vector3.Normalize(vDirNormalized);
		
		float fDotTmp = Vector3.Dot(m_vTmpUp, vDirNormalized);
		float CONST_FDOT_NORMAL = 0.9f;
		// For example, a dot of 0.95 means looking almost along the path, so the glow branch is
		// taken.
		if( (fDotTmp < CONST_FDOT_NORMAL) && (fDotTmp > -CONST_FDOT_NORMAL) )
		{
			m_qRotation = Quaternion.LookRotation(vDirNormalized,m_vTmpUp);
			m_vScale = m_params.m_vScale * m_fScaleModifier; 
			
			m_uvStart = m_params.m_uvNormalStart;
			m_uvScale = m_params.m_uvNormalScale;
			// Storing the current point makes the next call measure only the next step.
			m_vDir = m_vPosition ;
		}
		else
		{
			m_qRotation = Quaternion.LookRotation(m_Camera.right, m_vTmpUp);
			m_vScale = m_params.m_vScaleGlow * m_fScaleModifier; 
			m_vDir = m_vPosition;
			m_uvStart = m_params.m_uvGlowStart;
			m_uvScale = m_params.m_uvGlowScale;
		}
	}
	void OnRenderObject()
	{
		
	}
	
	public void Destroy()
	{
		m_TTL = 0.0f;
		m_bDestroyed = true;
	}
	/// <summary>
	/// Only shortens the life: TTL 1.2 with a delay of 0.3 becomes 0.3, while a delay of 2 leaves
	/// 1.2.
	/// </summary>
	public void Destroy(float TTL)
	{
		if(TTL < m_TTL)
		{
			m_TTL = TTL;
		}
	}
	/// <summary>
	/// Damage always reaches the unit. Only player bullets count hits, show the hit effect and may
	/// pierce or split; other bullets end at once.
	/// </summary>
	void OnCollisionEnter(Unit col)
    {
        col.ApplyDamage( (int)m_fDamage );
		if(m_bPlayerOwner)
		{
			m_nHit ++;
			Weapon w = m_params.m_weapon;
			{
        		m_params.m_weapon.FxHit(m_vPosition, m_vPosition - col.m_vCenter);
				m_nCollision++;
				if (m_nCollision >= w.m_nDestroyOnColl)
				{
		            Destroy(w.m_fDestroyDelay);
				}
				else
				{
					m_fDamage *= w.m_nOnCollModifier;
					m_vScale *= w.m_nOnCollModifier;
					// UpdateBillboard rebuilds m_vScale from the params each step, so this factor
					// is what keeps the size change.
					m_fScaleModifier *= w.m_nOnCollModifier;
					if (w.m_nSplits > 1)
	           		{
		                
						MathFast.Normalize(ref m_vPosition, out m_vTmpUp);
						Vector3 vNormalized = MathFast.Normalize(m_vPosition - col.m_vCenter);
						// Speed is mirrored off the normal from the unit's center to the bullet,
						// so splits head away from the unit.
						m_vSpeed = Vector3.Reflect(m_vSpeed,vNormalized);
		                for (int i = 0; i < w.m_nSplits; i++)
		                {
		                    float fSplitRatio = UnityEngine.Random.Range(0f, w.m_nSplitAngle) - w.m_nSplitAngle / 2f;
		                    // Each split turns about the radial up by an angle spread evenly
		                    // around zero, from -15 to 15 degrees for a 30 degree split angle.
		                    Quaternion qChangeRot = Quaternion.AngleAxis(fSplitRatio, m_vTmpUp);
							Vector3 vSplitSpeed = qChangeRot * m_vSpeed;
							TrailLT t = m_Pool.AddTrail(m_params.m_template);
							// An empty result ends splitting early, and the original is still
							// destroyed below.
							if (t == null) break;
							t.Setup(this, m_vPosition, vSplitSpeed, m_bPlayerOwner, m_fSpeed);
							t.m_lastTouch = m_lastTouch; // save hit unit, so no m_lastTouch will hit the same unit
		                }
		                Destroy();
		            }
				}
			}
			
		}
		else
		{
			Destroy();
		}
    }
}
