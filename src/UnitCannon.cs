/*
 * Controls a ground turret that turns toward the player and fires when roughly lined up.
 * UpdateLogic, switched on once the unit lands, checks the distance and sets a target yaw speed
 * through RotateToTarget. FixedUpdate eases the actual yaw speed toward that target, applies it to
 * the local rotation and fires while the player is in range and lined up. Fire updates each
 * weapon's timers and briefly enlarges a glow that FixedUpdate then shrinks away.
 */
using UnityEngine;

public class UnitCannon : Unit
{
    private enum TURN_TYPE
    {
        TURN_NONE = 0,
        TURN_LEFT,
        TURN_RIGHT
    }

    /// <summary>
    /// Yaw speed in degrees per second; the turret actually turns at 1.3 times this.
    /// </summary>
    public float m_fRotationSpeed = 20;
    /// <summary>
    /// How much the yaw speed changes per second while it eases toward the target.
    /// </summary>
    public float m_fRotationAccel = 5;

    private bool bMoveTo = false;
    private float m_fCurrentRotationSpeed;
    private float m_fTargetRotationSpeed;
    private Quaternion qMoveToAPos;
    private Quaternion m_qRotation;
    private TURN_TYPE m_turn;
    private bool m_bInRange = false;
    private bool m_bTargetted = false;
    private Vector3 m_vGlowInitScale;

    private float m_fDistance = 9999.0f;
    public float m_fTrackingAngle = 180.0f, m_fRangeAngle = 10.0f;
    private float dot;
    private float dotR;

    public void Awake()
    {
        m_bMovable = false;
        m_turn = TURN_TYPE.TURN_NONE;
        m_qLocalRotation = Quaternion.Euler(90, 0, 0); // rotate towards Z and then on deep
        m_qLocalRotation *= Quaternion.Euler(0, 180, 0);
        m_fCurrentRotationSpeed = m_fTargetRotationSpeed = 0.0f;
        m_qRotation = Quaternion.identity;
        base.Awake();
        //glow
        m_vGlowInitScale = m_GlowScale;
        // The glow starts hidden, and Fire shows it at 1.5 times the saved initial scale.
        m_GlowScale = Vector3.zero;
    }

    public void Update()
    {
        base.Update();
    }

    public void FixedUpdate(){
        //glow
        if (m_GlowType != Billboard_Type.None)
        {
            // The glow shrinks by 10% each physics step and switches off once x drops below 0.1,
            // so a glow starting at 1.5 takes 26 steps to disappear.
            m_GlowScale *= 0.9f;
            if (m_GlowScale.x < 0.1f)
            {
                m_GlowType = Billboard_Type.None;
            }
        }

        if (m_bLanded == false)
            base.FixedUpdate();

        //fix rotation
        float fSpeedPrev = m_fCurrentRotationSpeed;
        // Eases the yaw speed toward the target by m_fRotationAccel per second and stops exactly
        // on the target.
        if (m_fCurrentRotationSpeed > m_fTargetRotationSpeed)
        {
            m_fCurrentRotationSpeed -= m_fRotationAccel * Time.deltaTime;
            if (m_fCurrentRotationSpeed < m_fTargetRotationSpeed)
            {
                m_fCurrentRotationSpeed = m_fTargetRotationSpeed;
            }
        }
        else if (m_fCurrentRotationSpeed < m_fTargetRotationSpeed)
        {
            m_fCurrentRotationSpeed += m_fRotationAccel * Time.deltaTime;
            if (m_fCurrentRotationSpeed > m_fTargetRotationSpeed)
            {
                m_fCurrentRotationSpeed = m_fTargetRotationSpeed;
            }
        }
        // The yaw step is rebuilt only when the speed has changed, so a steady speed reuses the
        // last step; reaching zero gives the identity rotation.
        if (fSpeedPrev != m_fCurrentRotationSpeed)
            m_qRotation = Quaternion.Euler(0.0f, m_fCurrentRotationSpeed * Time.deltaTime, 0.0f);

        m_qLocalRotation *= m_qRotation;

        // World rotation is the surface frame qAngularPos followed by the turret's own yaw.
        m_transform.rotation = qAngularPos * m_qLocalRotation;

        if (m_bInRange && m_bTargetted)
            FirePrimary();
    }

