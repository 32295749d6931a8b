// Stand-in for the AdWhirl banner-ad plug-in: no banner is shown.
public static class AdWhirlAdapter
{
	public static void LaunchBannerAds() { }
}
