// Scene "Congratulations_ICE", which "Loading_LT" loads once level 1 is beaten (startLevel 2): the
// camera orbits the planet, the credits scroll up before it, and a white fade with the music takes
// the game back through "Loading_LT" to the menu. The planet, the fade and the music are blank.
using UnityEngine;

public static partial class Scenes
{
	static void CongratulationsICE()
	{
		s_mat = new Material(Shader.Find("Diffuse"));
		s_font = new Font();
		GameObject cam = Obj("Camera", null, typeof(Camera));
		cam.transform.position = new Vector3(0, 0, -40);
		Congratulations c = Obj("Congratulations", null, typeof(AudioSource), typeof(Congratulations)).GetComponent<Congratulations>();
		c.m_Camera = cam;
		c.m_Planet = Painted("Planet", null);
		c.m_Atmosphere = Painted("Atmosphere", null);
		c.m_CameraFX = Painted("CameraFX", cam.transform, typeof(CameraFX)).GetComponent<CameraFX>();
		c.m_CameraFX.renderer.sharedMaterial = new Material(s_mat);
		c.m_MaterialFade = new Material(s_mat);
		c.m_FadeInColor = Color.black;
		// The credits rise from below the camera's view to above it, where the white fade starts.
		c.m_CreditsText = MenuText("Credits", cam.transform, "PLANET DEFENCE - THANKS FOR PLAYING");
		c.m_CreditsText.transform.localPosition = new Vector3(0, -12, 20);
		c.m_CreditsText.AddComponent<Credits>().m_Speed = 1;
	}
}
