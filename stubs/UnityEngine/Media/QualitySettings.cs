// Stand-in for Unity's QualitySettings (UnityEngine): Unity's six default levels, the player starting at "Good".
namespace UnityEngine
{
	public static class QualitySettings
	{
		const int defaultLevel = 3;
		static readonly string[] levelNames = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
		static int level = defaultLevel;
		static QualitySettings() { Engine.OnReset += () => level = defaultLevel; }

		public static string[] names { get { return (string[])levelNames.Clone(); } }
		public static int GetQualityLevel() { return level; }
		public static void SetQualityLevel(int index) { SetQualityLevel(index, true); }
		/// <summary>
		/// applyExpensiveChanges is ignored here, since no setting takes effect; Unity uses it to
		/// choose whether costly changes such as anti-aliasing apply at once.
		/// </summary>
		public static void SetQualityLevel(int index, bool applyExpensiveChanges) { level = Mathf.Clamp(index, 0, levelNames.Length - 1); }
		public static void IncreaseLevel() { IncreaseLevel(false); }
		public static void IncreaseLevel(bool applyExpensiveChanges) { SetQualityLevel(level + 1); }
		public static void DecreaseLevel() { DecreaseLevel(false); }
		public static void DecreaseLevel(bool applyExpensiveChanges) { SetQualityLevel(level - 1); }
	}
}
