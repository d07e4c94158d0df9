/*
 * Base for a game's main loop. A subclass supplies the InputMap, and Init builds the InputManager
 * and registers it as a service. Update advances Time, then runs input, game objects and tweens in
 * that order, while PhysicsUpdate steps collisions separately.
 */
using System;
using Amulet.Input;
using Amulet.Physics2D;

namespace Amulet
{
	public class BaseGameManager : IDisposable
	{
		private InputManager _inputManager;
		
		private readonly IInputPoller _inputPoller;
		protected readonly Camera _camera;

		protected BaseGameManager(IInputPoller inputPoller, ICameraManager cameraManager)
		{
			_inputPoller = inputPoller;
			_camera = new Camera(cameraManager);
		}

		/// <summary>
		/// Must run before Update, which uses _inputManager and would otherwise hit null.
		/// </summary>
		public virtual BaseGameManager Init()
		{
			_inputManager = new InputManager(_inputPoller, CreateInputMap());
			
			ServiceLocator.Init();
			
			// register services 
			ServiceLocator.Current.Register(_inputManager);
			
			return this;
		}

		public virtual void Dispose()
		{
			ServiceLocator.Current.UnregisterAll();
		}

		protected virtual InputMap CreateInputMap()
		{
			throw new Exception("[Amulet] Need created input map from nested GameManager");
		}

		public virtual void Update(double deltaTime)
		{
			// Delta is scaled by TimeScale before it accumulates, so 0.016 s at scale 0.5 adds
			// 0.008 to FromStartTime.
			Time.DeltaTime = (float) deltaTime * Time.TimeScale;
			Time.FromStartTime += Time.DeltaTime;
			Time.FrameCount++;
			
			_inputManager.Update();
			GameObjectsManager.Update();
			TweenManager.Update();
		}
		
		public virtual void PhysicsUpdate()
		{
			CollisionManager.PhysicsUpdate();
		}
	}
}
