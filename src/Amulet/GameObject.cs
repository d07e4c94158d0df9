/*
 * Entity holding an array of components, with Transform, Renderer and Collider picked out of it at
 * construction. Each constructor registers the object with GameObjectsManager, which then drives
 * its init, update, destroy, renderer and late-update passes every frame. A byte of status flags
 * tracks init, activity, pending visibility changes and removal. IsActive requires init and the
 * active bit, and no removal mark.
 */
using System;
using System.Linq;
using Amulet.Physics2D;

namespace Amulet
{
	public class GameObject : IRecyclable
	{
		public Transform Transform;
		public Renderer Renderer;
		public Collider2D Collider;
		
		protected Component[] _components;

		[Flags]
		private enum StatusFlag : byte
		{
			NONE					= 1 << 0,
			INITED					= 1 << 1,
			IS_ACTIVE				= 1 << 2,
			IS_ACTIVE_NEED_UPDATE	= 1 << 3,
			MARKED_FOR_REMOVAL		= 1 << 6,
		}
		
		private StatusFlag _statusFlag = StatusFlag.NONE;

		
		protected GameObject()
		{
			GameObjectsManager.Add(this);
		}

		/// <summary>
		/// Each component gets its GameObject back reference set; a later Transform or Collider
		/// replaces an earlier one, but a second Renderer is logged and ignored.
		/// </summary>
		protected GameObject(params Component[] components)
		{
			_components = components;

			foreach (var c in _components)
			{
				c.GameObject = this;
				
				if (c is Transform transform)
				{
					Transform = transform;
				}
				
				if (c is Renderer renderer)
				{
					if (Renderer != null)
					{
						Logger.LogError("Multiple Renderers on one GameObject");
					}
					else
					{
						Renderer = renderer;
					}
				}

				if (c is Collider2D collider)
				{
					Collider = collider;
				}
			}
			
			GameObjectsManager.Add(this);
		}

		private bool GetStatus(StatusFlag statusFlag)
		{
			return (_statusFlag & statusFlag) != 0;
		}
		
		private void SetStatus(StatusFlag statusFlag, bool value)
		{
			if (value)
			{
				_statusFlag |= statusFlag;
			}
			else
			{
				_statusFlag &= ~statusFlag;
			}
		}

		/// <summary>
		/// Runs once, since a second call returns at the INITED check. It sets the object active
		/// without setting IS_ACTIVE_NEED_UPDATE, so no ShowRenderer call follows init.
		/// </summary>
		internal void InitInternal()
		{
			if (GetStatus(StatusFlag.INITED)) 
				return;
			
			SetStatus(StatusFlag.INITED, true);
			SetStatus(StatusFlag.IS_ACTIVE, true);

			if (_components == null)
				return;

			foreach (var c in _components)
			{
				c.Init();
			}
		}

		public virtual void Update()
		{
			
		}
		
		internal void UpdateInternal()
		{
			if (!IsActive()
			    || _components == null)
				return;
			
			foreach (var c in _components)
			{
				c.Update();
			}
		}

		/// <summary>
		/// Only marks the object; components are torn down later in DestroyInternal, and IsActive
		/// turns false at once.
		/// </summary>
		public virtual void Destroy()
		{
			SetStatus(StatusFlag.MARKED_FOR_REMOVAL, true);
		}
		
		internal void DestroyInternal()
		{
			if (!GetStatus(StatusFlag.MARKED_FOR_REMOVAL))
				return;
			
			if (_components == null)
				return;
			
			foreach (var c in _components)
			{
				c?.Destroy();
			}
			
			// Clearing leaves null slots, which the null-conditional calls here and in Reset
			// tolerate on later passes.
			Array.Clear(_components, 0, _components.Length);
		}

		internal void UpdateRendererInternal()
		{
			if (_components == null)
				return;

			if (GetStatus(StatusFlag.IS_ACTIVE_NEED_UPDATE))
			{
				Renderer?.ShowRenderer(GetStatus(StatusFlag.IS_ACTIVE));
				
				SetStatus(StatusFlag.IS_ACTIVE_NEED_UPDATE, false);
			}

			if (IsActive())
			{
				Renderer?.UpdateRenderer();
			}
		}

		public virtual void LateUpdate()
		{
			
		}
		
		public virtual void Reset(object source = null)
		{
			if (_components == null)
				return;
			
			foreach (var c in _components)
			{
				c?.Reset();
			}
		}
		
		public bool IsActive()
		{
			return GetStatus(StatusFlag.INITED) && GetStatus(StatusFlag.IS_ACTIVE) && !GetStatus(StatusFlag.MARKED_FOR_REMOVAL);
		}

		/// <summary>
		/// Visibility reaches the Renderer only in the next UpdateRendererInternal pass, through
		/// IS_ACTIVE_NEED_UPDATE.
		/// </summary>
		public void SetActive(bool isActive)
		{
			SetStatus(StatusFlag.IS_ACTIVE, isActive);
			SetStatus(StatusFlag.IS_ACTIVE_NEED_UPDATE, true);
		}
		
		public T GetComponent<T>() where T : Component
		{
			return _components?.OfType<T>().FirstOrDefault();
		}
	}
}
