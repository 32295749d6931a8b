using UnityEngine;

//*********************************************************
//SmartSpawn
//*********************************************************
public class Spawn : Unit {
	
	/// <summary>
	/// Units still to spawn. It counts down by one with each spawn and also sizes the built pool.
	/// </summary>
	public int 				m_nUnits = 1;
	public float 			m_fDelay = 0.1f;
	public float			m_fRangeStart;
	public float			m_fRangeEnd = 10;
	public float			m_fAngleStart;
	public float			m_fAngleEnd = 360;
	public bool				m_bRandomPos;
	public Spawn_Type		m_type = Spawn_Type.Circle;
	
	
	public Transform[]		m_pObjects;					//Prefab
	public Transform		m_pOnSpawnFX;				//OnSpawn, instantiates at position of spawn.
	public Transform		m_pOnLastSpawnFX;			//OnLastSpawn, instantiates at position of spawn.
	
	
	public float			m_fForceSpeedMin;
	public float			m_fForceSpeedMax;
	public bool				m_bForceSpeed;
	
	public bool				m_bSpawnPowerup;
	public bool				m_bForcePowerup;
	public Powerup			m_ForcedPowerup;
	
	public bool				m_bTrackPlayer;
	public bool				m_bBuild;
	public Unit[]			m_BuiltUnits;
	public int				m_nStaticUnits;
	/// <summary>
	/// Starting at -1 lets the first spawn pass the delay check as soon as spawning starts.
	/// </summary>
	private float 			m_fLastSpawnTime = -1;
	private float 			m_fRangeCurrent;
	private float 			m_fRangeDelta;
	private float 			m_fAngleCurrent;
	private float 			m_fAngleDelta;
	
	private int 			m_nUnitsActive = 1;
	
	private int				m_nPowerupNum;
	
	private Vector3 		m_vCurrentPos;
	private Vector3 		m_vDeltaPos;
	private Quaternion 		m_qStart;
	private Quaternion 		m_qEnd;
	
	private int				m_nUnitsTotal;
	private bool			m_bSpawned;
	private int 			m_nCurrentUnit;
	
	void Awake()
	{
		//Don't spawn the ugly orbit stuff. all spawns are static positons or attatchements
		m_bDrawSpawnMarker = false;
		
		//We Don't want to move us around - the _AlignedTowardsPlayer Transform will position us at params.fCurrentOrbit
		m_bMovable = false;
		
		//We need 0 speed in case we are a child. we hate awkward derived spawns
		fSpeedMin = 0;
		fSpeedMax = 0;
		fAccel = 0;
		m_nCurrentUnit = 0;
		
		// Built spawns skip Unit.Awake, and BuildSpawnInit fills the same references instead.
		if(!m_bBuild)
			base.Awake();
	}
	
	//Set up the spawn, interally transform becomes deprecated, Unit will control the transform. which in our case is inside an _AlignedTowardsPlayer
	public void Start()
	{
		//Build doesn't use Unit::Start
		if(!m_bBuild)
		{
			base.Start();
			
			m_fRangeCurrent = m_fRangeStart;
			m_fAngleCurrent = m_fAngleStart;
			
			// The deltas spread units evenly. Angles 0 to 360 over 4 units give 90 degree steps,
			// placing units at 0, 90, 180 and 270, so the end value is never reached.
			m_fRangeDelta = (m_fRangeEnd - m_fRangeStart) / m_nUnits;
			m_fAngleDelta = (m_fAngleEnd - m_fAngleStart) / m_nUnits;
		
			fCurrentOrbit = fTargetOrbit;
		}
		else
			m_bSpawned = true;
		
		m_bDrawSpawnMarker = false;
		// The total is taken before m_nUnits counts down, and Line spacing divides by it.
		m_nUnitsTotal = m_nUnits;
		
		if(m_pOnSpawnFX)
			Instantiate(m_pOnSpawnFX, m_transform.position, m_transform.rotation);
		
		// DecUnits destroys this spawn when the active count reaches zero.
		m_nUnitsActive = m_nUnits;
		
		if(m_bSpawnPowerup)
		{
			// The powerup goes to the unit spawned while m_nUnits equals this index plus one. With
			// 5 units and index 2, that is the third unit spawned.
			m_nPowerupNum = Random.Range(0, m_nUnits);
		}
		
	}
	
