/*
 * A fixed-size pool of TrailLT projectile records that a scene-wide singleton drives each physics
 * step and each frame. BuildTrail turns a Trail prefab into a template TrailLT holding shared
 * physics, scale and UV data, and AddTrail copies such a template into the next free preallocated
 * slot. Active trails always fill slots 0 to m_nLast-1: removal copies the last active trail into
 * the freed slot and shrinks the count. Start must run before any AddTrail, because it allocates
 * the slots and sets TrailLT's static pool, orbit and camera references.
 */
using UnityEngine;

public class TrailPool : MonoBehaviour {
	public int 						NumTrails;
	private int						m_nLast;
	private TrailLT[] 				m_Trails;
	private Transform				m_Projectiles;
	
	/// <summary>
	/// Cached by GetInstance and cleared in OnDisable, so a later call searches the scene again.
	/// </summary>
	private static TrailPool  instance;
	private static Transform        m_Camera;
	
	private float					m_fStepSize;
	private float					m_fTotalStepSize;
	
	public static TrailPool GetInstance()
	{
		if(!instance)
		{
			instance = (TrailPool) FindObjectOfType(typeof (TrailPool));
			if(!instance)
			{
				Debug.LogWarning("There needs to be one active TrailPool script on a GameObject in your scene.");
			}
		}
		return instance;
	}
	
	void OnDisable()
	{
		instance = null;
	}
	
	public TrailLT BuildTrail(Trail t)
	{
		TrailLT tTrailLT = new TrailLT();
		TrailLTparams tParams = new TrailLTparams();
		MeshFilter meshFilter = (MeshFilter) t.GetComponent(typeof(MeshFilter));
		Vector3 ext = meshFilter.mesh.bounds.extents;
		
		tParams.m_fMass = t.rigidbody.mass;
		// Drag is divided by mass and multiplied by the squared fixed step, e.g. drag 1, mass 2
		// and step 0.02 give 1 * 0.5 * 0.0004 = 0.0002.
		tParams.m_fDrag = t.rigidbody.drag * (1.0f / tParams.m_fMass ) * Time.fixedDeltaTime * Time.fixedDeltaTime;
		
		SphereCollider cols = (SphereCollider) t.collider;
		tParams.m_fRadius = cols.radius;
		
		tParams.m_fDamage = t.m_Damage;
		// Mesh extents times local scale, enlarged by half again.
		tParams.m_vScale = Vector3.Scale(ext, t.transform.localScale) * 1.5f;
		tParams.m_vScaleGlow = Vector3.one * tParams.m_vScale.x * t.m_GlowScale;
		tParams.m_typeBillboard = t.m_typeBillboard;
		tParams.m_weapon = t.m_weapon;
		
		tParams.m_trailPrefab = t;
		tParams.m_colBase = t.m_colBase;
		
		tParams.m_mesh = meshFilter.mesh;
		tParams.m_material = t.renderer.sharedMaterial;
		tParams.m_template = tTrailLT;
		
		tParams.m_GlowMesh = t.m_GlowMesh;
		
		//Calculate UV
		Vector2 uvStart = tParams.m_GlowMesh.uv[0];
		Vector2 uvEnd = uvStart;
 		// Finds the bounding box of the first four glow-mesh UVs, so the mesh needs at least four.
 		// For example, (0.5,0.25), (0.75,0.25), (0.5,0.5) and (0.75,0.5) give a start of
 		// (0.5,0.25) and a scale of (0.25,0.25).
 		for(int i=1; i<4; i++)
 		{
 			uvStart = Vector2.Min( uvStart, tParams.m_GlowMesh.uv[i] );
 			uvEnd   = Vector2.Max( uvEnd  , tParams.m_GlowMesh.uv[i] );
 		}
 		
 		//Dif Start
 		tParams.m_uvGlowStart = uvStart;
 		tParams.m_uvGlowScale = uvEnd - uvStart;
 		
 		//Calculate UV
		uvStart = tParams.m_mesh.uv[0];
		uvEnd = uvStart;
 		for(int i=1; i<4; i++)
 		{
 			uvStart = Vector2.Min( uvStart, tParams.m_mesh.uv[i] );
 			uvEnd   = Vector2.Max( uvEnd  , tParams.m_mesh.uv[i] );
 		}
 		
 		//Dif Start
 		tParams.m_uvNormalStart = uvStart;
 		tParams.m_uvNormalScale = uvEnd - uvStart;
 		
		tTrailLT.m_params = tParams;
		tTrailLT.m_TTL = t.m_TTL;
		// For example, radius 0.5 and a unit local scale, whose magnitude is about 1.732, give a
		// size of about 0.866.
		tTrailLT.m_fSize = tParams.m_fRadius * t.transform.localScale.magnitude;
		
		return tTrailLT;
	}
	
	public TrailLT AddTrail(TrailLT t) {
		
		// A slot is filled only while fewer than NumTrails-1 are in use; a full pool hands out none.
		if(m_nLast < NumTrails-1)
		{
			TrailLT tNew;
			// Reuses the preallocated object in place and resets its per-shot state, so a slot
			// keeps no leftovers from its last trail.
			tNew = m_Trails[m_nLast];
			tNew.m_params = t.m_params;
			tNew.m_TTL = t.m_TTL;
			tNew.m_fSize = t.m_fSize;
			
			tNew.m_bDestroyed = false;
			
			tNew.m_bPosChanged = false;
			
			tNew.m_lastTouch = null;
			
			tNew.m_bRender = true;
			tNew.m_nCollision = 0;
			
			tNew.m_fFlashTime = 0;
			tNew.m_fFlashStep = 0.2f;
			tNew.m_nStepCurrent = 0;
			
			tNew.m_meshRender = tNew.m_params.m_mesh;
			
			tNew.m_fScaleModifier = 1.0f;
			tNew.m_vScale = t.m_params.m_vScale;
			
			m_Trails[m_nLast] = tNew;
			
			tNew.Start();
			// Returns the slot's object and then advances m_nLast past it.
			return m_Trails[m_nLast++];
		}
		
		return null;
  	}
  	
