// Stand-in for UnityEngine.Shader (Unity engine): shaders known by name; nothing is compiled or drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Shader : Object
	{
		static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
		static readonly Dictionary<string, int> s_PropertyIds = new Dictionary<string, int>();

		Shader(string shaderName) { name = shaderName; }

		/// <summary>The shader of that name (one object per name).</summary>
		public static Shader Find(string name)
		{
			if (name == null) return null;
			lock (s_Shaders)
			{
				Shader shader;
				if (!s_Shaders.TryGetValue(name, out shader))
				{
					shader = new Shader(name);
					s_Shaders[name] = shader;
				}
				return shader;
			}
		}

		/// <summary>A number for a property name, the same for the same name for the whole run.</summary>
		public static int PropertyToID(string name)
		{
			lock (s_PropertyIds)
			{
				int id;
				if (!s_PropertyIds.TryGetValue(name ?? string.Empty, out id))
				{
					id = s_PropertyIds.Count + 1;
					s_PropertyIds[name ?? string.Empty] = id;
				}
				return id;
			}
		}
	}
}
