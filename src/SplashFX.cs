/*
 * Runs an animated splash made of indexed layer objects, then loads the menu scene. Start writes
 * default preferences, records each layer's resting position and moves layers 3 and 5 away, and
 * FixedUpdate eases them back in a chain: layer 7 fading past 0.6 alpha lets layer 3 slide in,
 * layer 3 arriving lets layer 5 scroll, and that starts layer 6's pulsing animation. The static
 * FadeOut or the m_fLoadDelay countdown in Update sets a shared flag. FixedUpdate then dims layer
 * 7, drops layer 0 in and starts LoadMenu once.
 */
using UnityEngine;
using System.Collections;

public class SplashFX : MonoBehaviour {
	/// <summary>
	/// Needs at least nine entries, because Start and FixedUpdate address layers 0 and 3 through 8
	/// by index.
	/// </summary>
	public		GameObject[]	m_Layers;	
	/// <summary>
	/// Static and shared by every SplashFX. Start sets it, and FixedUpdate clears it when it starts
	/// LoadMenu, so the menu is requested once.
	/// </summary>
	public	 	static bool		m_bActive = false;
	
	public		float			m_BloomMin;
	public		float			m_BloomMax;
	public		bool			m_BloomSoft;
	private		float			m_fBloomIntens;
	
	private		AssetBundle 	m_assetBundle;
	private		bool			m_bLoaded	=	false;
	private		bool			m_bFadeLoading = false;
	/// <summary>
	/// Resting local positions, captured in Start before layers 3 and 5 are moved away; FixedUpdate
	/// eases those layers back toward them.
	/// </summary>
	private		Vector3[]		m_TargetPositions;
	private		Object[]		m_bundleObjects;
	public		float			m_fLoadDelay;		//second delay before load the intro and to the menu
	
	private static bool			m_bFadeOut = false;
	
	void		Start ()
	{
		// Layer 0 stays hidden until the fade-out has dimmed layer 7 to 0.25 alpha.
		m_Layers[0].gameObject.active		= false;

		m_fBloomIntens		=	m_BloomMin;
	
		m_bActive			=	true;
		m_bFadeOut			=	false;					
		
		// set default data preferences
		if (PlayerPrefs.HasKey("optionJoystickSens") == false)
		{
			PlayerPrefs.SetFloat("optionJoystickSens", 20.0f);
			PlayerPrefs.SetInt("optionAutopause", 1);
		}
		
		// GetInt returns the default 1 when the key is absent, so a fresh install runs
		// FirstTimeSetup.
		if (PlayerPrefs.GetInt("firstTimeStart",1) > 0)
		{
			FirstTimeSetup();
		}

		// preallocate lots of memory to help us avoid garbage collection during gameplay
		object[] objMemoryHandler = new object[2048];
		for (int i = 0; i < 2048; i++)
		    objMemoryHandler[i] = new byte[1024];
	    // allow cleanup of the memory after we're done preallocating
	    objMemoryHandler = null;

		m_TargetPositions	=	new Vector3[m_Layers.Length];
		for(int i = 0; i<m_Layers.Length; i++)
		{
			m_TargetPositions[i] = m_Layers[i].transform.localPosition;
		}
		
		// Layer 3 starts 5 units right of its rest and layer 5 one unit below; FixedUpdate slides
		// them back in that order.
		m_Layers[3].transform.localPosition	=	5.0f	* Vector3.right		+ 	m_TargetPositions[3];
		m_Layers[5].transform.localPosition	=	-1.0f	* Vector3.up		+	m_TargetPositions[5];
		
		Color color					=	m_Layers[6].renderer.material.color;
		color.a						 = 0.0f;
		m_Layers[6].renderer.material.color = color;
		
		
		
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			SceneServer.EnablePostprocessing( m_fBloomIntens, !m_BloomSoft );
			SceneServer.EnablePostprocessingA( true );
		}
		
