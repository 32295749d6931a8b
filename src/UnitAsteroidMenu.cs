/*
 * Moves an asteroid over a sphere centred on the world origin without calling the base Awake or
 * Start. Awake and Start cache components and level settings themselves, place the body, set up
 * glow UVs and bounding data, and then apply the same size-based mass, spin and speed rules as
 * UnitAsteroid. Unlike UnitAsteroid, spin is drawn from [-2, 2], the speed limits ignore the scene
 * speed multiplier, and there is no child spawning or powerup handling. Update runs UpdateLogicA
 * on a 0.2 second clock to keep velocity tangent to the sphere, and FixedUpdate pins the body to
 * the orbit radius until it lands.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class UnitAsteroidMenu : Unit
{
    //spawn parameters
    Transform m_pParent;
    public Transform[] m_ChildrenAsteroid; //at least (numChildren) asteroids
    public Vector3[] m_ChildrenOffset;
    public int m_numChildren; //number of spawned asteroids on death

    //optionally scale
    public Vector3 m_vScaleMin;
    public Vector3 m_vScaleMax;
    public bool m_bRandomScale;
    public float m_fScaleModifier = 0.7f;
    public float m_fScoreModifier = 1.0f;
    public float m_fHealthModifier = 1.0f;
    public bool m_bScaleProportional;
    private float m_fRadius; //collider radius
    private float m_timeout;

    //private parameters
    private Quaternion m_qRotation = Quaternion.identity;
    private bool m_bEnabledFX = true;
    private bool m_bStart = false;

    private void Awake()
    {
        // Caches the transform, rigidbody, sphere collider and the shared LevelAttributes instance
        // that Start depends on; the cast requires the collider to be a SphereCollider.
        m_transform = transform;
        m_rigidbody = rigidbody;
        m_collider = (SphereCollider)collider;

        levelAttributes = LevelAttributes.GetInstance();
    }

    private void Start()
    {
        //Find various components if they exist;

        if (renderer)
        {
            // Components are read again here only when present, so values cached in Awake are kept
            // if a component is missing.
            m_renderer = renderer;
        }
        if (collider)
        {
            m_collider = (SphereCollider)collider;
        }
        if (rigidbody)
        {
            m_rigidbody = rigidbody;
        }
        if (transform)
        {
            m_transform = transform;
        }

        // The hit material falls back to the white material when none is assigned.
        if (m_matHit == null)
            m_matHit = m_matWhite;

        // Global scale is applied first; when m_bRandomScale is set, the random scale chosen
        // further down replaces it.
        transform.localScale *= m_fGlobalScale;

        m_bIsTrigger = false;
        m_collider.isTrigger = false;
        m_nUnitIdx = -1;

        if (!levelAttributes)
        {
            levelAttributes = LevelAttributes.GetInstance();
        }

        // The body starts at the spawn radius with the orbit radius as target. Its landing
        // modifier is zero, which keeps the not-landed velocity in UpdateLogicA at zero for as
        // long as the modifier stays zero.
        fCurrentOrbit = levelAttributes.spawnRadius;
        fTargetOrbit = levelAttributes.orbitRadius;

        m_fLandingModifier = 0.0f;
        // Skips Random.Range when the limits are equal; fTargetSpeed is drawn again after the
        // speed limits are rescaled below.
        if (fSpeedMax != fSpeedMin)
        {
            fTargetSpeed = Random.Range(fSpeedMin, fSpeedMax);
        }
        else
        {
            fTargetSpeed = fSpeedMax;
        }

        StartV();

        //create spawning location on sphere surface
        if (bRandomizeSpawnAngle == true)
        {
            // Picks a random start point within plus or minus fMaxSpawnAngle degrees of pitch and
            // yaw around the forward axis.
            qAngularPos = Quaternion.Euler(Random.Range(-fMaxSpawnAngle, fMaxSpawnAngle), Random.Range(-fMaxSpawnAngle, fMaxSpawnAngle), 0.0f);
        }

        //create spawning location on sphere surface and create X and y speed offset orientation (RANDOM)
        if (m_OrientationType == Orientation_Type.Random)
        {
            // Random orientation gives m_vSpeed a random direction in the x-y plane, normalised to
            // unit length.
            m_vSpeed.x = Random.Range(-1.0f, 1.0f);
            m_vSpeed.y = Random.Range(-1.0f, 1.0f);
            m_vSpeed.z = 0.0f;
            m_vSpeed.Normalize();
        }

        // Places the body at unit distance along the start direction; FixedUpdate then moves it
        // out to fCurrentOrbit while it has not landed.
        m_transform.position = qAngularPos * Vector3.forward; //compensate position to be ON the surface and follow surface

        // Sets the first previous radial direction for UpdateLogicA's heading update.
        m_vPreviousDir = Vector3.Normalize(m_transform.position);

        // Objects on layer 12 are marked static and given a random orientation.
        if (gameObject.layer == 12) //pickups
        {
            m_bStaticUnit = true;
            //random rotation
            m_transform.rotation = Quaternion.Euler(new Vector3(Random.Range(0.0f, 360.0f), Random.Range(0.0f, 360.0f), Random.Range(0.0f, 360.0f)));
        }

        if (m_collider)
        {
            // The bounding radius is half of scale magnitude times collider radius. The bounding
            // centre is the collider centre scaled axis by axis, then rotated and offset into
            // world space.
            m_fBoundingRadius = m_transform.localScale.magnitude * m_collider.radius * 0.5f;
            m_fSqrBoundingRadius = m_fBoundingRadius * m_fBoundingRadius;
            m_vBoundingCenter = Vector3.Scale(m_collider.center, m_transform.localScale);
            m_vCenter = m_transform.position + m_transform.rotation * m_vBoundingCenter;
        }

        if (m_GlowMesh)
        {
            // The glow's UV rectangle is the min/max box over the first four UVs of m_GlowMesh, so
            // that mesh needs at least four; its corner and size are passed to DrawGlow.
            Vector2 uvMin = m_GlowMesh.uv[0];
            Vector2 uvMax = m_GlowMesh.uv[0];
            for (int i = 1; i < 4; i++)
            {
                uvMin = Vector2.Min(uvMin, m_GlowMesh.uv[i]);
                uvMax = Vector2.Max(uvMax, m_GlowMesh.uv[i]);
            }

            m_uvGlowStart = uvMin;
            m_uvGlowScale = uvMax - uvMin;
            m_GlowPulse = m_GlowScale;
        }

        //setup parameters
        m_fDestroyDelay = 0.0f;
        m_bLogic = false;
        m_fLogicDelay = 0.5f;

        //pick random scale
        if (m_bRandomScale)
        {
            // Uses one random value from the x range on all axes, or an independent value for each
            // axis.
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

        // Same mass rule as UnitAsteroid: density times collider radius times scale magnitude, so
        // 10, 0.5 and about 1.73 give about 8.66.
        float fRadius = m_collider.radius;
        float scale = fRadius * m_transform.localScale.magnitude;

        float mass = levelAttributes.asteroidDensity * scale;
        m_rigidbody.mass = mass;
        float f = mass;
        m_rigidbody.drag = 0.0f;
        m_rigidbody.angularDrag = 0.0f;

        m_rigidbody.useGravity = false;

        // Spin on each axis is a value in [-2, 2] over half the mass, so a mass of 8.66 limits
        // each axis to about 0.46 rad/s.
        f /= 2.0f;
        m_rigidbody.angularVelocity = new Vector3(Random.Range(-2.0f, 2.0f) / f, Random.Range(-2.0f, 2.0f) / f, Random.Range(-2.0f, 2.0f) / f); //speed roation

        // Speed factor is 1 over the square root of the size term, with no scene multiplier; a
        // size of 4 gives 0.5 and halves the acceleration and both limits.
        scale = 1.0f / Mathf.Sqrt(scale);

        fAccel = levelAttributes.asteroidAccel * scale;
        fSpeedMax = levelAttributes.asteroidSpeedMax * scale;
        fSpeedMin = levelAttributes.asteroidSpeedMin * scale;
        fTargetSpeed = Random.Range(fSpeedMin, fSpeedMax);

        //no interpolation and transform
        m_rigidbody.interpolation = RigidbodyInterpolation.None;

        m_nDeathIDX = levelAttributes.fxDeathIDX;

        // Final logic interval, so UpdateLogicA runs every 0.2 seconds.
        m_fLogicDelay = 0.2f;
    }

    public override void StartV()
    {
        // Records the start time and picks a random orientation; Start calls this before it places
        // the body.
        m_timeout = Time.time;
        //random rotation
        m_transform.rotation = Quaternion.Euler(new Vector3(Random.Range(0.0f, 360.0f), Random.Range(0.0f, 360.0f), Random.Range(0.0f, 360.0f)));
    }

    private void Update()
    {
        //update logic clock
        if (m_fPrevUpdateLogic + m_fLogicDelay <= Time.time)
        {
            m_fPrevUpdateLogic = Time.time;
            UpdateLogicA();
        }

        // Puts m_matOld back once the hit-flash countdown reaches zero.
        if (m_fFadeTTL > 0.0f)
        {
            m_fFadeTTL -= Time.deltaTime;
            if (m_fFadeTTL <= 0.0f)
            {
                m_renderer.sharedMaterial = m_matOld;
                m_fFadeTTL = 0.0f;
            }
        }

        // The glow is drawn every frame, raised along the local up axis; the pulse variant is
        // moved 3 units toward the camera.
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
        // Radial unit vector from the origin. Before landing, velocity comes from m_vSpeed times
        // the landing modifier and the minimum speed; after landing, the body is snapped to the
        // orbit radius.
        Vector3 vCentrifugal = MathFast.Normalize(m_rigidbody.position);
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
        // Carries the heading frame along the sphere by the rotation between the previous and
        // current radial directions.
        qDif = Quaternion.FromToRotation(m_vPreviousDir, vCentrifugal);
        m_vPreviousDir = vCentrifugal;
        qAngularPos = qDif * qAngularPos;
        //PlanetOrbit
        Vector3 vuNew;
        Vector3 vuTest;
        float fSpeed;

        vuNew = m_rigidbody.velocity;
        fSpeed = vuNew.magnitude;

        // Speed is capped, then moved toward the target by fAccel times the 0.2 s tick without
        // overshooting, so speed 2 heading for 3 with accel 2 becomes 2.4.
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

        // For a unit r, (r x v) x r removes the radial part of the velocity; the tangent direction
        // that remains is rescaled to the chosen speed.
        vuTest = MathFast.Cross(ref vCentrifugal, ref vuNew);
        vuNew = MathFast.Cross(ref vuTest, ref vCentrifugal);
        m_rigidbody.velocity = MathFast.Normalize(ref vuNew) * fSpeed;
    }

    private void FixedUpdate()
    {
        base.FixedUpdate();
        // Pins the body to the current orbit radius on every physics step until it lands.
        if (m_bLanded == false)
        {
            Vector3 un = MathFast.Normalize(m_rigidbody.position);
            m_rigidbody.position = un * fCurrentOrbit;
        }
    }

    public override void OnLanded()
    {
        base.OnLanded();

        // Landing sets velocity from the heading frame and m_vSpeed at the minimum speed, without
        // the landing modifier.
        Vector3 us = MathFast.Normalize(m_rigidbody.position);
        qAngularPos.SetFromToRotation(Vector3.forward, us);                     //axial alignment
        m_rigidbody.velocity = qAngularPos * m_vSpeed * (fSpeedMin * 1.0f);
    }
}
