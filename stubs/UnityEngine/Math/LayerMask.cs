// Stand-in for UnityEngine.LayerMask (Unity engine): a bit mask of layers. There are no project settings
// here, so the layer table holds Unity's built-in layers and the user layers the game names.

namespace UnityEngine
{
	public struct LayerMask
	{
		static readonly string[] s_Names = new string[32];

		static LayerMask()
		{
			s_Names[0] = "Default";
			s_Names[1] = "TransparentFX";
			s_Names[2] = "Ignore Raycast";
			s_Names[4] = "Water";
			s_Names[5] = "UI";
			s_Names[8] = "Player";
			s_Names[9] = "Defender";
			s_Names[10] = "Ball";
		}

		int m_Mask;

		public int value { get { return m_Mask; } set { m_Mask = value; } }

		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
		public static implicit operator LayerMask(int intVal) { LayerMask m; m.m_Mask = intVal; return m; }

		/// <summary>The layer's index, or -1 when no layer has that name.</summary>
		public static int NameToLayer(string layerName)
		{
			if (layerName == null) return -1;
			for (int i = 0; i < s_Names.Length; i++)
				if (s_Names[i] == layerName) return i;
			return -1;
		}

		/// <summary>The layer's name, or the empty string for an unnamed layer.</summary>
		public static string LayerToName(int layer)
		{
			if (layer < 0 || layer >= s_Names.Length) return string.Empty;
			return s_Names[layer] ?? string.Empty;
		}

		public static int GetMask(params string[] layerNames)
		{
			int mask = 0;
			if (layerNames == null) return mask;
			foreach (string name in layerNames)
			{
				int layer = NameToLayer(name);
				if (layer != -1) mask |= 1 << layer;
			}
			return mask;
		}
	}
}
