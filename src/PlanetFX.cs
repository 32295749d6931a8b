using UnityEngine;

/// <summary>
/// The planet on the planet-select page: SetPlanet(n) shows m_Planets[n-1], one per level 1..5,
/// and hides the others.
/// </summary>
public class PlanetFX : MonoBehaviour {

	public GameObject[] m_Planets;

	public void SetPlanet(int nLevel)
	{
		for (int i = 0; i < m_Planets.Length; i++)
		{
			if (m_Planets[i])
			{
				m_Planets[i].SetActiveRecursively(i == nLevel - 1);
			}
		}
	}
}
