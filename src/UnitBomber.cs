/*
 * Moves a bomber around a sphere by rotating its heading quaternion on each physics step, and
 * drops bombs at a fixed rate once it has landed. FixedUpdate ramps the speed up and turns it into
 * a rotation per step. UpdateLogic, run every 0.15 s, faces the bomber along its heading, and
 * OnLanded arms the bomb timer. When destroyed, the bomber can shake the camera and damage the
 * player depending on distance.
 */
using UnityEngine;

public class UnitBomber : Unit
{
    public UnitStaticExplosive m_BombPrefab;
    public float m_fBombDropDelay = 1.0f;
    public float m_fBombDropRate = 2.0f;
    public float m_fExplosionRadius = 20.0f;
    public float m_fExplosionPower = 20.0f;
    public float m_fExplosionModifier = 3.0f;
    public int m_nExplosionDamage = 10;
    public float m_fExplosionKillPlayerRadius = 0.0f;
    public bool m_bIsExplosive = true;
    private Quaternion m_qRotation;
    private float m_fBombLastDropTime;

    private void Start()
    {
        m_bLogic = true;
        m_fLogicDelay = 0.15f;
        m_bMovable = false;
    }

    public void Awake()
    {
        base.Awake();
        m_qRotation = Quaternion.identity;
    }

    public void FixedUpdate()
    {
        if (m_bLanded == false)
            base.FixedUpdate();

        // The rotation per step is rebuilt while speed is below target or before landing, and
        // after that the last rotation is reused, which gives steady motion. m_vSpeed.x turns the
        // heading about local y, and m_vSpeed.y turns it about local x.
        if (fCurrentSpeed < fTargetSpeed || m_bLanded == false)
        {
            fCurrentSpeed += fAccel * Time.deltaTime;
            if (fCurrentSpeed > fTargetSpeed)
                fCurrentSpeed = fTargetSpeed;

            float fRotation = fCurrentSpeed * m_fLandingModifier * Time.deltaTime;
            m_qRotation = Quaternion.Euler(-m_vSpeed.y * fRotation, m_vSpeed.x * fRotation, 0.0f);
        }

        qAngularPos = qAngularPos * m_qRotation;

        m_transform.position = qAngularPos * (Vector3.forward * fCurrentOrbit);
        m_vCenter = m_transform.position + m_transform.rotation * m_vBoundingCenter;
    }

    public void Update()
    {
        base.Update();

        if (m_bLanded == true)
        {
            // The first bomb falls m_fBombDropDelay plus m_fBombDropRate after landing, so a delay
            // of 1 and a rate of 2 give 3 seconds, and then one bomb every 2 seconds.
            if ((m_fBombLastDropTime + m_fBombDropRate) <= (Time.time))
            {
                m_fBombLastDropTime = Time.time;
                if (m_BombPrefab)
                {
                    UnitStaticExplosive unit = (UnitStaticExplosive)Instantiate(m_BombPrefab, m_transform.position, m_transform.rotation);
                    unit.SetAsDropped(this);
                }
            }
        }
    }

    public override void UpdateLogic()
    {
        RotateBomber();
    }

    public override void OnLanded()
    {
        base.OnLanded();
        m_fBombLastDropTime = Time.time + m_fBombDropDelay;
    }

    public override void OnDestroyedV()
    {
        Vector3 vPos = m_transform.position;

        if (m_bIsExplosive)
        {
            float fDist = Vector3.Distance(vPos, m_transformPlayer.position);
            sceneServer.CamFXExplode(m_fExplosionPower, m_fExplosionModifier, fDist);

            // When no kill radius is set, the explosion radius decides whether the player takes
            // damage; otherwise the kill radius decides.
            if (m_fExplosionKillPlayerRadius <= 0.0f)
            {
                if (fDist <= m_fExplosionRadius)
                    pPlayer.ApplyDamage(m_nExplosionDamage);
            }
            else
            {
                if (fDist <= m_fExplosionKillPlayerRadius)
                    pPlayer.ApplyDamage(m_nExplosionDamage);
            }
        }
    }

    private void RotateBomber()
    {
        // Faces along the current heading, with the outward radial direction as up.
        m_transform.rotation = Quaternion.LookRotation(qAngularPos * m_vSpeed, Vector3.Normalize(m_transform.position));
    }

    public override void OnSpawned()
    {
        RotateBomber();
    }
}
