// Stand-in for UnityEngine.Camera (Unity engine): a view of the scene; nothing is drawn, but its viewport and its
// perspective or orthographic projection from its transform are real (WorldToScreenPoint, ScreenToWorldPoint).
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public bool orthographic;
		public float orthographicSize = 5f;
		public float depth;
		public Rect rect = new Rect(0f, 0f, 1f, 1f);
		public Color backgroundColor = new Color(49f / 255f, 77f / 255f, 121f / 255f, 5f / 255f);

		// The first enabled camera on an active object tagged "MainCamera".
		public static Camera main
		{
			get
			{
				foreach (GameObject go in Engine.Active())
					if (go.tag == "MainCamera")
						foreach (Camera c in go.GetComponents<Camera>())
							if (c.enabled)
								return c;
				return null;
			}
		}

		public static Camera mainCamera
		{
			get { return main; }
		}

		// The viewport in screen pixels: rect scaled by the screen's size.
		public Rect pixelRect
		{
			get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); }
		}

		public float pixelHeight
		{
			get { return pixelRect.height; }
		}

		// Half the view's height at distance z in front of the camera.
		float HalfHeight(float z)
		{
			return orthographic ? orthographicSize : z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
		}

		// Screen pixels (x, y) and the distance in front of the camera (z).
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			Rect p = pixelRect;
			float h = HalfHeight(v.z), w = h * p.width / p.height;
			return new Vector3(p.x + (v.x / w + 1f) * 0.5f * p.width, p.y + (v.y / h + 1f) * 0.5f * p.height, v.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Rect p = pixelRect;
			float h = HalfHeight(position.z), w = h * p.width / p.height;
			Vector3 v = new Vector3(((position.x - p.x) / p.width * 2f - 1f) * w, ((position.y - p.y) / p.height * 2f - 1f) * h, position.z);
			return transform.position + transform.rotation * v;
		}
	}
}