	void FixedUpdate()
	{
		//if there is no spawn blocking then we can spawn ;)
		if(!sceneServer.m_bSpawnBlocked)
		{
			//Got a delay before spawning?
			if(m_fSpawnDelay > 0){
				m_fSpawnDelay -= Time.deltaTime;
				return;
			}
			
			
			//Check counter
			float t = Time.time;
			
			// At most one unit spawns per call, at least m_fDelay seconds apart, and only after
			// m_bSpawned is set.
			if( 0 < m_nUnits &&
				(m_fLastSpawnTime + m_fDelay) <= t && 
				m_bSpawned)
			{
				
				if(m_bBuild)
				{
					//Build... 
					SetSpawnBuilt();
				}
				else
				{
					//Track player?
					if(m_bTrackPlayer)
						qAngularPos = pPlayer.GetAngularPos();
				
					SetSpawn();
				}
				
					
				//Reset for next time		
				m_fLastSpawnTime = t;
			}
		}
		 
	}
	
	//Call from Sectionctrl on awake. Sets up Spawn object using pooled approach from (m_BuiltUnits)
	public void BuildSpawnInit()
	{
		// These are the references Unit.Awake would set, which built spawns skip.
		if(renderer)
			 m_renderer = renderer;
			
		if(collider)
			 m_collider = (SphereCollider) collider;
			
		if(rigidbody)
			 m_rigidbody = rigidbody;
			
		if(transform)
			 m_transform = transform;
			
		sceneServer = SceneServer.GetInstance();
		
		//Init parameters.
		m_transform.rotation = Quaternion.identity;
		qAngularPos = Quaternion.identity;			
		
		m_nCurrentUnit = 0;
		// The pool is sized from m_nUnits before BuildSpawn counts it down.
		m_BuiltUnits = new Unit[m_nUnits];
		
		// Start runs while m_bBuild is still false, so ranges and deltas are initialised; the flag
		// is set only afterwards.
		Start();
		
		OnSpawned();
		m_bBuild = true;
	}
	
	
	private void SetSpawnBuilt()
	{
		//Grab unit from pool
		Unit unit = m_BuiltUnits[m_nCurrentUnit++];
		// An empty pool slot still uses up one unit count.
		if(unit)
		{
			//Position within Parent Spawn - its offset from our center
			unit.transform.parent = m_transform;
			qAngularPos = unit.qAngularPos;
			unit.gameObject.active = true;
			
			// The stored offset is applied on top of the player's current angular position.
			unit.UpdateAngularPos( pPlayer.GetAngularPos() * qAngularPos );
			
			unit.ShowSpawnMarker();
			
			//Its a permenant unit if TTL -1 or 0
			if(unit.m_fTTL < 1)
				unit.m_fTTL = -1;
					
			//Forces setup
			switch(m_OrientationType)
			{
				case Orientation_Type.WorldSpace: 	unit.SetSpeed(m_vSpeed);		break;
				default: break;
			}
			
			if(m_bForceSpeed)
				unit.SetMinMaxSpeed( m_fForceSpeedMin, m_fForceSpeedMax );
			
			//Force Powerup
			if(m_bSpawnPowerup && (m_nPowerupNum+1) == m_nUnits)
			{
				if(m_bForcePowerup)
					unit.SetPowerup( sceneServer.ForcePowerup(m_ForcedPowerup) );	//SMART Powerups
				else
					unit.SetPowerup( sceneServer.RandomizePowerup() ); 				//SMART Powerups
			}
			
			// Static units lower the active count as soon as they appear.
			if(unit.IsStatic())
				DecUnits();
		}
		
		
		m_nUnits -= 1;
	}
	
