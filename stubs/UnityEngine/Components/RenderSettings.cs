// Stand-in for UnityEngine.RenderSettings (Unity engine): the scene's render settings, kept and read back.
namespace UnityEngine
{
	public sealed class RenderSettings : Object
	{
		public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f, 1f);
	}
}
