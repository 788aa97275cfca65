// Stand-in for the Vungle ad SDK: no ad is ever available, and none is played.
public static class Vungle
{
	public static bool isAdvertAvailable() { return false; }
	public static void playAdWithOptions() { }
}
