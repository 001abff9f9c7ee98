// Stand-in for UnityEngine.Mesh (Unity engine): a mesh keeps its blend shape names; no geometry is loaded.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Mesh : Object
	{
		readonly List<string> m_BlendShapes = new List<string>();

		public Mesh() { }

		public int blendShapeCount { get { return m_BlendShapes.Count; } }

		public string GetBlendShapeName(int shapeIndex)
		{
			if (shapeIndex < 0 || shapeIndex >= m_BlendShapes.Count)
				throw new System.ArgumentException("Index out of bounds.");
			return m_BlendShapes[shapeIndex];
		}

		/// <summary>Index of the named blend shape, -1 when the mesh has none of that name.</summary>
		public int GetBlendShapeIndex(string blendShapeName) { return m_BlendShapes.IndexOf(blendShapeName); }

		public void AddBlendShapeFrame(string shapeName, float frameWeight, Vector3[] deltaVertices, Vector3[] deltaNormals, Vector3[] deltaTangents)
		{
			if (!m_BlendShapes.Contains(shapeName)) m_BlendShapes.Add(shapeName);
		}

		public void ClearBlendShapes() { m_BlendShapes.Clear(); }
	}
}
