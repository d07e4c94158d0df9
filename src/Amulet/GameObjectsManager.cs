/*
 * Frame scheduler for game objects, built from five queues in a ring. New objects wait in the init
 * queue, then each Update call moves them through init, update, destroy, renderer and late-update
 * stages. They end back in the update queue for the next frame. An object added after the init
 * stage has drained waits until the next call.
 */
using System.Collections.Generic;

namespace Amulet
{
	public static class GameObjectsManager
	{
		private static readonly Queue<GameObject> _initQ = new ();
		private static readonly Queue<GameObject> _updateQ = new ();
		private static readonly Queue<GameObject> _destroyQ = new ();
		private static readonly Queue<GameObject> _updateRendererQ = new ();
		private static readonly Queue<GameObject> _lateUpdateQ = new ();

		
		public static void Add(GameObject gameObject)
		{
			_initQ.Enqueue(gameObject);
		}
		
		public static void Update()
		{
			HandleQueue(_initQ, _updateQ, (go) => 
			{
				go.InitInternal();
			});
			
			HandleQueue(_updateQ, _destroyQ, HandleUpdateQueue);
			
			HandleQueue(_destroyQ, _updateRendererQ, (go) => 
			{
				go.DestroyInternal();
			});
			
			HandleQueue(_updateRendererQ, _lateUpdateQ, (go) => 
			{
				go.UpdateRendererInternal();
			});
			
			HandleQueue(_lateUpdateQ, _updateQ, (go) => 
			{
				go.LateUpdate();
			});
		}
		
		/// <summary>
		/// Drains currQueue fully, so every object is handled once per stage and moved on; nothing
		/// leaves the ring.
		/// </summary>
		private static void HandleQueue(Queue<GameObject> currQueue, Queue<GameObject> nextQueue, System.Action<GameObject> gameObjectForMethodCallback)
		{
			while (currQueue.Count > 0)
			{
				var go = currQueue.Dequeue();
				gameObjectForMethodCallback(go);
				nextQueue.Enqueue(go);
			}
		}
		
		/// <summary>
		/// Inactive or removal-marked objects skip both the overridable Update and the component
		/// updates but stay queued.
		/// </summary>
		private static void HandleUpdateQueue(GameObject go)
		{
			if (!go.IsActive()) 
				return;
			
			go.Update();
			go.UpdateInternal();
		}
	}
}
