// Stand-in for the AdMob plug-in, which no registry serves: it shows no ads. It keeps whether a
// banner is up and whether an interstitial is ready, for the host to read: an interstitial is
// ready only after a request, and displaying it uses it up.
public enum AdMobAndroidAd
{
	SmartBanner
}

public enum AdMobAdPlacement
{
	BottomCenter
}

public static class AdMobAndroid
{
	public static bool bannerUp;
	public static bool interstitialReady;

	public static void createBanner(AdMobAndroidAd type, AdMobAdPlacement placement)
	{
		bannerUp = true;
	}

	public static void destroyBanner()
	{
		bannerUp = false;
	}

	public static void requestInterstital(string adUnitId)
	{
		interstitialReady = true;
	}

	public static bool isInterstitalReady()
	{
		return interstitialReady;
	}

	public static void displayInterstital()
	{
		interstitialReady = false;
	}
}
