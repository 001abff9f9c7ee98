// Stand-in for UnityEngine.LightmapData and LightmapSettings (Unity engine): the lightmaps set are kept.
namespace UnityEngine
{
	public sealed class LightmapData
	{
		public Texture2D lightmapColor { get; set; }
		public Texture2D lightmapDir { get; set; }
	}

	public sealed class LightmapSettings : Object
	{
		static LightmapData[] s_Lightmaps = new LightmapData[0];

		public static LightmapData[] lightmaps
		{
			get { return (LightmapData[])s_Lightmaps.Clone(); }
			set { s_Lightmaps = value == null ? new LightmapData[0] : (LightmapData[])value.Clone(); }
		}

		public static LightmapsMode lightmapsMode { get; set; } = LightmapsMode.NonDirectional;
	}
}