	//Build
	public void BuildSpawn()
	{
		Vector3 vPos 	= m_transform.position;
		Quaternion qDir = qAngularPos;
		
		switch(m_type)
		{	
			case Spawn_Type.Circle:
				
				Quaternion q;
				
				if(m_bRandomPos)
				{	
					float closest = 90.0f;
					
					// Up to 100 random directions are tried, looking for one more than 5 degrees
					// from every existing child. After 100 tries the last candidate is used
					// anyway.
					for(int attempt=0; attempt<100; attempt++)
					{	
						q = Quaternion.Euler( 0 , 0, Random.Range( 0f, 360f ) );
						q *= Quaternion.Euler( Random.Range(m_fRangeStart, m_fRangeEnd), 0, 0 );
						qDir = qAngularPos * q;
						
						// Starting at 90 lets a spawn with no children accept its first candidate.
						closest = 90.0f;
						foreach(Transform sibling in transform)
						{
							//distance of this unit
							Unit u = (Unit)sibling.GetComponent(typeof(Unit));
							float angle = Quaternion.Angle(u.qAngularPos, qDir);
								
							//close---------- is it too close?
							if(angle < closest)
								closest = angle;
						}
						
						
						//Found Ok Space?
						if(closest > 5.0f)
							break;
						else
							Debug.Log("Low Angle - retry " + (attempt+1));
					}
		             
		    	}else
		    	{
		    		// Roll around z picks the angle around the centre and pitch around x picks the
		    		// distance from it. Both advance by their per-unit deltas.
		    		q = Quaternion.Euler( 0 , 0, m_fAngleCurrent );
					m_fAngleCurrent += m_fAngleDelta;
				
					q *= Quaternion.Euler( m_fRangeCurrent, 0, 0 );
					m_fRangeCurrent += m_fRangeDelta;
					qDir *= q;
		    	}
				
			break;
			
			case Spawn_Type.Point:
			
			break;
			
			case Spawn_Type.Line:
			
				qDir = Quaternion.identity;
				
				// f is the fraction already spawned. With a total of 4, remaining counts 4, 3, 2,
				// 1 give 0, 0.25, 0.5, 0.75, so m_qEnd itself is never reached.
				float f = (float) m_nUnitsTotal - m_nUnits;
				f /= m_nUnitsTotal;
				
				
				f = Mathf.Clamp(f, 0, 1);
				
				qDir = Quaternion.Lerp(m_qStart, m_qEnd, f);

			break;
			
			case Spawn_Type.Line2:
			qDir = Quaternion.identity;
				qDir = m_qStart;
				
				// Each spawn composes m_qEnd onto m_qStart once more, so every unit sits one step
				// further along.
				m_qStart *= m_qEnd;
			break;
		}
			
		//pick a random object?
		int i = Random.Range(0, m_pObjects.Length);
		
		// A null prefab entry still counts down m_nUnits.
		if(m_pObjects[i])
		{
			Transform child = (Transform) Instantiate(m_pObjects[i], vPos, m_transform.rotation);
				
			//if child, get the unit to set parent info
			if(child)
			{
				child.position = vPos;
				child.rotation = m_transform.rotation;
				
				Unit unit = (Unit)child.GetComponent(typeof(Unit));
				
				//position within Parent spawn
				child.parent = transform;
				unit.InitAngularPos(qDir);
				
				unit.m_fTTL = m_fTTL;
				
			
				//Forces setup
				switch(m_OrientationType)
				{
					case Orientation_Type.WorldSpace: 	unit.SetSpeed(m_vSpeed);		break;
					default: break;
				}
				
				
				if(m_bForceSpeed)
					unit.SetMinMaxSpeed( new Vector2(m_fForceSpeedMin, m_fForceSpeedMax) );
				
				
				// Children on layer 12 are flagged static and counted.
				if(child.gameObject.layer == 12)
				{
					unit.m_bStaticUnit = true;
					m_nStaticUnits++;
				}
				
				
				unit.Build();
				
				//Disable the child for later use/instantiation when building a level.
				child.active = false;
				m_BuiltUnits[m_nCurrentUnit++] = unit;
			}
		}
		
		m_nUnits--;
	}
	
