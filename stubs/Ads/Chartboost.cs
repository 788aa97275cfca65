// Stand-in for the Chartboost ad SDK (ChartboostSDK): no ad is ever visible and none is shown.
namespace ChartboostSDK
{
	public sealed class CBLocation
	{
		public static readonly CBLocation Default = new CBLocation();
	}

	public static class Chartboost
	{
		public static bool isImpressionVisible() { return false; }
		public static void showInterstitial(CBLocation location) { }
	}
}
