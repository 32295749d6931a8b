/*
 * A surface-bound enemy unit that circles a centre at the origin. It stores its orientation as a
 * surface rotation (qAngularPos, which maps forward onto its outward direction) times a local
 * rotation it turns itself. FixedUpdate moves it along its forward axis, eases its speed toward a
 * target, applies a per-step yaw, and fires while the player is in range. UpdateLogic advances the
 * surface rotation after landing and calls MoveToPosition, which picks the target speed and turn
 * rate. UpdateLogic also computes the aim rotation that Fire applies to each weapon. A glow
 * flashes when a weapon fires and shrinks each physics step.
 */
using UnityEngine;

/// <summary>
/// Modified Raven unit
/// </summary>
public class UnitRaven2 : Unit
{
    Quaternion qMoveToAPos;
    /// <summary>
    /// Speed that fCurrentSpeed eases toward. Awake sets it to a random value, and MoveToPosition
    /// later sets it to fSpeedMin or fSpeedMax.
    /// </summary>
    float m_fTargetSpeed;
    /// <summary>
    /// MoveToPosition squares this and compares it with the squared distance to the player. Outside
    /// the min..max band the turn rate stays zero and the target speed keeps its last value.
    /// </summary>
    public float m_fTrackingAngleMin = 0.0f;
    public float m_fTrackingAngleMax = 45.0f;
    float m_fAngle = 0.0f;

    public float m_fTurnSpeed = 90.0f;

    /// <summary>
    /// UpdateLogic squares this and compares it with the squared distance to the player.
    /// </summary>
    public float m_fFireRange = 15.0f;
    /// <summary>
    /// Awake caches the cosine of this angle. At the default of 180 degrees the cosine is -1, so
    /// every direction passes the angle test.
    /// </summary>
    public float m_fFireAngle = 180.0f;
    /// <summary>
    /// Inside this distance the unit stops turning and goes at full speed.
    /// </summary>
    public float m_fMinRadius = 15.0f;
    public float m_fMaxRadius = 25.0f;

    public AnimationClip m_AnimationAttack;
    public AnimationClip m_AnimationIdle;

    /// <summary>
    /// Written by UpdateLogic and read in FixedUpdate to call FirePrimary.
    /// </summary>
    bool m_bIsInFireRange = false;
    bool m_bIsPlayerDetected = false;

    /// <summary>
    /// Aim rotation expressed relative to qAngularPos. Fire multiplies each stored weapon direction
    /// by it.
    /// </summary>
    Quaternion m_qToPlayer = Quaternion.identity;
    /// <summary>
    /// Yaw applied to m_qLocalRotation every landed physics step. MoveToPosition rebuilds it only
    /// when the turn rate changes.
    /// </summary>
    Quaternion m_qRotation = Quaternion.identity;
    bool m_bAttack = false;
    /// <summary>
    /// Turn rate in degrees per second: 0, +m_fTurnSpeed or -m_fTurnSpeed.
    /// </summary>
    float m_fCurrentRotationSpeed = 0.0f;
    float m_fCosFireAngle = 0.0f;
    /// <summary>
    /// Speed change per physics step, for example fAccel 10 with a 0.02 s step gives 0.2.
    /// </summary>
    float m_fFixedAccel = 0.0f;

    /// <summary>
    /// Glow scale restored each time a weapon fires.
    /// </summary>
    Vector3 m_vGlowInitScale;

    /// <summary>
    /// Normalized position from the previous update, used to rotate qAngularPos by the arc moved
    /// since then.
    /// </summary>
    Vector3 m_vPrevPosN;

    void Start()
    {
        m_bLogic = true;
        // Seeds the previous direction and the surface rotation from the spawn position.
        m_vPrevPosN = Vector3.Normalize(m_rigidbody.position);
        qAngularPos = Quaternion.FromToRotation(Vector3.forward, Vector3.Normalize(m_rigidbody.position));
        m_rigidbody.detectCollisions = false;
        m_bIsTrigger = false;
    }

    //On Awake, set the default rotation of the child mesh
    new public void Awake()
    {
        base.Awake();

        // Tilts the mesh 90 degrees about X; the final rotation is always qAngularPos times this
        // local rotation.
        m_qLocalRotation = Quaternion.Euler(90.0f, 0.0f, 0.0f);
        m_transform.rotation = qAngularPos * m_qLocalRotation;

        m_fCosFireAngle = Mathf.Cos(Mathf.Deg2Rad * m_fFireAngle);

        // Starts already at its target speed, so there is no initial easing.
        m_fTargetSpeed = fCurrentSpeed = UnityEngine.Random.Range(fSpeedMin, fSpeedMax);
        m_fFixedAccel = fAccel * Time.fixedDeltaTime;

        m_vGlowInitScale = m_GlowScale;
        // The glow is hidden until the first shot restores m_vGlowInitScale.
        m_GlowScale = Vector3.zero;  

        m_bIsTrigger = false;
    }

