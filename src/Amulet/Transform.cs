/*
 * Component holding position, rotation and scale, whose setters only store values. Update compares
 * each value with the one last reported and invokes the matching event once with the final value
 * when they differ. Several sets in one frame therefore give one event.
 */
using System;

namespace Amulet
{
	public class Transform : Component
	{
		public Action<Vector2f> OnPositionChanged;
		public Action<float> OnRotationChanged;
		public Action<float> OnScaleChanged;

		private Vector2f _prevPosition;
		private Vector2f _position;
		private float _prevRotation = 0;
		private float _rotation = 0;
		/// <summary>
		/// Scale starts at 0, so setting it to 1 fires OnScaleChanged on the next Update.
		/// </summary>
		private float _scale = 0;
		private float _prevScale = 0;
		public Vector2f Position
		{
			get => _position;
			set
			{
				_position = value;
			}
		}
		
		public float Rotation
		{
			get => _rotation;
			set
			{
				_rotation = value;
			}
		}
		
		public float Scale
		{
			get => _scale;
			set
			{
				_scale = value;
			}
		}

		public Transform(){}
		/// <summary>
		/// Leaves _prevPosition at the zero vector, so Update fires OnPositionChanged on the first
		/// frame unless position is zero.
		/// </summary>
		public Transform(Vector2f position) 
		{
			Position = position;
		}

		public override void Update()
		{
			if (_position != _prevPosition)
			{
				OnPositionChanged?.Invoke(_position);
				_prevPosition = _position;
			}
			
			if (_rotation != _prevRotation)
			{
				OnRotationChanged?.Invoke(_rotation);
				_prevRotation = _rotation;
			}
			
			if (_scale != _prevScale)
			{
				OnScaleChanged?.Invoke(_scale);
				_prevScale = _scale;
			}
		}
	}
}
