/*
 * An enemy unit that first glides under base physics and, once landed, moves on a sphere of radius
 * fCurrentOrbit around the origin. While landed, each physics step can pulse the glow, fire the
 * primary when the player is close, and run Fire for secondary salvos. NormalUpdate then steers
 * velocity toward m_vSpeed and eases speed. Every m_fLogicDelay seconds UpdateLogicA picks targets
 * through MoveToPosition, updates detection, fire range and aim, and snaps onto the orbit with
 * FixPosition. Detection or a timer destroys the unit, and OnDestroyedV shakes the camera and
 * damages the player by distance. Update handles the material fade and glow drawing each frame.
 */
using UnityEngine;

public class UnitSentinel : Unit
{
    Quaternion qMoveToAPos;
    float m_fTargetSpeed;
    /// <summary>
    /// Squared in Awake and used as a distance band in MoveToPosition.
    /// </summary>
    public float m_fTrackingAngleMin = 4.0f;
    public float m_fTrackingAngleMax = 15.0f;
    float m_fAngle = 0.0f;

    /// <summary>
    /// Counts down after landing when m_bExplosionDelayed is set.
    /// </summary>
    public float m_fDetonationTimer = 0.0f;
    public float m_fDetonationRadius = 0.0f;
    public bool m_bExplosionDelayed = false;

    /// <summary>
    /// With proximity on, entering the detonation radius starts the m_fProximityDelay countdown.
    /// </summary>
    public bool m_bIsProximity = false;
    public float m_fProximityDelay = 0.0f;
    public float m_fExplosionKillPlayerRadius = 0.0f;       //Used for sentinel units which have an explosion radius larger than the detonation radius. if set to 0 - will use explosion radius

    /// <summary>
    /// Fraction of m_vSpeed added to velocity each step before it is rescaled to fCurrentSpeed.
    /// </summary>
    public float m_fTurnStrength = 0.020f;
    public float m_fTurnVsSpeedModifier = 1.0f;
    public bool m_bUseTurnStrength = true;
    
    public float m_fExplosionRadius = 20.0f;
    public float m_fExplosionPower = 20.0f;
    public float m_fExplosionModifier = 3.0f;
    public int m_nExplosionDamage = 10;
    public bool m_bIsExplosive = true;

    /// <summary>
    /// When enabled, the unit moves away from a player aiming at it within m_fRetreatHalfAngle and
    /// m_fRetreatRange.
    /// </summary>
    public bool m_bUseRetreat = false;
    public float m_fRetreatHalfAngle = 15.0f;
    public float m_fRetreatRange = 15.0f;

    public AnimationClip m_AnimationProximity;
    public AnimationClip m_AnimationAttack;
    public AnimationClip m_AnimationIdle;

    public bool m_bFixOrientation = false;
    public bool m_bRandomRotation = false;
    public Vector3 m_vRandomRotationMin = new Vector3(0.0f, 0.0f, 0.0f);
    public Vector3 m_vRandomRotationMax = new Vector3(0.0f, 0.0f, 0.0f);
    bool m_bIsInFireRange = false;
  
    public float m_fFireRange = 5.0f;

    public bool m_bRotation = false;
    public Quaternion m_qRotation = Quaternion.identity;
    /// <summary>
    /// Turns per second. Start converts it to degrees per step, for example -0.75 × 360 × 0.02
    /// gives -5.4 degrees.
    /// </summary>
    public float m_fRotationSpeed = -0.75f;
    public bool m_MatchSpeed = true;
    bool m_bIsPlayerDetected = false;

    /// <summary>
    /// Previous outward direction used by FixRotation during the glide.
    /// </summary>
    Vector3 m_vPreviousDir2;

    float m_fSqrDetonationRadius = 0.0f;
    float m_fSqrTrackingAngleMin = 0.0f;
    float m_fSqrTrackingAngleMax = 0.0f;
    float m_fSqrRetreatRange = 0.0f;    
    float m_fSqrFireRange = 0.0f;
    float m_fCosRetreatHalfAngle = 0.0f;
    Vector3 m_vGlowInitScale;
    Quaternion m_qToPlayer = Quaternion.identity;