	private void SetSpawn()
	{			
		Vector3 vPos 	= m_transform.position;
		Quaternion qDir = qAngularPos;
		
		switch(m_type)
		{	
			case Spawn_Type.Circle:
				
				Quaternion q;
				
				if(m_bRandomPos)
				{	
					q = Quaternion.Euler( 0 , 0, Random.Range( 0f, 360f ) );
					q *= Quaternion.Euler( Random.Range(m_fRangeStart, m_fRangeEnd), 0, 0 );
					// Unlike BuildSpawn, this random placement makes no spacing check.
					qDir *= q;
				}
				else
				{
					q = Quaternion.Euler( 0 , 0, m_fAngleCurrent );
					m_fAngleCurrent += m_fAngleDelta;
				
					q *= Quaternion.Euler( m_fRangeCurrent, 0, 0 );
					m_fRangeCurrent += m_fRangeDelta;
					qDir *= q;
				}
				
			break;
			
			case Spawn_Type.Point:
			
			break;
			
			case Spawn_Type.Line:
			
				qDir = Quaternion.identity;
				
				float f = (float) m_nUnitsTotal - m_nUnits;
				f /= m_nUnitsTotal;
				
				
				f = Mathf.Clamp(f, 0, 1);
				
				qDir = Quaternion.Lerp(m_qStart, m_qEnd, f);

			break;
			
			case Spawn_Type.Line2:
			qDir = Quaternion.identity;
				qDir = m_qStart;
				
				m_qStart *= m_qEnd;
			break;
		}
			
		//pick a random object?
		int i = Random.Range(0, m_pObjects.Length);
		
		if(m_pObjects[i])
		{
			Transform child = null;
			
			//Create a new instance
			child = (Transform) Instantiate(m_pObjects[i], vPos, m_transform.rotation);
				
			//if child, get the unit to set parent info
			if(child)
			{
				Unit unit = (Unit)child.GetComponent(typeof(Unit));
				
				//position within Parent spawn
				unit.SetParent(transform);
				unit.SetAngularPos(qDir);
				
				unit.m_fTTL = m_fTTL;
				
			
				//Forces setup
				switch(m_OrientationType)
				{
					case Orientation_Type.WorldSpace: 	unit.SetSpeed(m_vSpeed);		break;
					default: break;
				}
				
				if(m_bForceSpeed)
					unit.SetMinMaxSpeed( new Vector2(m_fForceSpeedMin, m_fForceSpeedMax) );
				
				//Force Powerup
				if(m_bSpawnPowerup && (m_nPowerupNum+1) == m_nUnits)
				{
					if(m_bForcePowerup)
						unit.SetPowerup( sceneServer.ForcePowerup(m_ForcedPowerup) );	//SMART Powerups
					else
						unit.SetPowerup( sceneServer.RandomizePowerup() ); 				//SMART Powerups
				}
				
				if(unit.IsStatic())
					DecUnits();
			}
		}
		
		
		// The last-spawn effect fires when the remaining count reaches zero.
		if( (m_nUnits -= 1) <= 0 && m_pOnLastSpawnFX)
		    	Instantiate(m_pOnLastSpawnFX, m_transform.position, m_transform.rotation);
	}
	
	
	public override bool IsMovable()
	{
		return false;
	}
	public override bool IsDestructable()
	{
		return false;
	}
	
