// Stand-in for the Unity engine's Camera: its settings, Camera.main by the MainCamera tag, and the
// projections between world, viewport and screen (pixels of Screen.width x Screen.height, origin
// at the bottom left). Nothing is rendered.
namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

	public sealed class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public bool orthographic;
		public float orthographicSize = 5f;
		public float nearClipPlane = 0.3f;
		public Rect rect = new Rect(0, 0, 1, 1);
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public int cullingMask = -1;
		public float depth;
		public float[] layerCullDistances = new float[32];

		public static Camera main
		{
			get
			{
				foreach (Camera c in FindObjectsOfType(typeof(Camera)))
					if (c.enabled && c.CompareTag("MainCamera")) return c;
				return null;
			}
		}

		public float pixelWidth { get { return rect.width * Screen.width; } }
		public float pixelHeight { get { return rect.height * Screen.height; } }
		public float aspect { get { return pixelWidth / pixelHeight; } }

		// The half extents of the view at distance 1 (perspective) or at any distance (orthographic).
		Vector2 HalfExtents()
		{
			float h = orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			return new Vector2(h * aspect, h);
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			Vector2 half = HalfExtents();
			float div = orthographic ? 1f : local.z;
			return new Vector3((local.x / (div * half.x) + 1f) * 0.5f, (local.y / (div * half.y) + 1f) * 0.5f, local.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			return new Vector3(rect.x * Screen.width + v.x * pixelWidth, rect.y * Screen.height + v.y * pixelHeight, v.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			Vector2 half = HalfExtents();
			float mul = orthographic ? 1f : v.z;
			Vector3 local = new Vector3((v.x * 2f - 1f) * half.x * mul, (v.y * 2f - 1f) * half.y * mul, v.z);
			return transform.position + transform.rotation * local;
		}

		Vector3 ScreenToViewport(Vector3 p)
		{
			return new Vector3((p.x - rect.x * Screen.width) / pixelWidth, (p.y - rect.y * Screen.height) / pixelHeight, p.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewport(position)); }

		// The ray starts on the near plane, as the engine's does.
		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 v = ScreenToViewport(position);
			v.z = nearClipPlane;
			Vector3 origin = ViewportToWorldPoint(v);
			return new Ray(origin, orthographic ? transform.forward : origin - transform.position);
		}
	}
}
