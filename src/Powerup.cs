/*
 * A collectible unit that moves onto the level's orbit sphere when it starts and can show a HUD
 * label copied from the scene server's template. When the player ship touches it, it applies one
 * effect chosen by m_type, through either the scene server or the ship. After a pickup it
 * unregisters from the scene server, plays its sound, hides its renderer and children, and is
 * destroyed three seconds later. Update removes an uncollected powerup once its health is gone and
 * spawning is blocked.
 */
using UnityEngine;


//*********************************************************
//Generic Powerup Unit 
//*********************************************************
public class Powerup : Unit {

	/// <summary>
	/// The new modifier hides the Unit fields of the same names, so base Unit code reading them
	/// sees its own copies.
	/// </summary>
	new public Powerup_Type m_type;				//Type of Powerup
	new public Transform	m_prefab;			//Mesh
	
	
	public string m_name;
	public Mesh m_meshGUI;
	public Vector2 m_UVStartGUI;
	public Vector2 m_UVScaleGUI;
	public Vector2 m_ScaleGUI = Vector2.one;
	public float	m_fVal = 1;		//returning float val
	/// <summary>
	/// m_nVal is the score for Points and the Weapon_Type for Weapon, and is passed with m_fVal to
	/// SetPowerDmg for PowerDamage.
	/// </summary>
	public int	m_nVal = 1;			//returning int val
	
	/// <summary>
	/// Set on the first pickup so touches during the three-second destroy delay do nothing.
	/// </summary>
	private bool	m_bIgnoreCollision;

	private HUDText				m_hudText;

	void Awake()
	{
		//Don't spawn the ugly orbit stuff. all powerups are Aligned Towards Player.
		m_bDrawSpawnMarker = false;
		
		m_bDestructable = false;
		
		//do parent too.
		base.Awake();
	}
	
	
	void Start()
	{
		
		fCurrentOrbit = levelAttributes.orbitRadius;
		// Keeps the direction but sets the distance to the orbit radius, e.g. (3,4,0) with radius
		// 10 becomes (6,8,0).
		m_transform.position = Vector3.Normalize( m_transform.position ) * fCurrentOrbit;
		
		
		if(m_name.Length > 0)
		{
			m_hudText = (HUDText) Instantiate (sceneServer.m_baseHUDText);
	
			m_hudText.SetText( m_UVStartGUI, m_UVScaleGUI, m_ScaleGUI );
		
			m_hudText.SetPosition( m_transform.position );
			m_hudText.transform.parent = sceneServer.m_baseHUDText.transform.parent;
			m_hudText.transform.position = sceneServer.m_baseHUDText.transform.position;
		}		
		
		if(m_renderer)
		{
			m_renderer.enabled = true;
		}		
	}	
	
	void Update()
	{
		if(	iHealth <= 0 &&
			sceneServer.m_bSpawnBlocked)
		{
			if(m_hudText)
				Destroy(m_hudText.gameObject);
				
		    sceneServer.RemoveUnit(this);
			Destroy(gameObject);
		}
	}
	
	public override void OnTrailEnter(TrailLT t)
	{
	
	}
	
	public void DestroyHUDText()
	{
		if(m_hudText)
				Destroy(m_hudText.gameObject);	
	}
	
	public override void OnPlayerEnter (PlayerSpaceship p)
	{
		if(m_bIgnoreCollision)
			return;
		
		switch(m_type)
		{
			case Powerup_Type.Points:		{	sceneServer.AddScore(m_nVal, m_transform.position); break;	}
			case Powerup_Type.Life:			{	sceneServer.AddLife(); break; }
			
			case Powerup_Type.Shield:
			{
				// Taking a shield while one is already up detonates the active one before a fresh
				// shield starts.
				if(p.m_bShieldActive)
					sceneServer.DetonateNukeShield();
					
				p.ActivateShield();
				break;
			}
			case Powerup_Type.Weapon:		{	sceneServer.UpgradeWeaponByType((Weapon_Type)m_nVal); break; }
			case Powerup_Type.Nuke:			{	sceneServer.AddNuke(); break; }
			case Powerup_Type.Slasher:		{	break; }
			case Powerup_Type.PowerDamage: 	{p.SetPowerDmg(m_fVal, m_nVal); break; }
		}
		
		
		if(m_hudText)
			Destroy(m_hudText.gameObject);
			
		sceneServer.RemoveUnit(this);
		// The delay keeps the object, and so its audio source, alive while the pickup sound plays.
		Destroy(gameObject, 3.0f);
		
		//Feedback
		audio.Play();
		
		//all future collisions will be ignored.
		m_bIgnoreCollision = true;
		
		if(m_renderer)
			m_renderer.enabled = false;
			
		foreach( Transform child in transform )
		{
			child.active = false;
		}
	}
}
