// Stand-in for Unity's SystemInfo (UnityEngine): the memory and processors of the machine it runs on, from .NET; a
// desktop with no gyroscope or accelerometer, and graphics of the stand-in's own (it draws nothing).
using System;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	public static class SystemInfo
	{
		public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }
		public static int processorCount { get { return Environment.ProcessorCount; } }
		public static string processorType { get { return RuntimeInformation.OSArchitecture.ToString(); } }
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