    /// <summary>
    /// Set in Start to 1/(fSpeedMax − fSpeedMin) and left at 1 when the two are equal.
    /// </summary>
    float m_fSpeedDeltaInv = 1.0f;
    void Start()
    {
        m_bLogic = true;
        
        if (fSpeedMax != fSpeedMin)
        {
            m_fSpeedDeltaInv = 1.0f / (fSpeedMax - fSpeedMin);
        }


        if (m_bRotation)
        {
            m_qRotation = Quaternion.Euler(0, m_fRotationSpeed * 360.0f * Time.fixedDeltaTime, 0);
        }
    }

    new public void Awake()
    {
        base.Awake();

        m_vGlowInitScale = m_GlowScale;

        m_rigidbody.detectCollisions = false;           //for the first sentinel glide we need to stop the rigidbody from colliding
        // With fixed orientation, physics does not rotate the body and FixRotation sets it
        // instead.
        m_rigidbody.freezeRotation = m_bFixOrientation;

        fCurrentSpeed = 0.0f;

       
        Vector3 vPos = MathFast.Normalize(m_transform.position);       //This worked pretty good actually. otherwise the aim kept going stupid as you moved current
        // Points local up outward from the centre.
        m_transform.rotation = Quaternion.FromToRotation(Vector3.up, vPos);   // this shoud work
        m_vPreviousDir2 = vPos;

        m_fSqrDetonationRadius = m_fDetonationRadius * m_fDetonationRadius;
        m_fSqrTrackingAngleMin = m_fTrackingAngleMin * m_fTrackingAngleMin;
        m_fSqrTrackingAngleMax = m_fTrackingAngleMax * m_fTrackingAngleMax;
        m_fSqrRetreatRange = m_fRetreatRange * m_fRetreatRange;
        m_fSqrFireRange = m_fFireRange * m_fFireRange;

        m_fCosRetreatHalfAngle = Mathf.Cos(Mathf.Deg2Rad * m_fRetreatHalfAngle);

        // Logic runs every 0.08 s, and FixPosition uses this interval as its easing time step.
        m_fLogicDelay = 0.08f;
        m_bMovable = false;

        //init secondary timers
        for (int i = 0; i < m_Weapons.Length; i++)
        {
            // Timers start at -999 seconds, far before any Time.time value.
            m_WeaponsFireTime[i] = -999.0f;
            m_WeaponsSalvoTime[i] = -999.0f;
        }
    }


    public void Update()
    {
        // When the fade time runs out, the previous material is restored.
        if (m_fFadeTTL > 0.0f)
        {
            m_fFadeTTL -= Time.deltaTime;
            if (m_fFadeTTL <= 0.0f)
            {
                //change material back
                m_renderer.sharedMaterial = m_matOld;
                m_fFadeTTL = 0.0f;
            }
        }


        if (m_GlowType != Billboard_Type.None)
        {
            // The glow is positioned at the body, raised along local up by m_GlowYOffset.
            Vector3 vCentertoCam = Unit.m_camera.position - m_transform.position;
            Vector3 vDir = Vector3.Normalize(vCentertoCam);
            Vector3 vPos = m_rigidbody.position;
            vPos += m_transform.up * m_GlowYOffset ;
            
            // A boosted glow (set to 5× in Fire) shrinks 10% per frame back to its initial size.
            // From 5× it reaches 1× on the 16th frame and is clamped there.
            if (m_GlowScale.x > m_vGlowInitScale.x)
            {
                m_GlowScale *= 0.9f;
                if (m_GlowScale.x < m_vGlowInitScale.x)
                {
                    m_GlowScale = m_vGlowInitScale;
                }
            }

            if (m_GlowType == Billboard_Type.Pulse_Billboard)
            {
                // The pulse size is randomized each physics step in FixedUpdate.
                DynamicMeshRenderer.instance.DrawGlow(vPos, m_GlowPulse, m_GlowMaterial, m_uvGlowStart, m_uvGlowScale, Color.white);                
            }
            else if (m_GlowType == Billboard_Type.Billboard)
            {
                DynamicMeshRenderer.instance.DrawGlow(vPos, m_GlowScale, m_GlowMaterial, m_uvGlowStart, m_uvGlowScale, Color.white);
            }
            else
            {
                //calculate look rotation and draw the glow at that point
                vCentertoCam = m_transform.up;
                 
                float dot = Vector3.Dot(vDir, vCentertoCam);
                float yAngle = 0.4f;
                if (dot > -yAngle && dot < yAngle)
                {
                    Vector3 vGlowScale = m_GlowScale;
                    if (dot < 0.0f)
                    {
                        dot = -dot;
                    }
                    // Height scale is (0.4 − |dot|) × 2.5, so dot 0 gives 1, dot 0.2 gives 0.5,
                    // and the glow vanishes at 0.4.
                    vGlowScale.y *= (yAngle - dot);
                    vGlowScale.y *= 2.5f;
                    Quaternion qRotation = Quaternion.LookRotation(vCentertoCam, vDir);
                    // Drawn two units toward the camera.
                    DynamicMeshRenderer.instance.DrawGlowY(vPos - vDir * 2.0f, qRotation, vGlowScale, m_GlowMaterial, m_uvGlowStart, m_uvGlowScale, Color.white);
                }
            }
        }
    }