    public override void UpdateLogic()
    {
        //check distance to player
        Vector3 vDist = m_transform.position - m_transformPlayer.position;
        // Squared distance is compared with 2 times m_fRangeAngle squared, so the real range is
        // m_fRangeAngle times the square root of 2, about 14.1 units for 10.
        m_fDistance = vDist.sqrMagnitude;

        //move it to the place , look at the player
        if (m_fDistance <= 2.0f * (m_fRangeAngle * m_fRangeAngle))
        {
            RotateToTarget(m_transformPlayer.position);
            m_bInRange = true;
        }
        else
        {
            m_fTargetRotationSpeed = 0.0f;
            m_bInRange = false;
            bMoveTo = false;
        }
        bMoveTo = false;
    }

    public override void OnLanded()
    {
        // Landing only switches on UpdateLogic, which starts the tracking.
        m_bLogic = true;//start moving
    }

    private void RotateToTarget(Vector3 vPos)
    {
        Vector3 targetDiff = m_transform.position - vPos;
        targetDiff.Normalize();
        // The turret's back and right axes are compared with the direction from the player to the
        // turret.
        Vector3 vDir = m_transform.rotation * Vector3.back;

        Vector3 vDirRight = m_transform.rotation * Vector3.right;

        dot = Vector3.Dot(vDir, targetDiff);
        dotR = Vector3.Dot(vDirRight, targetDiff);
        float extraRotationSpeed = 1.3f;

        // targetDiff points from the player to the turret. A negative dot means the player is
        // behind, so the turret holds its fire and turns at full speed toward the side given by
        // dotR.
        if (dot < 0.0f)
        {
            m_bTargetted = false;
            if (dotR > 0.0f)
                m_fTargetRotationSpeed = -m_fRotationSpeed * extraRotationSpeed;
            else
                m_fTargetRotationSpeed = m_fRotationSpeed * extraRotationSpeed;
        }
        else
        {
            // The turret counts as lined up to fire when the absolute value of dotR is below 0.4,
            // but it stops turning only below 0.2, so between 0.2 and 0.4 it fires while still
            // correcting.
            if (dotR > -0.4 && dotR < 0.4)
            {
                m_bTargetted = true;
            }
            else
            {
                m_bTargetted = false;
            }
            if (dotR >= 0.2f)
                m_fTargetRotationSpeed = -m_fRotationSpeed * extraRotationSpeed;
            else if (dotR <= -0.2f)
                m_fTargetRotationSpeed = m_fRotationSpeed * extraRotationSpeed;
            else
                m_fTargetRotationSpeed = 0.0f;
        }
    }

    public override void Fire()
    {
        int nWeap = 0;
        m_bFirePrimarySalvo = false;
        foreach (Weapon w in m_Weapons)
        {
            float fwFireTimePrev = m_WeaponsFireTime[nWeap];
            w.SetupUnit(this);
            // The weapon direction is rotated by the turret's local yaw. The per-weapon arrays are
            // indexed in step with m_Weapons, and each weapon's timer state is passed in and
            // stored back after the call.
            Vector3 vDir = m_qLocalRotation * (m_WeaponsDir[nWeap]);
            if (true == w.Fire(m_transform, null, vDir, m_WeaponsFireTime[nWeap], m_WeaponsSalvoTime[nWeap], m_WeaponsDelay[nWeap], m_WeaponsSalvoRepeatNum[nWeap], m_WeaponsCurrentAngle[nWeap], m_bFirePrimary, 1.0f, 1.0f, 1.0f, m_transform.position))
            {
                // m_bFirePrimarySalvo ends up true if any weapon's Fire returns true.
                m_bFirePrimarySalvo = true;
            }
            m_WeaponsFireTime[nWeap] = w.GetFireTime();
            m_WeaponsSalvoTime[nWeap] = w.GetSalvoTime();
            m_WeaponsSalvoRepeatNum[nWeap] = w.SalvoRepeatNum();
            m_WeaponsCurrentAngle[nWeap] = w.GetCurrentAngle();

            // When the weapon's fire time changed during this call, the glow is shown at 1.5 times
            // its initial scale.
            if (fwFireTimePrev != m_WeaponsFireTime[nWeap])
            {
                //glow
                m_GlowScale = m_vGlowInitScale * 1.5f;
                m_GlowType = Billboard_Type.Billboard;
            }

            nWeap++;
        }
        base.Fire();
    }
}
