// Stand-in for the Mobclix banner-ad plug-in: no banner is shown.
public static class MobclixAndroidAdapter
{
	public static void LaunchBannerAds() { }
}
