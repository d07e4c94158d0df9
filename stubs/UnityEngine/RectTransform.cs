// Stand-in for the Unity engine's RectTransform: a UI transform placed, with its pivot and size, from the centre of its parent's rect.
namespace UnityEngine
{
	public partial class RectTransform : Transform
	{
		Vector2 _anchoredPosition;
		Vector2 _sizeDelta = new Vector2(100f, 100f);
		Vector2 _pivot = new Vector2(0.5f, 0.5f);
		float _z;

		public enum Axis
		{
			Horizontal,
			Vertical,
		}

		public Vector2 anchoredPosition
		{
			get => _anchoredPosition;
			set => _anchoredPosition = value;
		}

		// Anchors stay at the parent's centre, so the size is sizeDelta.
		public Vector2 sizeDelta
		{
			get => _sizeDelta;
			set
			{
				if (_sizeDelta == value)
					return;
				_sizeDelta = value;
				if (!gameObject.activeInHierarchy)
					return;
				foreach (var c in gameObject._components.ToArray())
					if (c is MonoBehaviour mb && mb._live)
						Engine.Send(mb, "OnRectTransformDimensionsChange");
			}
		}

		public Vector2 pivot
		{
			get => _pivot;
			set => _pivot = value;
		}

		public Rect rect => new Rect(-_pivot.x * _sizeDelta.x, -_pivot.y * _sizeDelta.y, _sizeDelta.x, _sizeDelta.y);

		// The parent's rect centre, which anchoredPosition is measured from.
		Vector2 AnchorReference => _parent is RectTransform p ? p.rect.center : Vector2.zero;

		internal override Vector3 GetLocalPosition()
		{
			var p = AnchorReference + _anchoredPosition;
			return new Vector3(p.x, p.y, _z);
		}

		internal override void SetLocalPosition(Vector3 value)
		{
			_anchoredPosition = new Vector2(value.x, value.y) - AnchorReference;
			_z = value.z;
		}

		internal override void CopyLayout(Transform source)
		{
			base.CopyLayout(source);
			if (!(source is RectTransform r))
				return;
			_anchoredPosition = r._anchoredPosition;
			_sizeDelta = r._sizeDelta;
			_pivot = r._pivot;
			_z = r._z;
		}

		public void SetSizeWithCurrentAnchors(Axis axis, float size)
		{
			var delta = _sizeDelta;
			delta[(int)axis] = size;
			sizeDelta = delta;
		}

		/// <summary>
		/// Unlike Unity, which logs an error and returns for a null array or one shorter than four,
		/// this stub throws.
		/// </summary>
		public void GetWorldCorners(Vector3[] fourCornersArray)
		{
			var r = rect;
			fourCornersArray[0] = TransformPoint(new Vector3(r.xMin, r.yMin));
			fourCornersArray[1] = TransformPoint(new Vector3(r.xMin, r.yMax));
			fourCornersArray[2] = TransformPoint(new Vector3(r.xMax, r.yMax));
			fourCornersArray[3] = TransformPoint(new Vector3(r.xMax, r.yMin));
		}
	}
}