	void DecUnits()
	{
	    // The parent is told first, so enclosing spawns count down their own active units.
	    m_transform.parent.SendMessage("DecUnits", SendMessageOptions.DontRequireReceiver);
	    
	    //Destroy us?
	  	if( (m_nUnitsActive -= 1) <= 0)
			Destroy(gameObject);
	}
	
	void DecUnits(Vector3 vPos)
	{
	    m_transform.parent.SendMessage("DecUnits", SendMessageOptions.DontRequireReceiver);
	    
	    //Destroy us?
	  	if( (m_nUnitsActive -= 1) <= 0)
	  	{
	  		// The bonus is given only if the bonus timer is still running when the last unit goes.
	  		if(m_fBonusTimer > 0)
	  			sceneServer.AddBonusScore( m_nBonusScore, vPos );
	  			
	  		Destroy(gameObject);
	  	}
			
	}
	
	public void OnDrawGizmos()
	{
		Gizmos.DrawIcon(transform.position, "Spawn.tiff");
	}
	
	//Keeps track of how many units we'll be running
	void AddChild(Transform t)
	{
		// Counting the new child keeps this spawn alive until that child is also gone.
		m_nUnitsActive++;
		t.parent = m_transform;
	}
	
	public override void OnSpawned ()
	{
		switch(m_type)
		{	
			case Spawn_Type.Circle:
				
			break;
			
			case Spawn_Type.Point:
			
			break;
			
			case Spawn_Type.Line:
			{
			
				// Both line ends become rotations from the spawn's forward direction to each end
				// direction, composed with the forward-to-up axis. Spawned units are lerped
				// between them.
				Vector3 vUp = qAngularPos * Vector3.forward;
				Quaternion axis = Quaternion.FromToRotation(Vector3.forward, vUp);
				
				m_qStart = Quaternion.Euler( 0 , 0, m_fAngleStart );
				m_qStart *= Quaternion.Euler( m_fRangeStart, 0, 0 );
				
				m_qStart = qAngularPos * m_qStart;
				
				m_vCurrentPos = m_qStart * Vector3.forward;
				
				
				m_qStart = Quaternion.FromToRotation(vUp, m_vCurrentPos);
				m_qStart *= axis;
				
				           
				//End
				m_qEnd = Quaternion.Euler( 0 , 0, m_fAngleEnd );
				m_qEnd *= Quaternion.Euler( m_fRangeEnd, 0, 0 );
				
				m_qEnd = qAngularPos * m_qEnd;
				
				m_vCurrentPos = m_qEnd * Vector3.forward;
				
				m_qEnd = Quaternion.FromToRotation(vUp, m_vCurrentPos);
				m_qEnd *= axis;			
				
				
			}
			break;
			
			case Spawn_Type.Line2:
			{
			
				Vector3 vUp = qAngularPos * Vector3.forward;
				Quaternion axis = Quaternion.FromToRotation(Vector3.forward, vUp);
				
				m_qStart = Quaternion.Euler( 0 , 0, m_fAngleStart );
				m_qStart *= Quaternion.Euler( m_fRangeStart, 0, 0 );
				
				m_qStart = qAngularPos * m_qStart;
				
				m_vCurrentPos = m_qStart * Vector3.forward;
				
				m_qStart = Quaternion.FromToRotation(vUp, m_vCurrentPos);
				m_qStart *= axis;			
				           
				//End
				m_qEnd = Quaternion.Euler( 0 , 0, m_fAngleEnd );
				m_qEnd *= Quaternion.Euler( m_fRangeEnd, 0, 0 );
				
				// Unlike Line, the end here is not multiplied by qAngularPos, so m_qEnd is a
				// relative step rotation rather than an end point.
				m_vCurrentPos = m_qEnd * Vector3.forward;
				
				m_qEnd = Quaternion.FromToRotation(Vector3.forward, m_vCurrentPos);
			}
			break;
		}
		
		m_bSpawned = true;
	}	
}
