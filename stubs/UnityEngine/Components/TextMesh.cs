// Stand-in for UnityEngine.TextMesh (Unity engine): text and colour kept; nothing is drawn.
namespace UnityEngine
{
	public sealed class TextMesh : Component
	{
		public string text { get; set; } = string.Empty;
		public Color color { get; set; } = Color.white;
		public int fontSize { get; set; }
		public float characterSize { get; set; } = 1f;
	}
}
