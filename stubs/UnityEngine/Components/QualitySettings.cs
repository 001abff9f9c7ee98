// Stand-in for UnityEngine.QualitySettings (Unity engine): the quality levels of a default project, and the
// level set is the level read.
namespace UnityEngine
{
	public sealed class QualitySettings : Object
	{
		static readonly string[] s_Names = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
		static int s_Level = s_Names.Length - 1;

		public static string[] names { get { return (string[])s_Names.Clone(); } }

		public static int GetQualityLevel() { return s_Level; }

		public static void SetQualityLevel(int index) { SetQualityLevel(index, true); }
		public static void SetQualityLevel(int index, bool applyExpensiveChanges)
		{
			if (index < 0) index = 0;
			if (index >= s_Names.Length) index = s_Names.Length - 1;
			s_Level = index;
		}
	}
}
