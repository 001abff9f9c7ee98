// Stand-in for UnityEngine.Renderer, MeshRenderer, SkinnedMeshRenderer and TrailRenderer (Unity engine):
// materials, flags and settings are kept and read back; nothing is drawn. As in Unity, reading
// material/materials gives this renderer its own copies of the shared materials.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		Material[] m_SharedMaterials = new Material[0];
		bool m_Enabled = true;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

		/// <summary>Nothing is drawn, so no renderer is ever seen by a camera.</summary>
		public bool isVisible { get { return false; } }

		public int lightmapIndex { get; set; } = -1;
		public Vector4 lightmapScaleOffset { get; set; } = new Vector4(1f, 1f, 0f, 0f);
		public bool receiveShadows { get; set; } = true;
		public int sortingOrder { get; set; }

		public Bounds bounds
		{
			get
			{
				Transform t = transform;
				return new Bounds(t != null ? t.position : Vector3.zero, Vector3.zero);
			}
		}

		public Material sharedMaterial
		{
			get { return m_SharedMaterials.Length > 0 ? m_SharedMaterials[0] : null; }
			set
			{
				if (m_SharedMaterials.Length == 0) m_SharedMaterials = new Material[1];
				m_SharedMaterials[0] = value;
			}
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])m_SharedMaterials.Clone(); }
			set
			{
				m_SharedMaterials = value == null ? new Material[0] : (Material[])value.Clone();
			}
		}

		/// <summary>This renderer's own copy of the first material.</summary>
		public Material material
		{
			get
			{
				if (m_SharedMaterials.Length == 0) return null;
				Instance(0);
				return m_SharedMaterials[0];
			}
			set { sharedMaterial = value; }
		}

		/// <summary>This renderer's own copies of all its materials (a new array each time).</summary>
		public Material[] materials
		{
			get
			{
				for (int i = 0; i < m_SharedMaterials.Length; i++) Instance(i);
				return (Material[])m_SharedMaterials.Clone();
			}
			set { sharedMaterials = value; }
		}

		void Instance(int index)
		{
			Material source = m_SharedMaterials[index];
			if (source == null || ReferenceEquals(source.m_InstanceOwner, this)) return;
			Material copy = new Material(source);
			copy.name = source.name + " (Instance)";
			copy.m_InstanceOwner = this;
			m_SharedMaterials[index] = copy;
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
		readonly Dictionary<int, float> m_BlendShapeWeights = new Dictionary<int, float>();

		public Mesh sharedMesh { get; set; }
		public Transform[] bones { get; set; } = new Transform[0];
		public Transform rootBone { get; set; }
		public bool updateWhenOffscreen { get; set; }

		public void SetBlendShapeWeight(int index, float value) { m_BlendShapeWeights[index] = value; }
		public float GetBlendShapeWeight(int index)
		{
			float w;
			return m_BlendShapeWeights.TryGetValue(index, out w) ? w : 0f;
		}
	}

	public class TrailRenderer : Renderer
	{
		public float time { get; set; } = 5f;
		public Color startColor { get; set; } = Color.white;
		public Color endColor { get; set; } = Color.white;
		public float startWidth { get; set; } = 1f;
		public float endWidth { get; set; } = 1f;
		public bool emitting { get; set; } = true;

		/// <summary>Drops the trail's points; none are recorded here.</summary>
		public void Clear() { }
	}

	/// <summary>A line through points; the points set are kept, nothing is drawn.</summary>
	public class LineRenderer : Renderer
	{
		Vector3[] m_Positions = new Vector3[0];
		public float widthMultiplier { get; set; } = 1f;
		public int positionCount
		{
			get { return m_Positions.Length; }
			set { System.Array.Resize(ref m_Positions, value); }
		}
		public void SetPositions(Vector3[] positions)
		{
			for (int i = 0; i < positions.Length && i < m_Positions.Length; i++)
				m_Positions[i] = positions[i];
		}
		public Vector3 GetPosition(int index) { return m_Positions[index]; }
	}
}
