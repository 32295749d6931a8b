using UnityEngine;

/// <summary>
/// Settings shared by the lightweight particle effects: the camera they face and the particle
/// detail, 1 for half and 2 for full (PlayerPrefs optionParticles).
/// </summary>
public static class ParticleRenderLT {

	public static Transform m_Camera;
	public static int m_nLOD = 2;
}
