/*
 * Renderer that mirrors a Transform into a render object. Init creates the object through the
 * bridge and subscribes to the transform's change events, whose handlers only stash the new
 * values. UpdateRenderer runs in the renderer stage after the same frame's update stage and sends
 * each changed value to the bridge. Destroy unsubscribes and removes the render object.
 */
namespace Amulet
{
	public class TransformRenderer : Renderer
	{
		private readonly Transform _transform;
		public readonly string RenderObjectID;
		
		/// <summary>
		/// These start at zero, so values that stay zero are never sent.
		/// </summary>
		private Vector2f _currPosition;
		private Vector2f _pushPosition;
		private float _currRotation;
		private float _pushRotation;
		private float _currScale;
		private float _pushScale;

		public TransformRenderer(IBridgeRenderManager bridgeRenderManager, string renderObjectID, Transform transform) : base(bridgeRenderManager)
		{
			_transform = transform;
			RenderObjectID = renderObjectID;
		}

		/// <summary>
		/// Runs from GameObject.InitInternal, after the GameObject constructor has set the
		/// GameObject field that Instantiate receives.
		/// </summary>
		public override void Init()
		{
			_bridgeRenderManager.Instantiate(GameObject);
			
			_transform.OnPositionChanged += OnTransformPositionChanged;
			_transform.OnRotationChanged += OnTransformRotationChanged;
			_transform.OnScaleChanged += OnTransformScaleChanged;
			
			base.Init();
		}

		public override void Destroy()
		{
			_transform.OnPositionChanged -= OnTransformPositionChanged;
			_transform.OnRotationChanged -= OnTransformRotationChanged;
			_transform.OnScaleChanged -= OnTransformScaleChanged;
			
			_bridgeRenderManager.Destroy(GameObject);
		}

		private void OnTransformPositionChanged(Vector2f newPos)
		{
			_pushPosition = newPos;
		}
		private void OnTransformRotationChanged(float rad)
		{
			_pushRotation = rad;
		}

		private void OnTransformScaleChanged(float scale)
		{
			_pushScale = scale;
		}

		/// <summary>
		/// Compares the last sent value with the pushed one, so a frame without transform events
		/// makes no bridge calls.
		/// </summary>
		public override void UpdateRenderer()
		{
			if (_currPosition != _pushPosition)
			{
				_bridgeRenderManager.SetPosition(GameObject, _pushPosition);
				_currPosition = _pushPosition;
			}
			
			if (_currRotation != _pushRotation)
			{
				_bridgeRenderManager.SetRotation(GameObject, _pushRotation);
				_currRotation = _pushRotation;
			}
			
			if (_currScale != _pushScale)
			{
				_bridgeRenderManager.SetScale(GameObject, _pushScale);
				_currScale = _pushScale;
			}
		}
	}
}