    void FixPosition()
    {
        #region fix rotation towards gravity point
        Vector3 vPos = MathFast.Normalize(m_rigidbody.position);
        // The body rotates by the same arc its position moved, so it stays aligned to the surface.
        Quaternion qQuaternion = Quaternion.FromToRotation(m_vPreviousDir, vPos);
        m_vPreviousDir = vPos;

        //set the position and rotate the sucker
        m_rigidbody.position = vPos * fCurrentOrbit;
        // Position is projected back onto the sphere of radius fCurrentOrbit.
        m_rigidbody.rotation = qQuaternion * m_rigidbody.rotation;                              // this should work... maybe                
        #endregion

        Vector3 vVelocity = m_rigidbody.velocity;
        if (m_MatchSpeed)
        {
            #region adjust speed based on target speed, ignoring the gravity acceleration
            float velocity = vVelocity.magnitude;
            // Speed eases toward fTargetSpeed by fAccel per logic interval, since this runs once
            // per logic tick.
            if (velocity < fTargetSpeed)
            {
                velocity += fAccel * m_fLogicDelay;
                if (velocity > fTargetSpeed)
                {
                    velocity = fTargetSpeed;
                }
            }
            if (velocity > fTargetSpeed)
            {
                velocity -= fAccel * m_fLogicDelay;
                if (velocity < fTargetSpeed)
                {
                    velocity = fTargetSpeed;
                }
            }

            //update velocity vector
            Vector3 vFwd = MathFast.Cross(ref vPos, ref vVelocity);
            vVelocity = MathFast.Cross(ref vFwd, ref vPos);

            vVelocity = MathFast.Normalize(ref vVelocity) * velocity;
            #endregion
        }
        else
        {
            #region update velocity vector in the case there is only gravity force present
            Vector3 vFwd = MathFast.Cross(ref vPos, ref vVelocity);
            vVelocity = MathFast.Cross(ref vFwd, ref vPos);

            // The velocity is normalized, so the tangent speed becomes 1.
            vVelocity = MathFast.Normalize(ref vVelocity);
            #endregion
        }
        m_rigidbody.velocity = vVelocity;
    }

