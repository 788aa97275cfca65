// Stand-in for Unity's SystemInfo (UnityEngine): a fixed description of a desktop with no gyroscope or accelerometer.
namespace UnityEngine
{
	public static class SystemInfo
	{
		public static int systemMemorySize { get { return 4096; } }
		public static int processorCount { get { return 4; } }
		public static string processorType { get { return "x86_64"; } }
		public static string graphicsDeviceName { get { return "Stand-in Graphics"; } }
		public static string graphicsDeviceVendor { get { return "None"; } }
		public static string graphicsDeviceVersion { get { return "OpenGL 2.1"; } }
		public static int graphicsMemorySize { get { return 512; } }
		public static int graphicsShaderLevel { get { return 30; } }
		public static bool supportsGyroscope { get { return false; } }
		public static bool supportsAccelerometer { get { return false; } }
		public static string operatingSystem { get { return "Linux"; } }
	}
}
