// Stand-in for the Unity engine's 2D colliders and Rigidbody2D: shapes kept as values, used by the trigger check.
namespace UnityEngine
{
	public class Collider2D : Behaviour
	{
		[SerializeField] private bool m_IsTrigger;
		[SerializeField] private Vector2 m_Offset;

		static Collider2D()
		{
			TriggerContacts.Hook();
		}

		public bool isTrigger { get => m_IsTrigger; set => m_IsTrigger = value; }
		public Vector2 offset { get => m_Offset; set => m_Offset = value; }
		public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();
	}

	public class BoxCollider2D : Collider2D
	{
		[SerializeField] private Vector2 m_Size = Vector2.one;

		public Vector2 size { get => m_Size; set => m_Size = value; }
	}

	public class CircleCollider2D : Collider2D
	{
		[SerializeField] private float m_Radius = 0.5f;

		public float radius { get => m_Radius; set => m_Radius = value; }
	}

	public class Rigidbody2D : Component
	{
		[SerializeField] private bool m_Simulated = true;

		// A body that is not simulated takes its colliders out of every contact.
		public bool simulated { get => m_Simulated; set => m_Simulated = value; }
	}
}
