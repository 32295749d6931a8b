/*
 * A Rigidbody projectile held on a sphere around the world origin, whose radius is the shared
 * m_fCurrentOrbit. Each frame snaps it back to that radius, and every 0.2 s its velocity and
 * heading turn by the rotation its radial direction has made, so it keeps following the surface.
 * Setup must run after Awake to copy weapon values and launch it, and FixedUpdate spends TTL and
 * destroys it at zero. Hits send damage and count against the weapon's limit; surviving hits scale
 * damage and size and can split it into clones.
 */
using UnityEngine;
using System;

[RequireComponent(typeof(Rigidbody))]
public class Trail : MonoBehaviour
{
    public Weapon m_weapon;
    public float m_TTL = 2f;
    public float m_Damage = 2f;
    public float m_GlowScale = 1f;
	public Color m_colBase;
	public Billboard_Type m_typeBillboard;
	public Mesh m_GlowMesh;
    //unity
    public Rigidbody m_rigidbody;
    public Transform m_transform;
    public Renderer m_renderer;
	
    /// <summary>
    /// Shared by every trail and read by UpdateBillboard, which Setup calls, so it has to be
    /// assigned before the first trail with a billboard type is set up.
    /// </summary>
    public static Transform m_Camera;

	public static float m_fCurrentOrbit ;

    private float m_fUpdateTimer;
    private Quaternion m_qSpeed;
    private int m_nCollision;
	private Quaternion qAngularPos;
	private Vector3 m_vPreviousDir;
	private Vector3 m_vDir;
   
    void Awake()
    {
		
        m_rigidbody = rigidbody;
        m_transform = transform;
        m_renderer = renderer;
		
        m_nCollision = 0;
        m_fUpdateTimer	= 0f;
    }
	
	/*
	TARGET:
    qnext = qspeed * qprev
	1) Update position to oribit, remove spin
	vspeednext = qspeed * vspeedprev
	*/
	
    void Update()
    { 

		// A paused game has zero delta time, and returning here also stops the blinking below from
		// toggling.
		if(Time.deltaTime <= 0.0f) return;
		
		Vector3 vNormalized = Vector3.Normalize(m_transform.position);
			// The position is pushed back to the orbit radius every frame, so drift off the sphere
			// from physics does not build up.
			m_transform.position = vNormalized * m_fCurrentOrbit;
        
		if(m_fUpdateTimer > 0.0f)
		{
			m_fUpdateTimer -= Time.deltaTime;
			
		}
		else // do oribital motion
		{

			
			// Rotation from the radial direction at the last correction to the current one. If the
			// trail has moved 10 degrees around the sphere, velocity and heading turn 10 degrees
			// and stay tangent.
			m_qSpeed = Quaternion.FromToRotation(m_vPreviousDir,vNormalized);
			m_vPreviousDir = vNormalized;
			m_rigidbody.velocity = m_qSpeed * m_rigidbody.velocity ;
			m_vDir = m_qSpeed * m_vDir ;
			UpdateBillboard();
			m_fUpdateTimer = 0.2f;
		}
		
		// In the last half second of a fading weapon's trail the renderer toggles every frame,
		// which makes it blink.
		if(m_TTL < 0.5f && m_weapon.m_bAlphaFadeOut)
		{
			if(renderer.enabled) renderer.enabled = false;
			else renderer.enabled = true;
		}

    }
	


	public void UpdateBillboard()
	{
		if(m_typeBillboard != Billboard_Type.None)
		{
			// The direction to the camera serves as the up vector in both billboard modes.
			Vector3 vCameraDir = Vector3.Normalize(m_Camera.position - m_transform.position);
			if(m_typeBillboard == Billboard_Type.Y_Billboard) // this trail orientate Z axis in its local space to camera
			{
				m_transform.rotation = Quaternion.LookRotation(m_vDir,vCameraDir);
			}
			else // this sprite fully faces camera.
			{
				m_transform.rotation = Quaternion.LookRotation(m_Camera.right,vCameraDir);
			}
		}
	}

    void FixedUpdate()
    { 

        // Inside FixedUpdate Unity reports the fixed step as deltaTime, so TTL drops by the
        // physics step.
        m_TTL -= Time.deltaTime;

        if (m_TTL <= 0)
        {
            Destroy(this.gameObject);
        }
    }
    
    /// <summary>
    /// Needs Awake to have cached the components first. Velocity is 20 times the weapon speed
    /// turned by its angular position, plus half the weapon's own velocity.
    /// </summary>
    public void Setup(Weapon w)
    {
        m_TTL = w.m_TTL;
        m_Damage = w.m_Damage * w.m_fDamageMult;
		qAngularPos = w.GetAngularPos();
		Vector3 vForwardX = qAngularPos * w.m_vSpeed;
        m_transform.position = w.m_transform.position;
        m_transform.rotation = w.m_transform.rotation;

        m_weapon = w;
        m_vPreviousDir = Vector3.Normalize(m_transform.position);
        m_rigidbody.velocity = (vForwardX * 20f);
		m_rigidbody.velocity += w.GetVelocity() * 0.5f;

		m_vDir = Vector3.Normalize(vForwardX);
		UpdateBillboard();
    }
    
    private void SetHealth(int iHealth)
    {
        if (iHealth <= 0)
        {
            Destroy(this.gameObject);
        }
    }
    