    void NormalUpdate()
    {		
		// Runs every landed physics step, steering velocity toward m_vSpeed and easing
		// fCurrentSpeed toward m_fTargetSpeed.
		float deltaTime = Time.fixedDeltaTime;
        if (m_bUseTurnStrength)
        {
            // Below 1, turning scales with how slow the unit is, and spin is tied to speed.
            if (m_fTurnVsSpeedModifier < 1.0f)
            {
                float speedModifier = 1.0f;
                if (fSpeedMax != fSpeedMin)
                {
                    // For example, min 2, max 10 and current 6 give 0.5. The spin is then -720 ×
                    // 0.743 × 0.02 ≈ -10.7 degrees per step, and the turn factor becomes 0.5 ×
                    // modifier × strength. Equal speed limits leave the factor at 1.
                    speedModifier = (fCurrentSpeed - fSpeedMin) / (fSpeedMax - fSpeedMin);
                    m_qRotation = Quaternion.Euler(0, -720.0f * (speedModifier + 0.243f) * deltaTime, 0.0f);
                    speedModifier = 1.0f - speedModifier;
                }
                if (fCurrentSpeed > fSpeedMin)
                    speedModifier *= (m_fTurnVsSpeedModifier * m_fTurnStrength);

                // The steering direction is blended in, then the result is rescaled to
                // fCurrentSpeed.
                m_rigidbody.velocity = MathFast.Normalize(m_rigidbody.velocity + m_vSpeed * speedModifier) * fCurrentSpeed;


            }
            else
            {
                m_rigidbody.velocity = MathFast.Normalize(m_rigidbody.velocity + m_vSpeed * m_fTurnStrength) * fCurrentSpeed;                
            }
        }
        else
        {
            // Without turn strength, m_vSpeed is added as a velocity change scaled by the step
            // time.
            m_rigidbody.AddForce(m_vSpeed * deltaTime, ForceMode.VelocityChange);
        }


        if (fCurrentSpeed < m_fTargetSpeed)
        {
            fCurrentSpeed += fAccel * deltaTime;
            if (m_fTargetSpeed < fCurrentSpeed)
            {
                fCurrentSpeed = m_fTargetSpeed;
            }
        }
        else if (fCurrentSpeed > m_fTargetSpeed)
        {
            fCurrentSpeed -= fAccel * deltaTime;
            if (m_fTargetSpeed > fCurrentSpeed)
            {
                fCurrentSpeed = m_fTargetSpeed;
            }
        }
    
        //handle proximity detonation
        if (m_bLanded)
        {
            // m_bIsPlayerDetected is never cleared in this class, so once started the countdown
            // continues even if the player leaves.
            if (m_bIsProximity && m_bIsPlayerDetected)
            {
                m_fProximityDelay -= deltaTime;
                if (m_fProximityDelay <= 0.0f)
                {
                    // The flag prevents starting the destroy coroutine twice when the proximity
                    // and timer triggers both expire.
                    if (!m_bDestroyed)
                    {
                        m_bDestroyed = true;
                        StartCoroutine("OnDestroyed");
                    }
                }
            }


            //handle detonation time countdown
            if (m_bExplosionDelayed)
            {
                m_fDetonationTimer -= deltaTime;
                if (m_fDetonationTimer <= 0.0f)
                {
                    if (!m_bDestroyed)
                    {
                        m_bDestroyed = true;
                        StartCoroutine("OnDestroyed");
                    }
                }
            }
        }
    }

    public void FixedUpdate()
    {
        if (!m_bLanded)
        {
            base.FixedUpdate();
            
            if (m_bFixOrientation)
            {
                FixRotation();
            }
        }
        else
        {
            if (m_GlowType == Billboard_Type.Pulse_Billboard)
            {
                // Pulse size jitters between 0.6× and 1.2× of the glow scale each step.
                m_GlowPulse = m_GlowScale * UnityEngine.Random.Range(0.6f, 1.2f);
            }

            #region fire primary (laser)
            if (m_bIsInFireRange)
            {
                FirePrimary();
            }
            #endregion

            #region fire secondary (rocket)
            // Fire keeps running while the primary flag is set or a salvo is still in progress.
            if (m_bFirePrimary || m_bFirePrimarySalvo)
            {
                Fire();   
            }
            #endregion

            NormalUpdate();
            m_vCenter = m_rigidbody.position;

            #region do baseunit update
            // Throttles logic to at most once per m_fLogicDelay, which at 0.08 s and 50 Hz is
            // roughly every fourth step.
            if (m_fPrevUpdateLogic + m_fLogicDelay <= Time.time)
            {
                m_fPrevUpdateLogic = Time.time;
                UpdateLogicA();
            }
            #endregion
    }

		// Applied every physics step, landed or not. NormalUpdate overwrites m_qRotation when
		// speed drives the spin.
		if (m_bRotation) {
			m_rigidbody.rotation = m_rigidbody.rotation * m_qRotation;
		}
    }