  	private void Clone(int src_idx, int dst_idx)
  	{
  		TrailLT src, dst;
  		
  		src = m_Trails[Mathf.Clamp(src_idx, 0, m_nLast-1) ];
  		dst = m_Trails[Mathf.Clamp(dst_idx, 0, m_nLast-1) ];
		
  		dst.m_params = src.m_params;
  		
		dst.m_TTL = src.m_TTL;
		// m_nIDX is not copied, so each object keeps the index of the slot it lives in.
		dst.m_qAngularPos = src.m_qAngularPos;
		
		dst.m_qAngularSpeed = src.m_qAngularSpeed;
		dst.m_qRotation = src.m_qRotation;
		
		dst.m_vPosition = src.m_vPosition;
		
		dst.m_vDir = src.m_vDir;
		dst.m_vScale = src.m_vScale;
		
		dst.m_fDamage = src.m_fDamage;
		
		dst.m_nCollision = src.m_nCollision;
		dst.m_bPlayerOwner = src.m_bPlayerOwner;
		dst.m_owner = src.m_owner;
		
		dst.m_fSize = src.m_fSize;
		
		dst.m_bDestroyed = src.m_bDestroyed;
		
		dst.m_bPosChanged = src.m_bPosChanged;
		
		dst.m_nStepCol = src.m_nStepCol;
		dst.m_nStepCurrent = src.m_nStepCurrent;
		
		dst.m_bRender = src.m_bRender;
		
		dst.m_vSpeed = src.m_vSpeed;
		dst.m_vRight = src.m_vRight;
		dst.m_vUp = src.m_vUp;
		
		dst.m_fSpeed = src.m_fSpeed;
		
		dst.m_lastTouch = src.m_lastTouch;
		
		dst.m_fFlashTime = src.m_fFlashTime;
		dst.m_fFlashStep = src.m_fFlashStep;
		
		dst.m_meshRender = src.m_meshRender;
		
		dst.m_fScaleModifier = src.m_fScaleModifier;
		
		dst.m_uvStart = src.m_uvStart;
		dst.m_uvScale = src.m_uvScale;
		
		m_Trails[dst_idx] = dst;
  	}
  	
  	public void RemoveTrail(TrailLT t)
  	{
  		if((m_nLast-1) != t.m_nIDX)
  		{
  			// Moves the last active trail's data into the removed trail's slot so the active range
  			// stays packed.
  			Clone((m_nLast-1), t.m_nIDX);
  		}
  		
  		// The vacated last slot is marked with zero TTL.
  		m_Trails[--m_nLast].m_TTL = 0;
  	}
  	
  	void Start () {
	
	    LevelAttributes la = LevelAttributes.GetInstance();
		
  		TrailLT.m_Pool = this;

		TrailLT.m_fOrbit = la.orbitRadius;
		TrailLT.m_Camera  = Camera.main.transform;
		
		m_Camera  = Camera.main.transform;
		
		m_Trails = new TrailLT[NumTrails];
		m_nLast = 0;
		
		//Populate it with TrailLT
		for(int i=0; i<NumTrails;i++)
		{
			m_Trails[i] = new TrailLT();	
			// Each object's m_nIDX is fixed to its slot and is what RemoveTrail uses to find it.
			m_Trails[i].m_nIDX = i;
		}
		
		m_fStepSize = Time.fixedDeltaTime * 0.5f;
		m_fTotalStepSize = 0;
	}
	
	void FixedUpdate()
  	{
    	// Inside FixedUpdate, Unity's Time.deltaTime returns the fixed timestep.
    	float t = Time.deltaTime;
		
		for(int i=0; i<m_nLast; i++)
			m_Trails[i].FixedUpdate(t);

		// Iterates backwards because each removal moves the last trail, which has already been
		// checked, into index i.
		for(int i=m_nLast-1; i>=0; i--)
		{
			if(m_Trails[i].m_bDestroyed)
			{
				RemoveTrail(m_Trails[i]);
			}
		}	
  	}

  	void LateUpdate () {
  		for(int i=0; i<m_nLast; i++)
  		{
  			// Runs after all Update calls, so each trail is drawn with that frame's positions.
  			m_Trails[i].Render(Time.deltaTime);
  		}
  	}
  	
  	public void Cleanup()
	{
		for(int i=0; i<m_nLast; i++)
		{
			m_Trails[i].m_TTL = 0;
		}
		// Resetting the count makes every slot available to AddTrail again.
		m_nLast = 0;
	}
	
	public void OnNuke()
	{
		// Only trails not owned by the player are expired. Unlike Cleanup, m_nLast is left
		// unchanged.
		for(int i=0; i<m_nLast; i++)
		{
			if(!m_Trails[i].m_bPlayerOwner)
				m_Trails[i].m_TTL = 0;
		}
	}
}
