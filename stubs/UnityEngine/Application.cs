// Stand-in for Unity's Application (UnityEngine): a free Unity's Linux desktop player whose scenes the host registers.
namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXWebPlayer = 3, OSXDashboardPlayer = 4, WindowsWebPlayer = 5, LinuxPlayer = 13
	}

	public static class Application
	{
		/// <summary>The last address OpenURL was asked to open.</summary>
		public static string openedURL;

		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		public static bool isEditor { get { return false; } }
		public static string absoluteURL { get { return ""; } }
		public static string loadedLevelName { get { return Engine.loadedLevelName; } }
		public static bool isLoadingLevel { get { return Engine.IsLoading; } }
		// Unity's Pro feature check: this is a free Unity.
		public static bool HasProLicense() { return false; }

		public static void LoadLevel(string name) { Engine.RequestLoad(name, false); }
		public static AsyncOperation LoadLevelAsync(string name) { LoadLevel(name); return new AsyncOperation(); }
		public static void LoadLevelAdditive(string name) { Engine.RequestLoad(name, true); }
		public static AsyncOperation LoadLevelAdditiveAsync(string name) { LoadLevelAdditive(name); return new AsyncOperation(); }
		public static bool CanStreamedLevelBeLoaded(string name) { return Engine.HasScene(name); }
		public static float GetStreamProgressForLevel(string name) { return 1f; }

		public static void OpenURL(string url) { openedURL = url; Debug.Log("OpenURL: " + url); }
		public static void Quit() { Engine.quitRequested = true; }
	}
}