    public void FixedUpdate()
    {

        if (m_GlowType != Billboard_Type.None)
        {
            // Shrinks by 25% per physics step. From a scale of 1, the x value drops below 0.1
            // after 9 steps (0.75^9 ≈ 0.075) and the glow switches off.
            m_GlowScale *= 0.75f;
            if (m_GlowScale.x < 0.1f)
            {
                m_GlowType = Billboard_Type.None;
            }
        }

        base.FixedUpdate();

        // Before landing the surface rotation is recomputed from position every step. After
        // landing UpdateLogic advances it incrementally.
        if (!m_bLanded)
        {
            qAngularPos = Quaternion.FromToRotation(Vector3.forward, Vector3.Normalize(m_rigidbody.position));            
            m_vPrevPosN = Vector3.Normalize(m_rigidbody.position);
        }

        #region positional update
        // Velocity uses the speed from before this step's easing below.
        m_rigidbody.velocity = m_transform.forward * fCurrentSpeed * m_fLandingModifier;
        // Speed moves toward the target by one step and is clamped, for example 4.9 + 0.2 with
        // target 5 becomes 5 rather than 5.1.
        if (fCurrentSpeed < m_fTargetSpeed)
        {
            fCurrentSpeed += m_fFixedAccel;
            if (m_fTargetSpeed < fCurrentSpeed)
            {
                fCurrentSpeed = m_fTargetSpeed;
            }
        }
        else if (fCurrentSpeed > m_fTargetSpeed)
        {
            fCurrentSpeed -= m_fFixedAccel;
            if (m_fTargetSpeed > fCurrentSpeed)
            {
                fCurrentSpeed = m_fTargetSpeed;
            }
        }
        #endregion

        //for the sake of lunching and proper movement - we use a local rotation first and only assign it on top of the surface rotation
        // modify rotation offset
        if (m_bLanded && Unit.pPlayer.IsControllable())
        {
            // Accumulates the yaw into the local rotation, so turning persists between steps.
            m_qLocalRotation *= m_qRotation;

            if (m_bIsInFireRange)
            {
                FirePrimary();
            }
        }
       
        // Angular velocity is zeroed so physics adds no spin on top of the set rotation.
        m_rigidbody.rotation = qAngularPos * m_qLocalRotation;
        m_rigidbody.angularVelocity = Vector3.zero;
    }

    public override void UpdateLogic()
    {

        if (m_bLanded && Unit.pPlayer.IsControllable())
        {
            Vector3 vPosN = Vector3.Normalize(m_rigidbody.position);
            // Rotating by the arc between consecutive directions keeps the unit's heading around
            // its up axis, which recomputing FromToRotation from forward would lose.
            qAngularPos = Quaternion.FromToRotation(m_vPrevPosN, vPosN) * qAngularPos;
            m_vPrevPosN = vPosN;


            MoveToPosition(Unit.pPlayer.GetAngularPos(), Unit.m_transformPlayer.position, Unit.pPlayer.GetFireDir());

            Vector3 vDiff = m_rigidbody.position - Unit.m_transformPlayer.position;
            float fDistanceSqr = vDiff.sqrMagnitude;
            //make sure the player is within range of the unit
            if (fDistanceSqr < m_fFireRange * m_fFireRange)
            {
                // find the direction of the craft and the player so we get the dot product of those 2 and see if the player falls within the firing angle
                Vector3 vFireDir = m_rigidbody.position - Unit.m_transformPlayer.position;
                vFireDir.Normalize();
                // The rotated back axis is dotted with the direction from player to unit and
                // compared with the cached cosine.
                Vector3 vUnitDir = m_rigidbody.rotation * Vector3.back;
                float cosAngle = Vector3.Dot(vUnitDir, vFireDir);

                if (cosAngle >= m_fCosFireAngle)
                {
                    m_bIsInFireRange = true;

                    //calculate quaternion rotation so this unit can compensate for player moving and make sure that bullets hit the player
                    Quaternion qInvAngular = Quaternion.Inverse(qAngularPos);
                    Vector3 vRelativePos = Vector3.Normalize(Unit.m_transformPlayer.position - (m_rigidbody.position));
                    Vector3 vRelativePosNormalized = Vector3.Normalize(m_rigidbody.position);
                    // Forward points at the player and up points outward from the centre. The
                    // inverse surface rotation then makes the result local to qAngularPos.
                    m_qToPlayer = Quaternion.LookRotation(vRelativePos, vRelativePosNormalized);
                    m_qToPlayer = qInvAngular * m_qToPlayer;
                }
                else
                {
                    m_bIsInFireRange = false;
                }
            }
            else
            {
                m_bIsInFireRange = false;
            }


        }
    }

