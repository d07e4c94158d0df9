// Stand-in for the Unity engine's Transform: parent/children and local/world position, rotation, scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class Transform : Component, IEnumerable
	{
		internal Transform _parent;
		internal readonly List<Transform> _children = new List<Transform>();
		Vector3 _localPosition;
		Quaternion _localRotation = Quaternion.identity;
		Vector3 _localScale = Vector3.one;

		public Transform parent
		{
			get => _parent;
			set => SetParent(value);
		}

		public int childCount => _children.Count;

		public Vector3 localPosition
		{
			get => GetLocalPosition();
			set => SetLocalPosition(value);
		}

		public Vector3 position
		{
			get => _parent == null ? localPosition : _parent.TransformPoint(localPosition);
			set => localPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
		}

		public Quaternion localRotation
		{
			get => _localRotation;
			set => _localRotation = value.normalized;
		}

		public Quaternion rotation
		{
			get => _parent == null ? _localRotation : _parent.rotation * _localRotation;
			set => localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
		}

		public Vector3 localScale
		{
			get => _localScale;
			set => _localScale = value;
		}

		public Vector3 lossyScale => _parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale);

		public Vector3 right
		{
			get => rotation * Vector3.right;
			set => rotation = Quaternion.FromToRotation(Vector3.right, value);
		}

		internal virtual Vector3 GetLocalPosition() => _localPosition;
		internal virtual void SetLocalPosition(Vector3 value) => _localPosition = value;

		internal virtual void CopyLayout(Transform source)
		{
			_localPosition = source._localPosition;
			_localRotation = source._localRotation;
			_localScale = source._localScale;
		}

		// Puts another transform in this one's place (AddComponent<RectTransform> on a plain GameObject).
		internal Transform ReplaceWith(Transform other)
		{
			other._gameObject = gameObject;
			other.CopyLayout(this);
			other._parent = _parent;
			if (_parent != null)
				_parent._children[_parent._children.IndexOf(this)] = other;
			other._children.AddRange(_children);
			foreach (var child in _children)
				child._parent = other;
			gameObject._components[gameObject._components.IndexOf(this)] = other;
			_destroyed = true;
			return other;
		}

		internal void Detach()
		{
			_parent?._children.Remove(this);
			_parent = null;
		}

		public void SetParent(Transform p) => SetParent(p, true);

		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (ReferenceEquals(p, _parent))
				return;
			for (var t = p; t != null; t = t._parent)
				if (ReferenceEquals(t, this))
				{
					Debug.LogError("Can't make a transform a child of itself or of its own child: " + name);
					return;
				}
			var worldPosition = position;
			var worldRotation = rotation;
			var worldScale = lossyScale;
			Engine.ChangeHierarchy(gameObject, () =>
			{
				Detach();
				_parent = p;
				if (p != null)
				{
					p._children.Add(this);
					gameObject.SetScene(p.gameObject._scene);
					foreach (var g in Engine.Preorder(gameObject))
						g._isPrefab = p.gameObject._isPrefab;
				}
				if (!worldPositionStays)
					return;
				position = worldPosition;
				rotation = worldRotation;
				var parentScale = p == null ? Vector3.one : p.lossyScale;
				_localScale = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y), Divide(worldScale.z, parentScale.z));
			});
		}

		static float Divide(float a, float b) => b == 0f ? 0f : a / b;

		/// <summary>
		/// An index out of range throws the list's ArgumentOutOfRangeException here. Unity throws
		/// its own exception for it.
		/// </summary>
		public Transform GetChild(int index) => _children[index];

		public void SetPositionAndRotation(Vector3 position, Quaternion rotation)
		{
			this.position = position;
			this.rotation = rotation;
		}

		public void Rotate(Vector3 axis, float angle) => localRotation = _localRotation * Quaternion.AngleAxis(angle, axis);

		public Vector3 TransformPoint(Vector3 point)
		{
			for (var t = this; t != null; t = t._parent)
				point = t.localPosition + t._localRotation * Vector3.Scale(t._localScale, point);
			return point;
		}

		public Vector3 InverseTransformPoint(Vector3 point)
		{
			if (_parent != null)
				point = _parent.InverseTransformPoint(point);
			point = Quaternion.Inverse(_localRotation) * (point - localPosition);
			return new Vector3(Divide(point.x, _localScale.x), Divide(point.y, _localScale.y), Divide(point.z, _localScale.z));
		}

		public IEnumerator GetEnumerator()
		{
			for (var i = 0; i < _children.Count; i++)
				yield return _children[i];
		}
	}
}
