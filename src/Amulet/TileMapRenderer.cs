/*
 * Renderer that sets tiles through the bridge and ignores ShowRenderer, so SetActive never changes
 * its visibility.
 */
using Amulet;

namespace Amulet
{
	public class TileMapRenderer : Renderer
	{
		public TileMapRenderer(IBridgeRenderManager bridgeRenderManager) : base(bridgeRenderManager)
		{
		}

		public void SetTile(int id, Vector2i pos)
		{
			_bridgeRenderManager.TileMapSetTile(id, pos);
		}

		public override void ShowRenderer(bool isShown)
		{
		}
	}
}
