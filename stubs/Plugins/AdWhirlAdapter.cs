// Stand-in for the AdWhirl banner-ad plug-in: ads are not rebuilt, so no banner is shown.
public static class AdWhirlAdapter
{
	public static void LaunchBannerAds() { }
}
