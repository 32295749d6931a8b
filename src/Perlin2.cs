using UnityEngine;

/// <summary>
/// One-dimensional gradient (Perlin) noise for the camera shake: smooth, 0 at every whole number
/// and within -1..1, repeating every 256. The table is shuffled from a fixed seed, so each run
/// shakes the same way.
/// </summary>
public class Perlin2 {

	private int[] m_Perm = new int[512];
	private float[] m_Grad = new float[256];

	public Perlin2()
	{
		System.Random rand = new System.Random(1234);
		for (int i = 0; i < 256; i++) {
			m_Perm[i] = i;
			// Gradients of slope +1 or -1 keep the result within -1..1.
			m_Grad[i] = (i & 1) == 0 ? 1.0f : -1.0f;
		}
		for (int i = 255; i > 0; i--) {
			int j = rand.Next(i + 1);
			int tmp = m_Perm[i];
			m_Perm[i] = m_Perm[j];
			m_Perm[j] = tmp;
		}
		for (int i = 0; i < 256; i++) {
			m_Perm[i + 256] = m_Perm[i];
		}
	}

	public float Noise(float x)
	{
		int nFloor = (int)System.Math.Floor(x);
		int i = nFloor & 255;
		float t = x - nFloor;
		// Each whole number's gradient line, blended by the quintic fade 6t^5-15t^4+10t^3, whose
		// first and second derivatives are 0 at both ends.
		float a = m_Grad[m_Perm[i]] * t;
		float b = m_Grad[m_Perm[i + 1]] * (t - 1.0f);
		float fade = t * t * t * (t * (t * 6.0f - 15.0f) + 10.0f);
		// The blend peaks at 0.5 halfway between opposite gradients; doubling spans -1..1.
		return 2.0f * (a + (b - a) * fade);
	}
}
