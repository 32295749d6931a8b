// Stand-in for the Mobclix banner-ad plug-in: ads are not rebuilt, so no banner is shown.
public static class MobclixAndroidAdapter
{
	public static void LaunchBannerAds() { }
}
