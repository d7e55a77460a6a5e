// Stand-in for the Unity engine: Camera (orthographic and perspective projection against the screen size, and their inverses).
using System.Linq;

namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public int cullingMask { get; set; } = -1;
		public float depth { get; set; }
		// The camera draws the whole screen.
		static float aspect => Screen.height > 0 ? (float)Screen.width / Screen.height : 1f;

		public static Camera main => allCameras.Where(c => c.CompareTag("MainCamera")).FirstOrDefault();
		public static Camera[] allCameras => EngineCore.FindObjects(typeof(Camera), false).Cast<Camera>().Where(c => c.enabled).OrderBy(c => c.depth).ToArray();

		// Half extents of the view at distance z (along the camera's forward axis).
		Vector2 HalfSize(float z) { float h = orthographic ? orthographicSize : z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); return new Vector2(h * aspect, h); }
		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			var local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			var h = HalfSize(local.z);
			return new Vector3(h.x != 0f ? local.x / (2f * h.x) + 0.5f : 0.5f, h.y != 0f ? local.y / (2f * h.y) + 0.5f : 0.5f, local.z);
		}
		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			var h = HalfSize(position.z);
			var local = new Vector3((position.x - 0.5f) * 2f * h.x, (position.y - 0.5f) * 2f * h.y, position.z);
			return transform.position + transform.rotation * local;
		}
		public Vector3 ViewportToScreenPoint(Vector3 p) => new Vector3(p.x * Screen.width, p.y * Screen.height, p.z);
		public Vector3 ScreenToViewportPoint(Vector3 p) => new Vector3(Screen.width != 0 ? p.x / Screen.width : 0f, Screen.height != 0 ? p.y / Screen.height : 0f, p.z);
		public Vector3 WorldToScreenPoint(Vector3 position) => ViewportToScreenPoint(WorldToViewportPoint(position));
		public Vector3 ScreenToWorldPoint(Vector3 position) => ViewportToWorldPoint(ScreenToViewportPoint(position));
		public Ray ScreenPointToRay(Vector3 position)
		{
			if (orthographic) { var o = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane)); return new Ray(o, transform.forward); }
			var p = ScreenToWorldPoint(new Vector3(position.x, position.y, 1f));
			// Perspective rays start at the camera's position here, whereas Unity starts them on
			// the near clip plane; the direction through the screen point is the same.
			return new Ray(transform.position, p - transform.position);
		}

		// The world-space box the camera sees (used for OnBecameVisible).
		internal Bounds ViewBounds()
		{
			var b = new Bounds(ViewportToWorldPoint(new Vector3(0f, 0f, nearClipPlane)), Vector3.zero);
			foreach (float z in new[] { nearClipPlane, farClipPlane })
				for (int i = 0; i < 4; i++) b.Encapsulate(ViewportToWorldPoint(new Vector3(i & 1, i >> 1, z)));
			return b;
		}

		public void CopyFrom(Camera other)
		{
			orthographic = other.orthographic; orthographicSize = other.orthographicSize; fieldOfView = other.fieldOfView;
			nearClipPlane = other.nearClipPlane; farClipPlane = other.farClipPlane; cullingMask = other.cullingMask; depth = other.depth;
			transform.position = other.transform.position; transform.rotation = other.transform.rotation;
			gameObject.layer = other.gameObject.layer;
		}
	}

	public struct Ray
	{
		Vector3 m_Origin, m_Direction;
		public Ray(Vector3 origin, Vector3 direction) { m_Origin = origin; m_Direction = direction.normalized; }
		public Vector3 origin => m_Origin;
		public Vector3 direction => m_Direction;
	}
}
