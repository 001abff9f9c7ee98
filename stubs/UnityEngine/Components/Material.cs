// Stand-in for UnityEngine.Material (Unity engine): a shader and the property values set on it, read back
// as set; nothing is drawn. HasProperty answers for the properties that hold a value.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		Shader m_Shader;
		// The renderer whose own copy this material is (see Renderer.material).
		internal Renderer m_InstanceOwner;
		Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
		Dictionary<string, float> m_Floats = new Dictionary<string, float>();
		Dictionary<string, Vector4> m_Vectors = new Dictionary<string, Vector4>();
		Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
		Dictionary<string, Vector2> m_Offsets = new Dictionary<string, Vector2>();
		Dictionary<string, Vector2> m_Scales = new Dictionary<string, Vector2>();

		public Material(Shader shader)
		{
			m_Shader = shader;
			name = string.Empty;
		}

		/// <summary>A copy of the source's shader and property values.</summary>
		public Material(Material source)
		{
			CopyPropertiesFromMaterial(source);
			if (source != null)
			{
				m_Shader = source.m_Shader;
				name = source.name;
			}
		}

		public Shader shader
		{
			get
			{
				if (m_Shader == null) m_Shader = Shader.Find("Standard");
				return m_Shader;
			}
			set { m_Shader = value; }
		}

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
		public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }

		/// <summary>
		/// Unity answers from the shader's declared properties, so a property the shader has counts
		/// before any Set call; here a name counts only once a value was set.
		/// </summary>
		public bool HasProperty(string name)
		{
			return m_Colors.ContainsKey(name) || m_Floats.ContainsKey(name) || m_Vectors.ContainsKey(name)
				|| m_Textures.ContainsKey(name) || m_Offsets.ContainsKey(name) || m_Scales.ContainsKey(name);
		}

		public void SetColor(string name, Color value) { m_Colors[name] = value; }
		/// <summary>
		/// A name given both SetColor and SetVector keeps two values here, and GetColor reads the
		/// color one whichever came later; in Unity both calls write one slot.
		/// </summary>
		public Color GetColor(string name)
		{
			Color c;
			if (m_Colors.TryGetValue(name, out c)) return c;
			Vector4 v;
			if (m_Vectors.TryGetValue(name, out v)) return v;
			return default(Color);
		}

		public void SetFloat(string name, float value) { m_Floats[name] = value; }
		public float GetFloat(string name)
		{
			float f;
			return m_Floats.TryGetValue(name, out f) ? f : 0f;
		}
		public void SetInt(string name, int value) { m_Floats[name] = value; }
		public int GetInt(string name) { return (int)GetFloat(name); }

		public void SetVector(string name, Vector4 value) { m_Vectors[name] = value; }
		public Vector4 GetVector(string name)
		{
			Vector4 v;
			if (m_Vectors.TryGetValue(name, out v)) return v;
			Color c;
			if (m_Colors.TryGetValue(name, out c)) return c;
			return Vector4.zero;
		}

		public void SetTexture(string name, Texture value) { m_Textures[name] = value; }
		public Texture GetTexture(string name)
		{
			Texture t;
			return m_Textures.TryGetValue(name, out t) ? t : null;
		}

		public void SetTextureOffset(string name, Vector2 value) { m_Offsets[name] = value; }
		public Vector2 GetTextureOffset(string name)
		{
			Vector2 v;
			return m_Offsets.TryGetValue(name, out v) ? v : Vector2.zero;
		}
		public void SetTextureScale(string name, Vector2 value) { m_Scales[name] = value; }
		public Vector2 GetTextureScale(string name)
		{
			Vector2 v;
			return m_Scales.TryGetValue(name, out v) ? v : Vector2.one;
		}

		public void CopyPropertiesFromMaterial(Material mat)
		{
			if (mat == null) return;
			m_Colors = new Dictionary<string, Color>(mat.m_Colors);
			m_Floats = new Dictionary<string, float>(mat.m_Floats);
			m_Vectors = new Dictionary<string, Vector4>(mat.m_Vectors);
			m_Textures = new Dictionary<string, Texture>(mat.m_Textures);
			m_Offsets = new Dictionary<string, Vector2>(mat.m_Offsets);
			m_Scales = new Dictionary<string, Vector2>(mat.m_Scales);
		}
	}
}
