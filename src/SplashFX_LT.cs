/*
 * Shows a timed splash image and prepares stored settings before loading the Menu_LT scene. Awake
 * records the start time and hides the loading object. Start resets or fills preferences, picks a
 * GUI mode from the physical screen diagonal when none is stored, runs FirstTimeSetup while
 * gameVersion is below 2, and allocates then collects memory. LateUpdate fades the guiTexture in
 * over the first second and out between three and four seconds, then shows the loading object,
 * activates ads and starts LoadMenu.
 */
using UnityEngine;
using System.Collections;

public class SplashFX_LT : MonoBehaviour {
	
	private	float			m_TimeStart;
	
	public GameObject m_Loading;
	private void Awake()
	{
				 
		m_TimeStart					=   Time.time;
		 
		m_Loading.active			= false;
	}
	
		private void Start()		
	{
		// A stored TopScore0_1 key wipes every preference, gameVersion included, so FirstTimeSetup
		// runs again below.
		if( PlayerPrefs.HasKey( "TopScore0_1" ) )
			PlayerPrefs.DeleteAll( );
		
		// set default data preferences
		if (PlayerPrefs.HasKey("optionCameraZoom") == false)
		{
			PlayerPrefs.SetFloat("optionCameraZoom", 100);
		}
				
		if (PlayerPrefs.HasKey("optionGuiMode") == false)
		{
			DisplayMetricsAndroid metrics = new DisplayMetricsAndroid();
			
			// Pixels divided by dots per inch give inches, and the diagonal follows by Pythagoras.
			// For example, 1280 by 800 pixels at 213 dpi is about 6.0 by 3.76 inches, a 7.09-inch
			// diagonal, so tablet mode is chosen.
			float w = DisplayMetricsAndroid.WidthPixels / DisplayMetricsAndroid.XDPI;
			float h	= DisplayMetricsAndroid.HeightPixels / DisplayMetricsAndroid.YDPI;
			
			float size = Mathf.Sqrt(Mathf.Pow(w, 2) + Mathf.Pow(h, 2));
			
			Device.m_screenSize = size;
			if (size >= 6.0f)
				{
				PlayerPrefs.SetInt("optionGuiMode", 1);
				Device.m_instance.SetTablet(true);
				}
			else
				{
				PlayerPrefs.SetInt("optionGuiMode", 0);
				Device.m_instance.SetTablet(false);
				}
		}
		
		// SET Smart zoom SENSIBILITY and reduce speed for testing
		PlayerPrefs.SetFloat("optionJoystickSens", 20.0f);
		// Written on every start, overriding stored values. When FirstTimeSetup runs below, it
		// sets Vmodifier to 0.4 for that run, and later starts write 0.8 again.
		PlayerPrefs.SetFloat("Speed Max", 3.0f);		
		PlayerPrefs.SetFloat("Vmodifier", 0.8f);
		PlayerPrefs.SetFloat("AdClicked", -1.0f);
		
		// set default data preferences
		if (PlayerPrefs.HasKey("optionJoystickSens") == false)
		{
			PlayerPrefs.SetFloat("optionJoystickSens", 20.0f);
			PlayerPrefs.SetInt("optionAutopause", 0);
		}
		// GetInt defaults to 0 when the key is absent, so new installs and wiped preferences both
		// run FirstTimeSetup. Storing 2 first keeps it from running on later starts.
		if (PlayerPrefs.GetInt("gameVersion",0) < 2)
		{
			PlayerPrefs.SetInt("gameVersion", 2);
			FirstTimeSetup();
		}
		
		// 4096 arrays of 1024 bytes, 4 MiB in all.
		int allocrecsize = 4096;
		
		// preallocate lots of memory to help us avoid garbage collection during gameplay
		object[] objMemoryHandler = new object[allocrecsize];
		for (int i = 0; i < allocrecsize; i++)
		    objMemoryHandler[i] = new byte[1024];
	   System.GC.WaitForPendingFinalizers();
	   // Set all elements of the array to null, so each object is now considered eligible
	   // for garbage collection.
	   for (int i = 0; i < allocrecsize; i++)
	       objMemoryHandler[i] = null;
	    // Set the array object to null, so it is eligible for garbage collection.
	    objMemoryHandler = null;
	    // Forcing a collection during the splash reclaims that block before the menu scene loads.
	    System.GC.Collect();
	    System.GC.WaitForPendingFinalizers();
	}
	
	private IEnumerator LoadMenu()
	{
		yield return	0;										// Tell Unity to redraw within the same frame
		Application.LoadLevel("Menu_LT");
	}
	
	void LateUpdate()
	{
		float 	fTime		=	Time.time		-	m_TimeStart;
		Color	color		=	guiTexture.color;
		
		// Color.gray times fTime scales alpha too, so at 0.5 s every channel is half of grey's.
		// Between 1 and 3 s the colour is read back unchanged. From 3 to 4 s it fades out, so 3.75
		// s gives a quarter.
		if(fTime	<=	1.0f)
		{
			color	= Color.gray * fTime;
		}
		else if(fTime >= 4.0f)
		{
			// From four seconds on, the colour is no longer changed.
			m_Loading.active			= true;
			Device.m_instance.ActivateAds();
			StartCoroutine("LoadMenu");
		}
		else if(fTime > 3.0f)
		{
			color	= Color.gray * (4.0f - fTime);
		}
	
		guiTexture.color   =   color;
	}
	private void FirstTimeSetup()
	{
		// Fixed at 1, so only the case 1 values are written.
		int TableID	= 1;
		
		PlayerPrefs.SetFloat("optionCameraZoom",100);
		PlayerPrefs.SetFloat("optionSFXVol",100);
		PlayerPrefs.SetFloat("optionMusicVol",100);
		PlayerPrefs.SetInt("optionStereoscopy",0);
		PlayerPrefs.SetInt("optionStereoCam",1);
		PlayerPrefs.SetFloat("option3DEyesDist",2.6f);
		PlayerPrefs.SetFloat("option3DTargetDist",16.0f);
		PlayerPrefs.SetInt("gameLifes",0);
		PlayerPrefs.SetInt("gameMode",(int)Game_Mode.ArcadeHard);
		PlayerPrefs.SetInt("gameActivePhase",0);
		PlayerPrefs.SetInt("startLevel",0);
		PlayerPrefs.SetInt("optionRanking",1);
		PlayerPrefs.SetInt("optionWepAutochange",1);
		PlayerPrefs.SetInt("optionScreenOrientation",0);
		PlayerPrefs.SetFloat("optionCamPosDelay",50.0f);
		PlayerPrefs.SetFloat("optionCamRotDelay",50.0f);
		PlayerPrefs.SetInt("optionAutopause",0);
		PlayerPrefs.SetFloat("optionJoystickSens",20.0f);
		PlayerPrefs.SetFloat("Vmodifier",0.4f);
		PlayerPrefs.SetFloat("Speed Max",3.0f);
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
};
