// Stand-in for Unity's Handheld (UnityEngine): a desktop player shows no full-screen movie; the call returns at once.
namespace UnityEngine
{
	public enum FullScreenMovieControlMode { CancelOnInput = 2 }
	public enum FullScreenMovieScalingMode { AspectFit = 1 }

	public static class Handheld
	{
		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
		{
			return false;
		}
	}
}
