// Stand-in for Unity's UnityEngine.Camera (engine stand-in, not the real engine).
// Draws nothing. Screen/viewport/world conversions use the camera's transform and its orthographic
// size or field of view; Render clears the target texture to the background colour.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		private float _orthographicSize = 5f;
		private float _fieldOfView = 60f;

		public bool orthographic { get; set; }
		public float nearClipPlane { get; set; } = 0.3f;
		public Color backgroundColor { get; set; } = new Color(0.192156866f, 0.3019608f, 0.4745098f, 0.0196078438f);
		public RenderTexture targetTexture { get; set; }

		public float orthographicSize
		{
			get { return _orthographicSize; }
			set { _orthographicSize = value; }
		}

		// The first enabled camera tagged "MainCamera".
		public static Camera main
		{
			get
			{
				foreach (Camera camera in allCameras)
					if (camera.CompareTag("MainCamera"))
						return camera;
				return null;
			}
		}

		// The enabled cameras of the active objects.
		public static Camera[] allCameras
		{
			get
			{
				List<Camera> cameras = new List<Camera>();
				foreach (Camera camera in FindObjectsOfType<Camera>())
					if (camera.enabled)
						cameras.Add(camera);
				return cameras.ToArray();
			}
		}

		public int pixelWidth
		{
			get { return targetTexture != null ? targetTexture.width : Screen.width; }
		}

		public int pixelHeight
		{
			get { return targetTexture != null ? targetTexture.height : Screen.height; }
		}

		public float aspect
		{
			get { return pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f; }
		}

		public void Render()
		{
			if (targetTexture != null)
				targetTexture.Fill(backgroundColor);
		}

		// Half the view's height at the given distance in front of the camera.
		private float HalfHeight(float distance)
		{
			if (orthographic)
				return _orthographicSize;
			return distance * Mathf.Tan(_fieldOfView * 0.5f * Mathf.Deg2Rad);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float halfHeight = HalfHeight(position.z);
			Vector3 local = new Vector3((position.x * 2f - 1f) * halfHeight * aspect, (position.y * 2f - 1f) * halfHeight, position.z);
			return transform.position + transform.rotation * local;
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float halfHeight = HalfHeight(local.z);
			if (halfHeight == 0f)
				return new Vector3(0.5f, 0.5f, local.z);
			return new Vector3(local.x / (halfHeight * aspect) * 0.5f + 0.5f, local.y / halfHeight * 0.5f + 0.5f, local.z);
		}

		// A world box is in view when a corner lies beyond the near plane and the corners there overlap
		// the viewport.
		internal bool Sees(Bounds box)
		{
			Vector2 min = new Vector2(float.MaxValue, float.MaxValue);
			Vector2 max = new Vector2(float.MinValue, float.MinValue);
			for (int i = 0; i < 8; i++) {
				Vector3 p = WorldToViewportPoint(box.Corner(i));
				if (p.z < nearClipPlane)
					continue;
				min = Vector2.Min(min, p);
				max = Vector2.Max(max, p);
			}
			return min.x <= 1f && max.x >= 0f && min.y <= 1f && max.y >= 0f;
		}

		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			return new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z);
		}

		public Vector3 ViewportToScreenPoint(Vector3 position)
		{
			return new Vector3(position.x * pixelWidth, position.y * pixelHeight, position.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return ViewportToWorldPoint(ScreenToViewportPoint(position));
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			return ViewportToScreenPoint(WorldToViewportPoint(position));
		}
	}
}
