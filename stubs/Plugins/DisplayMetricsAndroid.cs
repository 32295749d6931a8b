// Stand-in for the Android display-metrics plug-in: the screen's size in pixels and its density,
// from the host's settings (the phone's 960 x 640 at 326 dpi when none is given).
public class DisplayMetricsAndroid
{
	public static int WidthPixels = 960;
	public static int HeightPixels = 640;
	public static float XDPI = 326f;
	public static float YDPI = 326f;
}
