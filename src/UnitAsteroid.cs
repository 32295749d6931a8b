/*
 * Drives an asteroid that slides over a sphere centred on the world origin and, when destroyed,
 * releases smaller pre-built asteroids in its place. Build instantiates each child prefab once as
 * an inactive, kinematic copy under this object and swaps it into m_ChildrenAsteroid. OnDestroyedV
 * later reactivates those copies at the parent's spot, calls their Start directly and then Setup,
 * which passes on scale, score, health, heading and velocity from the parent. Start sizes mass,
 * spin and speed limits from the collider radius and scale. Update runs UpdateLogicA on a fixed
 * interval to keep velocity tangent to the sphere, and FixedUpdate holds the body on the orbit
 * radius until it lands.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(UnitAsteroid), typeof(Rigidbody))]
public class UnitAsteroid : Unit
{
    //spawn parameters
    Transform m_pParent;
    /// <summary>
    /// Build replaces each non-null entry with an inactive copy parented here, and OnDestroyedV
    /// activates those copies; null entries are skipped by both.
    /// </summary>
    public Transform[] m_ChildrenAsteroid; //at least (numChildren) asteroids
    public Vector3[] m_ChildrenOffset;
    public int m_numChildren;     //number of spawned asteroids on death

    //optionally scale
    public Vector3 m_vScaleMin;
    public Vector3 m_vScaleMax;
    public bool m_bRandomScale;
    /// <summary>
    /// Each child's scale becomes this asteroid's scale times this factor, so a parent at scale 2
    /// with 0.7 gives children at 1.4.
    /// </summary>
    public float m_fScaleModifier = 0.7f;
    /// <summary>
    /// Setup multiplies a child's iScore by this and also folds it into the child's own modifier,
    /// so the cut compounds: with every modifier at 0.5, a child scores half its base and a
    /// grandchild a quarter of its base.
    /// </summary>
    public float m_fScoreModifier = 1.0f;
    /// <summary>
    /// Applied to a child's iHealth the same way the score modifier is applied, including the
    /// truncation to int.
    /// </summary>
    public float m_fHealthModifier = 1.0f;
    public bool m_bScaleProportional;
    /// <summary>
    /// Full collider radius, saved by Setup before it shrinks the collider; ResetCollisions grows
    /// the collider back to this value.
    /// </summary>
    private float m_fRadius;     //collider radius
    private float m_timeout;

    //private parameters
    private Quaternion m_qRotation = Quaternion.identity;
    private bool m_bEnabledFX = true;
    /// <summary>
    /// Set by the first Start call, so the explicit Start from OnDestroyedV is not repeated when
    /// Unity calls Start later.
    /// </summary>
    private bool m_bStart = false;

    private void Awake()
    {
        base.Awake();
    }

    private void Start()
    {
        if (m_bStart)
            return;
        m_bStart = true;
        base.Start();
        m_fxDeath = levelAttributes.fxDeath;
        m_fDestroyDelay = 0.0f;
        m_bLogic = false;
        m_fLogicDelay = 0.5f;

        //pick random scale
        if (m_bRandomScale)
        {
            // Proportional mode draws one value from the x range and uses it on all three axes;
            // otherwise each axis is drawn from its own range.
            if (m_bScaleProportional)
            {
                float fScale = Random.Range(m_vScaleMin.x, m_vScaleMax.x);
                m_transform.localScale = new Vector3(fScale, fScale, fScale);
            }
            else
            {
                m_transform.localScale = new Vector3(Random.Range(m_vScaleMin.x, m_vScaleMax.x), Random.Range(m_vScaleMin.y, m_vScaleMax.y), Random.Range(m_vScaleMin.z, m_vScaleMax.z));
            }
        }

        m_bEnabledFX = true;

        // Mass is density times collider radius times the length of the scale vector, so it grows
        // linearly with size: radius 0.5, unit scale (magnitude about 1.73) and density 10 give
        // about 8.66. The random scale must be chosen before this line because it is read here.
        float fRadius = m_collider.radius;
        float scale = fRadius * m_transform.localScale.magnitude;
        float mass = levelAttributes.asteroidDensity * scale;
        m_rigidbody.mass = mass;
        float f = mass;
        m_rigidbody.drag = 0.0f;
        m_rigidbody.angularDrag = 0.0f;

        m_rigidbody.useGravity = false;

        // Each spin axis gets a random value in [-5, 5] divided by half the mass, so heavier
        // asteroids spin slower; a mass of 8.66 limits each axis to about 1.15 rad/s.
        f /= 2.0f;
        m_rigidbody.angularVelocity = new Vector3(Random.Range(-5.0f, 5.0f) / f, Random.Range(-5.0f, 5.0f) / f, Random.Range(-5.0f, 5.0f) / f); //speed roation

        // Speed factor is the scene multiplier over the square root of the size term, so a size of
        // 4 with multiplier 1 gives 0.5 and halves the acceleration and both speed limits.
        scale = sceneServer.GetSpeedMultiplier() / Mathf.Sqrt(scale);

        // A powerup requested through SceneServer goes to the next asteroid that runs Start and is
        // then cleared, so only that one asteroid carries it.
        if (SceneServer.m_RequestedPowerup)
        {
            SetPowerup(SceneServer.m_RequestedPowerup);
            SceneServer.m_RequestedPowerup = null;
        }

        fAccel = levelAttributes.asteroidAccel * scale;
        fSpeedMax = levelAttributes.asteroidSpeedMax * scale;
        fSpeedMin = levelAttributes.asteroidSpeedMin * scale;
        fTargetSpeed = Random.Range(fSpeedMin, fSpeedMax);

        //no interpolation and transform
        m_rigidbody.interpolation = RigidbodyInterpolation.None;

        m_nDeathIDX = levelAttributes.fxDeathIDX;

        // This replaces the 0.5 assigned above, so UpdateLogicA ends up running every 0.2 seconds.
        m_fLogicDelay = 0.2f;
    }

    public override void StartV()
    {
        // Records the start time and gives the asteroid a random orientation on all three axes.
        m_timeout = Time.time;
        //random rotation
        m_transform.rotation = Quaternion.Euler(new Vector3(Random.Range(0.0f, 360.0f), Random.Range(0.0f, 360.0f), Random.Range(0.0f, 360.0f)));
    }

    private void Update()
    {
        // UpdateLogicA runs at most once per m_fLogicDelay seconds, which is why its acceleration
        // step is scaled by that delay rather than by frame time.
        if (m_fPrevUpdateLogic + m_fLogicDelay <= Time.time)
        {
            m_fPrevUpdateLogic = Time.time;
            UpdateLogicA();
        }

        // Hit-flash countdown; when it runs out, the material saved in m_matOld is put back.
        if (m_fFadeTTL > 0.0f)
        {
            m_fFadeTTL -= Time.deltaTime;
            if (m_fFadeTTL <= 0.0f)
            {
                m_renderer.sharedMaterial = m_matOld;
                m_fFadeTTL = 0.0f;
            }
        }
        // The glow is drawn every frame through DynamicMeshRenderer, raised along the local up
        // axis, and the pulse variant is also moved 3 units toward the camera. Its size is
        // m_GlowPulse scaled axis by axis by the asteroid's scale.
        if (m_GlowType != Billboard_Type.None)
        {
            Vector3 dir = m_camera.position - m_rigidbody.position;
            Vector3 normdir = Vector3.Normalize(dir);
            Vector3 pos = m_rigidbody.position;

            pos += (m_transform.up * m_GlowYOffset);

            Vector3 scale = Vector3.Scale(m_GlowPulse, m_transform.localScale);
            if (m_GlowType == Billboard_Type.Pulse_Billboard)
                DynamicMeshRenderer.instance.DrawGlow(pos + normdir * 3.0f, scale, m_GlowMaterial, m_uvGlowStart, m_uvGlowScale, Color.white);
            else if (m_GlowType == Billboard_Type.Billboard)
                DynamicMeshRenderer.instance.DrawGlow(pos, scale, m_GlowMaterial, m_uvGlowStart, m_uvGlowScale, Color.white);
        }
    }

    private void UpdateLogicA()
    {
        // Unit vector from the world origin to the asteroid, which is the outward direction of the
        // sphere it travels on.
        Vector3 vCentrifugal = MathFast.Normalize(m_rigidbody.position);
        // Before landing, the heading frame is re-aligned with the radial direction and velocity
        // comes from m_vSpeed, the landing modifier and the minimum speed. After landing, the body
        // is snapped back onto the orbit radius instead.
        if (m_bLanded == false)
        {
            qAngularPos.SetFromToRotation(Vector3.forward, vCentrifugal); //axial alignment

            m_rigidbody.velocity = qAngularPos * m_vSpeed * m_fLandingModifier * fSpeedMin;
        }
        else
        {
            m_rigidbody.position = vCentrifugal * fCurrentOrbit;
        }

        //angular
        Quaternion qDif;
        // Turns the heading frame by the change in radial direction since the last tick, which
        // carries it along the sphere.
        qDif = Quaternion.FromToRotation(m_vPreviousDir, vCentrifugal);
        m_vPreviousDir = vCentrifugal;
        qAngularPos = qDif * qAngularPos;
        //PlanetOrbit
        Vector3 vuNew;
        Vector3 vuTest;
        float fSpeed;

        vuNew = m_rigidbody.velocity;
        fSpeed = vuNew.magnitude;

        // Speed is capped at the maximum, then stepped toward the target by fAccel times the tick
        // without overshooting it: at speed 2, target 3, accel 2 and a 0.2 s tick the result is
        // 2.4.
        if (fSpeed > fSpeedMax)
            fSpeed = fSpeedMax;
        if (fSpeed < fTargetSpeed)
        {
            fSpeed += fAccel * m_fLogicDelay;
            if (fSpeed > fTargetSpeed)
                fSpeed = fTargetSpeed;
        }
        if (fSpeed > fTargetSpeed)
        {
            fSpeed -= fAccel * m_fLogicDelay;
            if (fSpeed < fTargetSpeed)
                fSpeed = fTargetSpeed;
        }

        // For a unit r, (r x v) x r equals v minus its radial part, which leaves only the part
        // tangent to the sphere; that direction is then rescaled to the chosen speed.
        vuTest = MathFast.Cross(ref vCentrifugal, ref vuNew);
        vuNew = MathFast.Cross(ref vuTest, ref vCentrifugal);
        m_rigidbody.velocity = MathFast.Normalize(ref vuNew) * fSpeed;
    }

    private void FixedUpdate()
    {
        base.FixedUpdate();
        // Until landing, every physics step pins the body to the current orbit radius along its
        // radial direction.
        if (m_bLanded == false)
        {
            Vector3 un = MathFast.Normalize(m_rigidbody.position);
            m_rigidbody.position = un * fCurrentOrbit;
        }
    }

    public override void OnDestroyedV()
    {
        int nChild = 0;

        // Children copy qAngularPos in Setup, so it is aligned with the parent's current radial
        // direction first.
        qAngularPos = Quaternion.FromToRotation(Vector3.forward, Vector3.Normalize(m_rigidbody.position));

        Quaternion qRot = m_rigidbody.rotation;

        // All children start at the same point, which is the parent's direction projected onto the
        // level orbit radius, and they take the parent's rotation.
        Vector3 vPos = m_rigidbody.position;
        vPos = Vector3.Normalize(vPos);
        vPos *= levelAttributes.orbitRadius;

        foreach (Transform t in m_ChildrenAsteroid)
        {
            if (t) //if exists
            {
                UnitAsteroid uA = (UnitAsteroid)t.GetComponent(typeof(UnitAsteroid));

                // Undoes the trigger and kinematic settings from Build so the copy takes part in
                // physics again.
                uA.collider.isTrigger = false;
                uA.rigidbody.isKinematic = false;
                t.gameObject.active = true;

                t.position = vPos; //init position
                t.rotation = qRot;  //init rotation

                // Sends AddChild to the object that owns this asteroid; DontRequireReceiver avoids
                // an error when nothing handles it.
                m_transform.parent.SendMessage("AddChild", t, SendMessageOptions.DontRequireReceiver);
                // Start runs now so the child's own set-up happens before Setup overrides parts of
                // it; the child's m_bStart flag then skips Unity's later Start call.
                uA.Start();

                // Position and rotation are set again on the rigidbody after Start so that the
                // body itself begins at the spawn point.
                uA.m_rigidbody.position = vPos;
                uA.m_rigidbody.rotation = qRot;
                uA.Setup(this);
            }
            nChild++;
        }
    }

    /// <summary>
    /// Grows the collider back from the 10% set in Setup to 20, 40, 60, 80 and finally 100% of
    /// m_fRadius over 0.9 seconds in total, so children spawned at one point do not collide at full
    /// size straight away.
    /// </summary>
    private IEnumerator ResetCollisions()
    {
        const float fDelay = 0.1f;
        const float fDelay2 = 0.2f;

        yield return new WaitForSeconds(fDelay);
        m_collider.radius = 0.2f * m_fRadius;           //set proper collision radius

        yield return new WaitForSeconds(fDelay2);
        m_collider.radius = 0.4f * m_fRadius;           //set proper collision radius

        yield return new WaitForSeconds(fDelay2);
        m_collider.radius = 0.6f * m_fRadius;           //set proper collision radius

        yield return new WaitForSeconds(fDelay2);
        m_collider.radius = 0.8f * m_fRadius;           //set proper collision radius

        yield return new WaitForSeconds(fDelay2);
        m_collider.radius = 1.0f * m_fRadius;           //set proper collision radius

        yield return 0;
    }

    // Use this for initialization
    private void Setup(UnitAsteroid u)
    {
        // Called on a child by OnDestroyedV with the destroyed parent. The spawn marker and spawn
        // delay are turned off so the child appears at once, and it is placed on the level orbit
        // radius.
        m_bDrawSpawnMarker = false;
        m_fSpawnDelay = 0.0f;
        qAngularPos = u.qAngularPos;
        fCurrentOrbit = levelAttributes.orbitRadius;
        m_bEnabledFX = false;
        m_transform.localScale = u.m_transform.localScale;
        m_transform.localScale *= u.m_fScaleModifier;

        // Truncation to int applies here, so a score of 3 with a modifier of 0.5 becomes 1.
        iScore = (int)(iScore * u.m_fScoreModifier);
        iHealth = (int)(iHealth * u.m_fHealthModifier);

        m_fScoreModifier *= u.m_fScoreModifier;
        m_fHealthModifier *= u.m_fHealthModifier;

        // Landing launches the child on its own path first, so the parent's velocity adds to it.
        OnLanded();
        m_rigidbody.velocity += u.m_rigidbody.velocity;
        m_rigidbody.angularVelocity += u.m_rigidbody.angularVelocity;
        // Reset so that the first UpdateLogicA measures the heading change from the spawn point.
        m_vPreviousDir = MathFast.Normalize(m_transform.position);
        m_fRadius = m_collider.radius;
        m_collider.radius = 0.1f * m_fRadius;	//reduce first for any possible collisions
        // The summed velocity is capped at fSpeedMax and keeps its direction. fSpeedMax was set by
        // this child's own Start, which ran before its scale was replaced above.
        float fSpeed = m_rigidbody.velocity.magnitude;
        if (fSpeed > fSpeedMax)
        {
            fSpeed = fSpeedMax;
            m_rigidbody.velocity = MathFast.Normalize(m_rigidbody.velocity) * fSpeed;
        }
        m_renderer.enabled = true;
        // The coroutine is started by name and restores the collider radius in steps.
        StartCoroutine("ResetCollisions");
    }

    /// <summary>
    /// Sets m_bEnabledFX back to true one second after the coroutine starts.
    /// </summary>
    private IEnumerator DelayedEnableFX()
    {
        yield return new WaitForSeconds(1.0f);
        m_bEnabledFX = true;
        yield return 0;
    }

    //build support
    public override void Build()
    {
        //childrenAsteroid
        for (int i = 0; i < m_ChildrenAsteroid.Length; ++i)
        {
            // Each child prefab is instantiated once, ahead of time, as a copy under this
            // transform. copy.Build() runs the same pass on the copy, so its own fragments are
            // prepared as well.
            Transform t = m_ChildrenAsteroid[i];
            if (t)
            {
                UnitAsteroid u = (UnitAsteroid)t.gameObject.GetComponent(typeof(UnitAsteroid));
                UnitAsteroid copy = (UnitAsteroid)Instantiate(u, Vector3.zero, Quaternion.identity);

                copy.transform.parent = transform;
                copy.Build();
                copy.gameObject.active = false;

                copy.transform.position = Vector3.zero;
                copy.transform.rotation = Quaternion.identity;

                // While it waits, the copy is a kinematic trigger with collision detection off;
                // OnDestroyedV switches trigger and kinematic back.
                copy.collider.isTrigger = true;
                copy.rigidbody.isKinematic = true;
                copy.rigidbody.detectCollisions = false;

                // The array now points at the prepared copy, so OnDestroyedV activates the copy
                // and not the prefab.
                m_ChildrenAsteroid[i] = copy.transform;
            }
        }

        gameObject.active = false;
    }

    public override void OnLanded()
    {
        base.OnLanded();

        // On landing, velocity is set from the heading frame and m_vSpeed at the minimum speed,
        // without the landing modifier that UpdateLogicA uses before landing.
        Vector3 us = MathFast.Normalize(m_rigidbody.position);
        qAngularPos.SetFromToRotation(Vector3.forward, us);                     //axial alignment
        m_rigidbody.velocity = qAngularPos * m_vSpeed * (fSpeedMin);
    }
}