		// Set a speed for the intro animations
		foreach (AnimationState aState in m_Layers[4].animation)
			aState.speed = 0.5f;
		foreach (AnimationState aState in m_Layers[8].animation)
			aState.speed = 0.5f;
	}
	
	// This function has been made to setup the graphics and optimization tables
	// all representing the TableID
	// 
	// Table0 : for tablets or fast devices
	// Table1	: For phones with 512MB RAM and/or very high fill rate (nGear)
	// Table2	: For Wiko Slide (average devices) 
	private void FirstTimeSetup()
	{
		int	TableID	=	0;

		
		// Fixed at 2, so only the case 2 values below are written.
		TableID	= 2;
		


		
		PlayerPrefs.SetFloat("optionSFXVol",100);
		PlayerPrefs.SetFloat("optionMusicVol",100);
		PlayerPrefs.SetInt("optionStereoscopy",0);
		PlayerPrefs.SetInt("optionStereoCam",0);
		PlayerPrefs.SetFloat("option3DEyesDist",2.0f);
		PlayerPrefs.SetFloat("option3DTargetDist",7.0f);
		PlayerPrefs.SetInt("gameLifes",0);
		PlayerPrefs.SetInt("gameMode",(int)Game_Mode.ArcadeHard);
		PlayerPrefs.SetInt("gameActivePhase",0);
		PlayerPrefs.SetInt("startLevel",0);
		PlayerPrefs.SetInt("optionRanking",1);
		PlayerPrefs.SetInt("optionWepAutochange",1);
		PlayerPrefs.SetInt("optionScreenOrientation",0);
		PlayerPrefs.SetFloat("optionCamPosDelay",50.0f);
		PlayerPrefs.SetFloat("optionCamRotDelay",50.0f);
		PlayerPrefs.SetInt("optionAutopause",1);
		PlayerPrefs.SetFloat("optionJoystickSens",20.0f);
		
		switch (TableID)
		{
		case	0:	
			PlayerPrefs.SetInt("optionSkybox",2);
			PlayerPrefs.SetInt("optionDetailsAtmospheres",2);
			PlayerPrefs.SetInt("optionDetailsPlanets",1);
			PlayerPrefs.SetInt("optionDetailsUnits",1);
			PlayerPrefs.SetInt("optionFlare",1);
			PlayerPrefs.SetInt("optionParticles",1);
			PlayerPrefs.SetInt("optionBloomType",0);
			PlayerPrefs.SetInt("optionDetailsBloom",0);
			PlayerPrefs.SetFloat("optionDetailsBloomIntens",50.0f);
			PlayerPrefs.SetInt("optionDetailsLevel",1);
			PlayerPrefs.SetInt("optionShowScores",0);
			break;
		case	1:	
			PlayerPrefs.SetInt("optionSkybox",2);
			PlayerPrefs.SetInt("optionDetailsAtmospheres",3);
			PlayerPrefs.SetInt("optionDetailsPlanets",2);
			PlayerPrefs.SetInt("optionDetailsUnits",2);
			PlayerPrefs.SetInt("optionFlare",1);
			PlayerPrefs.SetInt("optionParticles",2);
			PlayerPrefs.SetInt("optionBloomType",0);
			PlayerPrefs.SetInt("optionDetailsBloom",0);
			PlayerPrefs.SetFloat("optionDetailsBloomIntens",50.0f);
			PlayerPrefs.SetInt("optionDetailsLevel",2);
			PlayerPrefs.SetInt("optionShowScores",0);
			break;
		case	2:	
			PlayerPrefs.SetInt("optionSkybox",2);
			PlayerPrefs.SetInt("optionDetailsAtmospheres",3);
			PlayerPrefs.SetInt("optionDetailsPlanets",2);
			PlayerPrefs.SetInt("optionDetailsUnits",2);
			PlayerPrefs.SetInt("optionFlare",1);
			PlayerPrefs.SetInt("optionParticles",2);
			PlayerPrefs.SetInt("optionBloomType",1);
			PlayerPrefs.SetInt("optionDetailsBloom",2);
			PlayerPrefs.SetFloat("optionDetailsBloomIntens",50.0f);
			PlayerPrefs.SetInt("optionDetailsLevel",3);
			PlayerPrefs.SetInt("optionShowScores", 1);
			break;
			}

		
	}
	
	public static void FadeOut()
	{
		m_bFadeOut	=	true;
	
	}
	
	void FixedUpdate()
	{
		Color 	color			= Color.white;
		bool	allowScroll		= false;
		Vector3	position		= Vector3.zero;
		bool	allowAppear		= false;
		
		// With m_BloomMax at zero the bloom stays at m_BloomMin. Otherwise each step picks a
		// random target and moves a quarter of the way there, so 1.0 heading for 2.0 becomes 1.25.
		if(m_BloomMax	>	float.Epsilon)
		{
			float	TargetIntens	=	Random.Range(m_BloomMin, m_BloomMax);
			
			float	delta	=	TargetIntens	-	m_fBloomIntens;
			
			delta			*=	0.25f;
			
			m_fBloomIntens	+=	delta;
			
			if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				SceneServer.EnablePostprocessing( m_fBloomIntens, !m_BloomSoft );
			}
		}
		
		// Eases layer 0 toward y -0.5 by y = (y + 0.5) * 0.8 - 0.5, so 1.5 becomes 1.1, then 0.78,
		// then 0.524. This runs before the fade-out branch, so the drop starts one step after y is
		// set.
		if (m_bFadeLoading)
		{
			position						= m_Layers[0].transform.localPosition;
			position.y						+= 0.5f;
			position.y						*=0.8f;
			position.y						-=0.5f;

			m_Layers[0].transform.localPosition 	= position;				
			
		}
		
		if(m_bFadeOut == false)
		{
			color			=	m_Layers[7].renderer.material.color;
			
			// A zero alpha is lifted to 0.01 so that the 35% growth can take hold. From 0.01 it
			// passes 0.6, which lets layer 3 move, after 14 steps.
			if(color.a < 1.0f)
			{
				if (color.a <= 0.0f)
				{
					color.a = 0.01f;
				}
				color.a *= 1.35f;
							
				m_Layers[7].renderer.material.color = color;	
				
				if(color.a	>	1.0f)
					color.a = 1.0f;
			}	
			
			if (color.a > 0.6f)
				allowAppear = true;
			
		}
		else
		{
			
			
			color			=	m_Layers[7].renderer.material.color;
			
			// Alpha shrinks 10% a step: from 1.0 it reaches 0.25 after 14 steps and 0.01 after 44.
			color.a					*=	0.9f;
			
			m_Layers[7].renderer.material.color	=	color;
			
			// fade begins to end
			if (color.a <= 0.25f && m_bFadeLoading == false)
			{
				// Runs once per fade: layer 0 is shown at y 1.5, and the flag starts its easing at
				// the top of later steps.
				m_bFadeLoading = true;
				m_Layers[0].gameObject.active			= true;
				position						= m_Layers[0].transform.localPosition;
				
				position.y						=	1.5f;
				
				m_Layers[0].transform.localPosition	= position;

			}
			
			// Alpha stays below 0.01 on later steps, so clearing m_bActive keeps LoadMenu from
			// starting again.
			if (color.a <= 0.01f && m_bActive)
			{
				m_bActive	=	false;
				
				StartCoroutine("LoadMenu");
			}
			
		}
		
		position	=	m_Layers[3].transform.localPosition;
		
		// x is multiplied by 0.7 each step, pulling it toward zero. From 5 with a rest x of 0, it
		// reaches 0.2 after 10 steps, and that value unlocks layer 5.
		if(position.x > m_TargetPositions[3].x && allowAppear)
		{
			position.x	*=	0.7f;
			
			m_Layers[3].transform.localPosition	=	position;
		}
		if (position.x <= 0.2f)
			allowScroll = true;
		
		position	=	m_Layers[5].transform.localPosition;
		
		// Scrolling
		if(position.y < m_TargetPositions[5].y && allowScroll)
		{
			// delta is the signed offset from the rest y, negative while below it, and each step
			// keeps 70% of it (-1, -0.7, -0.49). Because it is negative, the <= 0.3 test holds at
			// once, so the logo animation starts with the scroll.
			float	delta	=	position.y	-	m_TargetPositions[5].y;
			
			delta				*=	0.7f;
			
			position.y			=	m_TargetPositions[5].y	+	delta;
			
			m_Layers[5].transform.localPosition	=	position;
			
			// Turn the ontop logo ON
			if (delta <= 0.3f && m_Layers[6].animation.isPlaying == false)
			{
				m_Layers[6].animation.Play();
			}
		}
	
			// Pulsing the tap to continue
		if (m_Layers[6].animation.isPlaying)
		{
			// Each step moves layer 6 up to 0.01 from its rest and rebuilds its scale as (-3, 2,
			// 1), varied by up to 1%. The same vector is reused for position and scale.
			float scale_random1		= Random.Range(0.99f, 1.01f);
			float scale_random2		= Random.Range(0.99f, 1.01f);
			float posx_random		= Random.Range(-0.01f,	0.01f);
			float posy_random		= Random.Range(-0.01f, 	0.01f);
			
			Vector3 pulsePosition		= m_TargetPositions[6];
			pulsePosition.x				+= posx_random;
			pulsePosition.y				+= posy_random;						
			m_Layers[6].transform.localPosition	=	pulsePosition;
			
			pulsePosition.z				= 1.0f;
			pulsePosition.x				= -3.0f * scale_random1;
			pulsePosition.y				= 2.0f * scale_random2; 		
			m_Layers[6].transform.localScale	=	pulsePosition;
		}
		
		
	}
	
	private	IEnumerator LoadMenu()
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			SceneServer.EnablePostprocessingA( false );
		}		
		
		yield return 0;									// Tell Unity to redraw within the same frame
		
		
		Application.LoadLevel("Menu_new");

		
		yield return 0;	
	}
	
	
	void	Update()
	{
		// A non-positive m_fLoadDelay never triggers the fade here; then only the static FadeOut
		// can start it.
		if (m_fLoadDelay > 0.0f)
		{
			m_fLoadDelay -= Time.deltaTime;
			if (m_fLoadDelay <= 0.0f)
			{
				m_bFadeOut = true;
				m_bLoaded    =	false;
			}
		}
	}
};
