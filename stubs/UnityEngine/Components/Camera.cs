// Stand-in for UnityEngine.Camera (Unity engine): settings kept, and the screen/viewport/world conversions
// computed from the camera's transform, field of view and the stand-in screen size; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		/// <summary>The first enabled camera on an active object tagged "MainCamera", or null.</summary>
		public static Camera main
		{
			get
			{
				foreach (Camera c in FindObjectsOfType<Camera>())
					if (c.isActiveAndEnabled && c.CompareTag("MainCamera"))
						return c;
				return null;
			}
		}

		/// <summary>The enabled cameras on active objects.</summary>
		public static Camera[] allCameras
		{
			get
			{
				List<Camera> list = new List<Camera>();
				foreach (Camera c in FindObjectsOfType<Camera>())
					if (c.isActiveAndEnabled) list.Add(c);
				return list.ToArray();
			}
		}

		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float depth { get; set; }
		public int cullingMask { get; set; } = -1;
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public Color backgroundColor { get; set; } = new Color(0.192156866f, 0.3019608f, 0.474509805f, 0f);
		public bool useOcclusionCulling { get; set; } = true;
		public RenderTexture targetTexture { get; set; }

		/// <summary>Normalised viewport rectangle on the screen (0..1).</summary>
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

		float TargetWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
		float TargetHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }

		public Rect pixelRect
		{
			get
			{
				Rect r = rect;
				return new Rect(r.x * TargetWidth, r.y * TargetHeight, r.width * TargetWidth, r.height * TargetHeight);
			}
			set
			{
				rect = new Rect(value.x / TargetWidth, value.y / TargetHeight, value.width / TargetWidth, value.height / TargetHeight);
			}
		}
		public int pixelWidth { get { return (int)pixelRect.width; } }
		public int pixelHeight { get { return (int)pixelRect.height; } }

		float m_Aspect = -1f;
		public float aspect
		{
			get
			{
				if (m_Aspect > 0f) return m_Aspect;
				Rect p = pixelRect;
				return p.height > 0f ? p.width / p.height : 1f;
			}
			set { m_Aspect = value; }
		}
		public void ResetAspect() { m_Aspect = -1f; }

		Vector3 CamPosition { get { return transform.position; } }
		Quaternion CamRotation { get { return transform.rotation; } }

		// Half sizes of the view at distance 1 (perspective) or in world units (orthographic).
		float HalfHeightAt(float distance)
		{
			if (orthographic) return orthographicSize;
			return (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * distance;
		}

		/// <summary>Viewport x, y (0..1 over this camera's view) and z = distance along the view direction.</summary>
		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(CamRotation) * (position - CamPosition);
			float halfH = HalfHeightAt(local.z);
			float halfW = halfH * aspect;
			float nx = halfW != 0f ? local.x / halfW : 0f;
			float ny = halfH != 0f ? local.y / halfH : 0f;
			return new Vector3(nx * 0.5f + 0.5f, ny * 0.5f + 0.5f, local.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float halfH = HalfHeightAt(position.z);
			float halfW = halfH * aspect;
			Vector3 local = new Vector3((position.x - 0.5f) * 2f * halfW, (position.y - 0.5f) * 2f * halfH, position.z);
			return CamPosition + CamRotation * local;
		}

		public Vector3 ViewportToScreenPoint(Vector3 position)
		{
			Rect p = pixelRect;
			return new Vector3(p.x + position.x * p.width, p.y + position.y * p.height, position.z);
		}

		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			Rect p = pixelRect;
			float vx = p.width != 0f ? (position.x - p.x) / p.width : 0f;
			float vy = p.height != 0f ? (position.y - p.y) / p.height : 0f;
			return new Vector3(vx, vy, position.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }
		public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }

		/// <summary>A ray from the near plane through the viewport point.</summary>
		public Ray ViewportPointToRay(Vector3 position)
		{
			Vector3 origin = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			if (orthographic) return new Ray(origin, CamRotation * Vector3.forward);
			Vector3 far = ViewportToWorldPoint(new Vector3(position.x, position.y, 1f));
			return new Ray(origin, far - CamPosition);
		}
		public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewportPoint(position)); }
	}
}
