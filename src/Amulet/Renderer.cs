/*
 * Renderer component base holding the render bridge. ShowRenderer sets the owner's visibility
 * through it, and UpdateRenderer is a per-frame hook for subclasses.
 */
namespace Amulet
{
	public class Renderer : Component
	{
		protected readonly IBridgeRenderManager _bridgeRenderManager;
		protected Renderer(IBridgeRenderManager bridgeRenderManager)
		{
			_bridgeRenderManager = bridgeRenderManager;
		}

		public IBridgeRenderManager GetBridgeRenderManager()
		{
			return _bridgeRenderManager;
		}

		public virtual void ShowRenderer(bool isShown)
		{
			_bridgeRenderManager.SetVisible(GameObject, isShown);
		}

		public virtual void UpdateRenderer() 
		{

		}
	}
}