    /// <summary>
    /// Instantiate runs the clone's Awake, which zeroes its collision count, and copies only
    /// serialized fields. The private counter, previous direction and angle are therefore carried
    /// over here, while position and rotation come from Instantiate.
    /// </summary>
    private void Clone(Trail t)
    {
        m_TTL = t.m_TTL;
        m_Damage = t.m_Damage;
		qAngularPos = t.qAngularPos;
		
        m_weapon = t.m_weapon;
        m_nCollision = t.m_nCollision;
        m_vPreviousDir = t.m_vPreviousDir;
		m_colBase = t.m_colBase;
		
		m_transform.parent = t.m_transform.parent;
		m_transform.localScale = t.m_transform.localScale;

		m_rigidbody.velocity = t.m_rigidbody.velocity;
    }
	
	/// <summary>
	/// Only zeroes TTL; the GameObject is removed on the next FixedUpdate.
	/// </summary>
	public void Destroy() // called from weapon
	{
		m_TTL = 0f;
	}
    
    void OnCollisionEnter(Collision col)
    {
        // Damage is truncated to an int, so 2.9 sends 2; objects without ApplyDamage ignore the
        // message.
        col.gameObject.SendMessage("ApplyDamage", (int)m_Damage, SendMessageOptions.DontRequireReceiver);
            
        ContactPoint contact = col.contacts[0];
        Vector3 vPos = contact.point;
        m_weapon.FxHit(vPos, contact.normal);

		
        m_nCollision++;
        // With m_nDestroyOnColl at 3, the third hit ends the trail after the weapon's destroy
        // delay.
        if (m_nCollision >= m_weapon.m_nDestroyOnColl)
        {
            m_rigidbody.angularDrag = 0f;
            Destroy(this.gameObject, m_weapon.m_fDestroyDelay);
            
        }
        else
        {
            // Each surviving hit multiplies damage and size, so a modifier of 0.5 halves both.
            m_Damage *= m_weapon.m_nOnCollModifier;
            m_transform.localScale *= m_weapon.m_nOnCollModifier;

            // Fanning out happens only with more than one split, and the original is destroyed
            // once all clones exist.
            if (m_weapon.m_nSplits > 1)
            {
                Vector3 vNormalized = Vector3.Normalize(m_transform.position);
				
				SceneServer gs = SceneServer.GetInstance();
				PlayerSpaceship player = gs.GetPlayer(); 
                for (int i = 0; i < m_weapon.m_nSplits; i++)
                {
                    // Uniform angle centered on zero: a split angle of 30 gives -15 to 15 degrees.
                    float fSplitRatio = UnityEngine.Random.Range(0f, m_weapon.m_nSplitAngle) - m_weapon.m_nSplitAngle / 2f;
                    Trail t = Instantiate(this, m_transform.position, m_transform.rotation) as Trail; // bullets can slip in a gaps
					// Clones ignore the player, every projectile the weapon lists and the collider
					// just hit, so they do not collide again where they spawn.
					Physics.IgnoreCollision(t.collider, player.collider);
					foreach(Transform T in m_weapon.GetProjectiles())
					{
						Physics.IgnoreCollision(t.collider, T.collider);
					}
					Physics.IgnoreCollision(t.collider, col.collider);
					t.Clone(this);

                    // Turning about the radial axis keeps the velocity tangent to the sphere.
                    Quaternion qChangeRot = Quaternion.AngleAxis(fSplitRatio, vNormalized);
					
                    t.m_rigidbody.velocity = qChangeRot * t.m_rigidbody.velocity ; 
					// The heading follows the turned velocity so the billboard faces the new path
					// at once.
					t.m_vDir = Vector3.Normalize(t.m_rigidbody.velocity);
					t.UpdateBillboard();
                }
                Destroy(this.gameObject);
            }
        }

    }
	/// <summary>
	/// Mirrors OnCollisionEnter for trigger colliders, but has no contact point and so plays no hit
	/// effect.
	/// </summary>
	void OnTriggerEnter(Collider col)
	{
		col.gameObject.SendMessage("ApplyDamage", (int)m_Damage, SendMessageOptions.DontRequireReceiver);
		m_nCollision++;
        if (m_nCollision >= m_weapon.m_nDestroyOnColl)
        {
            m_rigidbody.angularDrag = 0f;
            Destroy(this.gameObject, m_weapon.m_fDestroyDelay);
            
        }
        else
        {
            m_Damage *= m_weapon.m_nOnCollModifier;
            m_transform.localScale *= m_weapon.m_nOnCollModifier;
			
            if (m_weapon.m_nSplits > 1)
            {
                Vector3 vNormalized = Vector3.Normalize(m_transform.position);
				
				SceneServer gs = SceneServer.GetInstance();
				PlayerSpaceship player = gs.GetPlayer(); 
                for (int i = 0; i < m_weapon.m_nSplits; i++)
                {
                    float fSplitRatio = UnityEngine.Random.Range(0f, m_weapon.m_nSplitAngle) - m_weapon.m_nSplitAngle / 2f;
                    Trail t = Instantiate(this, m_transform.position, m_transform.rotation) as Trail;
					Physics.IgnoreCollision(t.collider, player.collider);
					foreach(Transform T in m_weapon.GetProjectiles())
					{
						Physics.IgnoreCollision(t.collider, T.collider);
					}
					Physics.IgnoreCollision(t.collider, col.collider);
					t.Clone(this);
					
                    Quaternion qChangeRot = Quaternion.AngleAxis(fSplitRatio, vNormalized);
					
                    t.m_rigidbody.velocity = qChangeRot * t.m_rigidbody.velocity;  
					t.m_vDir = Vector3.Normalize(t.m_rigidbody.velocity);
					t.UpdateBillboard();
                }
                Destroy(this.gameObject);
            }
		}
	}
}
