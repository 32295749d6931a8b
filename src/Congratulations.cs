/*
 * Runs the end-of-game credits scene: it starts the music at the saved volume and sets render
 * quality and texture sharpness for the planet. Each frame it orbits the camera and watches the
 * credits text's local height. At 12.1 it starts a one-time white fade that the music volume
 * follows, and five seconds later it loads the loading scene.
 */
using UnityEngine;
using System.Collections;

public class Congratulations : MonoBehaviour {

    public GameObject m_Atmosphere;
    public GameObject m_Planet;
    public GameObject m_Camera;
    public GameObject m_CameraSky;
    public GameObject m_CreditsText;
    public CameraFX m_CameraFX;
    public Material m_MaterialFade;
    public Color m_FadeInColor;
    Camera m_cameraMain;

	Vector3 m_vScale;
	bool m_bFadeOut;
	Quaternion m_qRotation;

	void Start ()
	{
		// The saved music option is on a 0 to 100 scale with a default of 70, so 70 becomes a
		// volume of 0.7.
		audio.volume = PlayerPrefs.GetFloat("optionMusicVol", 70)/(100.0f);
		audio.playOnAwake = false;
		audio.ignoreListenerVolume = true;

		if(audio.volume <= 0.001f)
		{
			audio.Pause();
		}
		else
		{
			audio.Play();
		}

		PlayerPrefs.SetInt("startLevel", 0);
		PlayerPrefs.SetInt("gameActivePhase", (int)GameActivePhase.CongratulationsScreen);
		
		// A time scale of 1 keeps Time.deltaTime and the WaitForSeconds delays at normal speed.
		Time.timeScale = 1.0f;
		
		Shader.globalMaximumLOD = 200;
		m_Atmosphere.renderer.material.shader.maximumLOD = 200;
		m_Planet.renderer.material.shader.maximumLOD = 200;
		
		// A bias of -1 picks sharper mip levels, and it is set on the textures of the shared
		// material.
		float MipBias = -1;
		if(m_Planet.renderer.sharedMaterial.HasProperty("_MainTex"))
		{
		m_Planet.renderer.sharedMaterial.GetTexture("_MainTex").mipMapBias = MipBias;
		}
		if(m_Planet.renderer.sharedMaterial.HasProperty("_IllumTex"))
		{
		m_Planet.renderer.sharedMaterial.GetTexture("_IllumTex").mipMapBias = MipBias;
		}
		if(m_Planet.renderer.sharedMaterial.HasProperty("_EnvTex"))
		{ 
		m_Planet.renderer.sharedMaterial.GetTexture("_EnvTex").mipMapBias = MipBias;
		}
		
		m_CameraFX.FadeOut(20.0f, m_FadeInColor);

        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            SceneServer.EnablePostprocessing(1.0f, true);
            SceneServer.EnablePostprocessingA(true);
        }

        m_vScale = m_CreditsText.transform.localScale;
        m_cameraMain = m_Camera.camera;
	}
	
	/// <summary>
	/// Started once from LateUpdate; its 4 plus 1 second waits match the 5 second fade started
	/// there.
	/// </summary>
	IEnumerator EndCongratulationsSequence()
	{
        yield return new WaitForSeconds(4.0f);
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            SceneServer.EnablePostprocessingA(false);
        }

        yield return new WaitForSeconds(1.0f);
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            SceneServer.EnablePostprocessingA(false);
        }

        Application.LoadLevel("Loading_LT");
		
		yield return 0;
	} 

	
	void LateUpdate ()
	{
		// The angles scale with frame time, giving 1.55, 3 and 2.7 degrees per second; turning
		// both position and rotation by one quaternion orbits the camera around the world origin.
		m_qRotation = Quaternion.Euler (1.55f * Time.deltaTime, 3.0f * Time.deltaTime, 2.7f * Time.deltaTime);
		m_Camera.transform.position = m_qRotation*m_Camera.transform.position;
		m_Camera.transform.rotation = m_qRotation*m_Camera.transform.rotation;

		Vector3 vPos = m_CreditsText.transform.localPosition;
		
		if(m_bFadeOut)
		{
			// During the fade the music volume follows the fade material's alpha, from the chosen
			// music volume down.
			Color c = m_CameraFX.gameObject.renderer.material.color;
			audio.volume = c.a*PlayerPrefs.GetFloat("optionMusicVol", 70)/(100.0f);
		}

		if(vPos.y >= 12.1f)
		{
			// The flag makes this run once rather than on every frame the text stays above 12.1.
			if(!m_bFadeOut)
			{
				m_bFadeOut = true;
				m_CameraFX.gameObject.renderer.material = m_MaterialFade;
				Color f = Color.white;
				m_CameraFX.gameObject.renderer.material.color = f;
				m_CameraFX.FadeOut(5.0f, f);		
				StartCoroutine("EndCongratulationsSequence");
			}		
		}
		else if(m_bFadeOut && vPos.y < 0.0f)
		{	
            // Once the fade has begun, the text is hidden if it is moved below zero.
            m_CreditsText.active = false;
		}
	}
}