    void UpdateLogicA()
    {
        if (m_bLanded)
        {           
            
            // Sets m_fTargetSpeed and the steering vector m_vSpeed.
            MoveToPosition(Unit.pPlayer.GetAngularPos(), Unit.m_transformPlayer.position, Unit.pPlayer.GetFireDir());

            Vector3 vDiff = m_rigidbody.position - Unit.m_transformPlayer.position;
            float fDistanceSqr = vDiff.sqrMagnitude;
            //make sure the player is within detonation range
            if (fDistanceSqr <= m_fSqrDetonationRadius)
            {
                m_bIsPlayerDetected = true;
            }

            // In fire range, qAngularPos is recomputed from position, and the aim is built with
            // forward toward the player and up outward, then made relative to qAngularPos.
            if (fDistanceSqr < m_fSqrFireRange)
            {
                m_bIsInFireRange = true;

                //calculate quaternion rotation so this unit can compensate for player moving and make sure that bullets hit the player
                qAngularPos = Quaternion.FromToRotation(Vector3.forward, Vector3.Normalize(m_rigidbody.position));
                Quaternion qInvAngular = Quaternion.Inverse(qAngularPos);
                Vector3 vRelativePos = MathFast.Normalize(Unit.m_transformPlayer.position - (m_rigidbody.position));
                Vector3 vRelativePosNormalized = MathFast.Normalize(m_rigidbody.position);
                m_qToPlayer = Quaternion.LookRotation(vRelativePos, vRelativePosNormalized);
                m_qToPlayer = qInvAngular * m_qToPlayer;                
            }
            else
            {
                m_bIsInFireRange = false;
            }

            // Runs after the aim calculation, snapping the unit onto the orbit and fixing its
            // velocity.
            FixPosition();
        }
    }

    void MoveToPosition(Quaternion qPos, Vector3 vPos, Vector3 vDir)
    {
        //check the distance first to the target       
        #region ultimate range check
        Vector3 vDiff = m_rigidbody.position - vPos;
        float fDistanceSqr = vDiff.sqrMagnitude;
        // Outside the tracking band, and inside it unless heading within about 37 degrees of the
        // player (cosine 0.8), the unit throttles down.
        if ((fDistanceSqr <= m_fSqrTrackingAngleMax) && (fDistanceSqr >= m_fSqrTrackingAngleMin))
        {
            qMoveToAPos = qPos;

            float cosAngle = Vector3.Dot(MathFast.Normalize(m_rigidbody.velocity), MathFast.Normalize(vPos - m_rigidbody.position));
            if (cosAngle > 0.8f)
            {
                m_fTargetSpeed = fSpeedMax;
            }
            else
            {
                m_fTargetSpeed = fSpeedMin;     //or throttle down
            }
        }
        else
        {
            m_fTargetSpeed = fSpeedMin;     //or throttle down
        }
        #endregion




        // Retreat needs a fire direction of length at least 0.5 (squared 0.25) and the unit within
        // retreat range. For example, a 15 degree half angle gives a cosine threshold of about
        // 0.966 against the player-to-unit direction.
        if (m_bUseRetreat && (vDir.sqrMagnitude >= 0.25f) && (fDistanceSqr < m_fSqrRetreatRange))
        {
            //make sure player is passed tracking angle
            float cosRetreatAngle = Vector3.Dot(vDir, MathFast.Normalize(m_rigidbody.position - vPos));
            if (cosRetreatAngle > m_fCosRetreatHalfAngle)           //save performance by caching the angle first
            {
                //move AWAY from player
                m_vSpeed = -MathFast.Normalize(vPos - m_rigidbody.position) * fCurrentSpeed;
            }
            else
            {
                // move TOWARDS player
                m_vSpeed = MathFast.Normalize(vPos - m_rigidbody.position) * fCurrentSpeed;
            }

        }
        else
        {
            // move TOWARDS player
            m_vSpeed = MathFast.Normalize(vPos - m_rigidbody.position) * fCurrentSpeed;
        }
    }

    public override void OnLanded()
    {
        base.OnLanded();
    }

    public override void OnDestroyedV()
    {       
        Vector3 vPos = m_rigidbody.position;

        #region explosion effects
       
        if (m_bIsExplosive)
        {
            //calculate the position and velocity of the additional explosions
            float distance = Vector3.Distance(vPos, Unit.m_transformPlayer.position);

            // The camera effect receives the distance to the player.
            Unit.sceneServer.CamFXExplode(m_fExplosionPower, m_fExplosionModifier, distance);

            // A positive kill radius replaces the explosion radius for the damage test.
            if (m_fExplosionKillPlayerRadius <= 0.0f)
            {
                if (distance <= m_fExplosionRadius)
                {
                    Unit.pPlayer.ApplyDamage(m_nExplosionDamage);
                }
            }
            else // this is for sentinels that has explosion radiis larger than their destruction radius
            {
                if (distance <= m_fExplosionKillPlayerRadius)
                {
                    Unit.pPlayer.ApplyDamage(m_nExplosionDamage);
                }
            }
        }
        #endregion
    }

