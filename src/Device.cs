using UnityEngine;

/// <summary>
/// The device singleton: kept from the first scene on, it holds the screen diagonal, the phone or
/// tablet GUI mode, the screen aspect for the camera zoom and starts the banner ads once.
/// </summary>
public class Device : MonoBehaviour {

	public static Device m_instance;
	public static float m_screenSize;

	private bool m_bTablet;
	private bool m_bAdsActive;

	void Awake()
	{
		if (m_instance == null)
		{
			m_instance = this;
			DontDestroyOnLoad(gameObject);
		}
	}

	public void SetTablet(bool bTablet)
	{
		m_bTablet = bTablet;
	}

	public float GetAspect()
	{
		return (float)Screen.width / (float)Screen.height;
	}

	public void ActivateAds()
	{
		if (m_bAdsActive)
			return;
		m_bAdsActive = true;
		MobclixAndroidAdapter.LaunchBannerAds();
	}
}
