// Stand-in for the Unity engine's Camera: no rendering; an orthographic camera's screen <-> world mapping over the Screen size.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		[SerializeField] private float m_OrthographicSize = 5f;

		public float orthographicSize { get => m_OrthographicSize; set => m_OrthographicSize = value; }
		public float aspect => (float)Screen.width / Screen.height;

		// Screen pixels (origin bottom left) to world; z is the distance in front of the camera.
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			var unitsPerPixel = 2f * m_OrthographicSize / Screen.height;
			var local = new Vector3((position.x - Screen.width * 0.5f) * unitsPerPixel, (position.y - Screen.height * 0.5f) * unitsPerPixel, position.z);
			return transform.position + transform.rotation * local;
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			var pixelsPerUnit = Screen.height / (2f * m_OrthographicSize);
			var local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			return new Vector3(local.x * pixelsPerUnit + Screen.width * 0.5f, local.y * pixelsPerUnit + Screen.height * 0.5f, local.z);
		}
	}
}