    public void SetAsDropped(Unit u)
    {	
        // change states 
        m_bDrawSpawnMarker = false;
        m_fSpawnDelay = 0;

        // Takes the dropping unit's angular position and orbit and places this unit at the
        // matching point on that orbit.
        qAngularPos = u.GetAngularPos();
        fCurrentOrbit = u.GetCurrentOrbit();

        m_rigidbody.position = qAngularPos * (Vector3.forward * fCurrentOrbit);

        // Ignores collisions with the dropping unit.
        Physics.IgnoreCollision(gameObject.collider, u.collider);

        // Starts the coroutine named OnLanded.
        StartCoroutine("OnLanded");
    }

    void FixRotation()
    {
        Vector3 vCurrentDir = MathFast.Normalize(m_transform.position);
        Quaternion qQuaternion = Quaternion.FromToRotation(m_vPreviousDir2, vCurrentDir);
        // Rotates by the arc between directions so orientation follows the surface during the
        // glide, and clears physics spin.
        m_transform.rotation = qQuaternion * m_transform.rotation;

        m_rigidbody.angularVelocity = Vector3.zero;
        //save normalized previous direction for quaternion calulation
        m_vPreviousDir2 = vCurrentDir;
    }

    public override void Fire()
    {
        // True when no salvo was running at the start of this call.
        bool bFirstFire = false;
        //this only applies for weapons that are different
        if (!m_bFirePrimarySalvo)
        {
            bFirstFire = true;
        }
        m_bFirePrimarySalvo = false;
        for (int i = 0; i < m_Weapons.Length; i++)
        {
            //0 is always the parent weapon
            float prevFireTime = m_WeaponsFireTime[i];
            // On a first fire, secondary weapons do not shoot. Their schedule is offset from
            // weapon 0's already-updated salvo time by their delay. For example, salvo 10, delay
            // 0.5 and fire rate 0.2 give salvo 10.5 and fire time 10.3.
            if (bFirstFire && i > 0)
            {
                //check to see if any of them are different
                m_WeaponsSalvoTime[i] = m_WeaponsSalvoTime[0] + m_WeaponsDelay[i];
                m_WeaponsFireTime[i] = m_WeaponsSalvoTime[0] + m_WeaponsDelay[i] - m_Weapons[i].m_FireRate;
                m_WeaponsSalvoRepeatNum[i] = 0;
            }
            else
            {
                //enter the first salvo into this so its synced with parent
                m_Weapons[i].SetupUnit(this);

                Vector3 vTempDir = m_qToPlayer * m_WeaponsDir[i];
                if (m_Weapons[i].Fire(m_transform, null, vTempDir, m_WeaponsFireTime[i],
                                      m_WeaponsSalvoTime[i], m_WeaponsDelay[i],
                                      m_WeaponsSalvoRepeatNum[i], m_WeaponsCurrentAngle[i],
                                      m_bFirePrimary, 1.0f, 1.0f, 1.0f, m_rigidbody.position))
                {
                    m_bFirePrimarySalvo = true;
                }


                m_WeaponsFireTime[i] = m_Weapons[i].GetFireTime();
                m_WeaponsSalvoTime[i] = m_Weapons[i].GetSalvoTime();
                m_WeaponsSalvoRepeatNum[i] = m_Weapons[i].SalvoRepeatNum();
                m_WeaponsCurrentAngle[i] = m_Weapons[i].GetCurrentAngle();

                // A changed fire time means the weapon fired, so the glow jumps to 5× and Update
                // shrinks it back.
                if (prevFireTime != m_WeaponsFireTime[i])
                {
                    if (m_GlowType == Billboard_Type.Pulse_Billboard || m_GlowType == Billboard_Type.Billboard)
                    {
                        m_GlowScale = m_vGlowInitScale * 5.0f;
                    }
                }
            }
        }

        base.Fire();
    }

    public override void OnSpawned()
    {
        if (m_bRandomRotation)
        {
            // Random spin on spawn, with each axis drawn from its own min..max range.
            Vector3 vTorque = new Vector3(UnityEngine.Random.Range(m_vRandomRotationMin.x, m_vRandomRotationMax.x),
                UnityEngine.Random.Range(m_vRandomRotationMin.y, m_vRandomRotationMax.y),
                UnityEngine.Random.Range(m_vRandomRotationMin.z, m_vRandomRotationMax.z));

            m_rigidbody.angularVelocity = vTorque;
        }
    }
}