    /// <summary>
    /// This unit is slightly more advanced in that it deviates towards the player and has a set rotation speed
    /// </summary>
    void MoveToPosition(Quaternion qPos, Vector3 vPos, Vector3 vDir)
    {
        //check the distance first to the target
        #region ultimate range check
        Vector3 vDiff = m_rigidbody.position - vPos;
        float fDistanceSqr = vDiff.sqrMagnitude;
        //save the old rotation speed
        float prevSpeed = m_fCurrentRotationSpeed;
        // Reset on every call; it only becomes non-zero when RotateToTarget runs.
        m_fCurrentRotationSpeed = 0.0f;

        if ((fDistanceSqr <= m_fTrackingAngleMax * m_fTrackingAngleMax) &&
            (fDistanceSqr >= m_fTrackingAngleMin * m_fTrackingAngleMin))
        {
            //move straight towards player if he is within firing range
            if (fDistanceSqr >= m_fMinRadius * m_fMinRadius)
            {
                // Beyond m_fMinRadius, full speed is used only when forward is within about 11.5
                // degrees of the player (cosine 0.98). Otherwise the unit slows to minimum and
                // turns.
                qMoveToAPos = qPos;

                float cosAngle = Vector3.Dot(Vector3.Normalize(m_transform.forward), Vector3.Normalize(vPos - m_rigidbody.position));
                if (cosAngle > 0.98f)
                {
                    m_fTargetSpeed = fSpeedMax;
                    m_bAttack = true;
                }
                else
                {
                    m_bAttack = false;
                    m_fTargetSpeed = fSpeedMin;     //or throttle down
                }
            }
            else
            {
                m_bAttack = true;
                m_fTargetSpeed = fSpeedMax;
            }
            // Turns only when not lined up for an attack.
            if (!m_bAttack)
            {
                RotateToTarget(vPos);
            }
        }
        #endregion


        // calculate rotation quaternion and speed
        if (prevSpeed != m_fCurrentRotationSpeed)
        {           
            // For example, 90 degrees per second with a 0.02 s step gives 1.8 degrees of yaw per
            // step. A rate of zero gives identity.
            m_qRotation = Quaternion.Euler(0.0f, m_fCurrentRotationSpeed * Time.fixedDeltaTime, 0.0f);
        }
    }

    public override void OnLanded()
    {
        base.OnLanded();
    }

    public override void Fire()
    {
        // Index into the per-weapon arrays, which run parallel to m_Weapons.
        int iTemp = 0;
        // Becomes true if any weapon's Fire returns true.
        m_bFirePrimarySalvo = false;
        foreach (Weapon myWeapon in m_Weapons)
        {
            myWeapon.SetupUnit(this);

            Vector3 vTempDir = m_qToPlayer * m_WeaponsDir[iTemp];
            if (myWeapon.Fire(m_transform, null, vTempDir, m_WeaponsFireTime[iTemp], m_WeaponsSalvoTime[iTemp],
                              m_WeaponsDelay[iTemp], m_WeaponsSalvoRepeatNum[iTemp], m_WeaponsCurrentAngle[iTemp],
                              m_bFirePrimary, 1.0f, 1.0f, 1.0f, m_rigidbody.position))
            {
                m_bFirePrimarySalvo = true;
            }

            // Writes the weapon's timing state back so the next call resumes from it.
            m_WeaponsFireTime[iTemp] = myWeapon.GetFireTime();
            m_WeaponsSalvoTime[iTemp] = myWeapon.GetSalvoTime();
            m_WeaponsSalvoRepeatNum[iTemp] = myWeapon.SalvoRepeatNum();
            m_WeaponsCurrentAngle[iTemp] = myWeapon.GetCurrentAngle();

            // A new fire time equal to the current time triggers the glow flash.
            if (Time.time == m_WeaponsFireTime[iTemp])
            {
                m_GlowScale = m_vGlowInitScale;
                m_GlowType = Billboard_Type.Billboard;
            }

            iTemp++;
        }

        base.Fire();
    }

    void RotateToTarget(Vector3 vPos)
    {
        // Direction from the target to the unit, tested against the unit's rotated back and right
        // axes.
        Vector3 vAPos = m_rigidbody.position - vPos;
        vAPos.Normalize();
        Vector3 vUp = m_rigidbody.rotation * Vector3.back;
        Vector3 vRight = m_rigidbody.rotation * Vector3.right;

        float cosAngleUp = Vector3.Dot(vUp, vAPos);
        float cosAngleRight = Vector3.Dot(vRight, vAPos);

        // When the back component is negative the unit always turns at full rate. The side is
        // chosen by the sign of the right component.
        if (cosAngleUp < 0.0f)
        {
            if (cosAngleRight > 0.0f)
            {
                m_fCurrentRotationSpeed = -m_fTurnSpeed;
            }
            else
            {
                m_fCurrentRotationSpeed = m_fTurnSpeed;
            }
        }
        else
        {
            // A ±0.2 right-component band sets the detection flag.
            if (cosAngleRight > -0.2 && cosAngleRight < 0.2)
            {
                m_bIsPlayerDetected = true;
            }
            else
            {
                m_bIsPlayerDetected = false;
            }

            // Inside ±0.1 the turn stops; outside it the unit turns toward the side the sign
            // indicates.
            if (cosAngleRight >= 0.1f)
            {
                m_fCurrentRotationSpeed = -m_fTurnSpeed;
            }
            else if (cosAngleRight <= -0.1f)
            {
                m_fCurrentRotationSpeed = m_fTurnSpeed;
            }
            else
            {
                m_fCurrentRotationSpeed = 0.0f;
            }
        }
    }
}
