// Stand-in for UnityEngine.Texture, Texture2D and RenderTexture (Unity engine): sizes and settings kept;
// no pixels are loaded or drawn (a texture is a blank placeholder).
namespace UnityEngine
{
	public class Texture : Object
	{
		protected int m_Width;
		protected int m_Height;

		public Texture() { }

		public virtual int width { get { return m_Width; } set { m_Width = value; } }
		public virtual int height { get { return m_Height; } set { m_Height = value; } }
	}

	public class Texture2D : Texture
	{
		public Texture2D() : this(2, 2) { }
		public Texture2D(int width, int height)
		{
			m_Width = width;
			m_Height = height;
		}
	}

	public class RenderTexture : Texture
	{
		bool m_Created;

		public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
		{
			m_Width = width;
			m_Height = height;
			this.depth = depth;
			this.format = format;
		}

		public int depth { get; set; }
		public RenderTextureFormat format { get; set; }

		public bool Create()
		{
			m_Created = true;
			return true;
		}
		public bool IsCreated() { return m_Created; }
		public void Release() { m_Created = false; }
	}
}
