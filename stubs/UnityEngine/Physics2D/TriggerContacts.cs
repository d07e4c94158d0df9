// Stand-in for the Unity engine's 2D trigger callbacks: after each fixed step, trigger overlaps that
// began or ended raise OnTriggerEnter2D / OnTriggerExit2D on both objects.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	internal static class TriggerContacts
	{
		private static HashSet<(Collider2D, Collider2D)> _contacts = new HashSet<(Collider2D, Collider2D)>();
		private static bool _isHooked;

		internal static void Hook()
		{
			if (_isHooked)
			{
				return;
			}

			_isHooked = true;
			EngineLoop.AfterFixedUpdate += Check;
		}

		private static void Check()
		{
			// Only enabled box and circle colliders on active objects in a scene, with a simulated
			// body if any, take part.
			var shapes = Object.FindObjectsOfType<Collider2D>()
				.Where(c => c.enabled && (c is BoxCollider2D || c is CircleCollider2D) && (c.attachedRigidbody == null || c.attachedRigidbody.simulated))
				.Select(c => new Shape(c))
				.ToArray();
			var current = new HashSet<(Collider2D, Collider2D)>();

			for (var i = 0; i < shapes.Length; i++)
			{
				for (var j = i + 1; j < shapes.Length; j++)
				{
					var a = shapes[i].Collider;
					var b = shapes[j].Collider;
					if ((a.isTrigger || b.isTrigger) && shapes[i].Overlaps(shapes[j]))
					{
						current.Add(a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a));
					}
				}
			}

			var previous = _contacts;
			_contacts = current;

			foreach (var (a, b) in previous)
			{
				// A destroyed collider leaves its contacts silently; a disabled one raises the exit.
				if (!current.Contains((a, b)) && a != null && b != null)
				{
					Send(a, b, "OnTriggerExit2D");
				}
			}

			foreach (var (a, b) in current)
			{
				if (!previous.Contains((a, b)))
				{
					Send(a, b, "OnTriggerEnter2D");
				}
			}
		}

		// A collider's world shape: a circle, or a box as axis-aligned bounds (rotation is ignored).
		private readonly struct Shape
		{
			public readonly Collider2D Collider;
			private readonly bool _isCircle;
			private readonly Vector2 _center;
			private readonly float _radius;
			private readonly Rect _rect;

			public Shape(Collider2D collider)
			{
				Collider = collider;
				var scale = collider.transform.lossyScale;
				var size = new Vector2(Mathf.Abs(scale.x), Mathf.Abs(scale.y));
				_center = collider.transform.TransformPoint(collider.offset);
				_isCircle = collider is CircleCollider2D;
				_radius = _isCircle ? ((CircleCollider2D)collider).radius * Mathf.Max(size.x, size.y) : 0f;
				size = _isCircle ? Vector2.zero : Vector2.Scale(((BoxCollider2D)collider).size, size);
				_rect = new Rect(_center - size * 0.5f, size);
			}

			public bool Overlaps(Shape other)
			{
				if (_isCircle && other._isCircle)
				{
					return Vector2.Distance(_center, other._center) < _radius + other._radius;
				}

				if (!_isCircle && !other._isCircle)
				{
					return _rect.Overlaps(other._rect);
				}

				var circle = _isCircle ? this : other;
				var box = _isCircle ? other._rect : _rect;
				var closest = new Vector2(Mathf.Clamp(circle._center.x, box.xMin, box.xMax), Mathf.Clamp(circle._center.y, box.yMin, box.yMax));
				return Vector2.Distance(circle._center, closest) < circle._radius;
			}
		}

		private static void Send(Collider2D a, Collider2D b, string message)
		{
			Send(a, message, b);
			Send(b, message, a);
		}

		// As in the engine, the message reaches every script on the collider's object, and the
		// body's object when that is another one, even scripts that are disabled.
		private static void Send(Collider2D self, string message, Collider2D other)
		{
			if (self == null)
			{
				return;
			}

			var targets = self.GetComponents<MonoBehaviour>().AsEnumerable();
			var body = self.attachedRigidbody;
			if (body != null && body.gameObject != self.gameObject)
			{
				targets = targets.Concat(body.GetComponents<MonoBehaviour>());
			}

			foreach (var target in targets.ToArray())
			{
				if (target != null)
				{
					Engine.Send(target, message, other, true);
				}
			}
		}
	}
}
