/*
 * Contract for a rendering layer that creates, shows, moves, rotates, scales and destroys game
 * objects, sets their HP progress and places tiles by ID.
 */
using UnityEngine;

namespace Amulet
{
    public interface IBridgeRenderManager
    {
        void Instantiate(GameObject gameObject);
        void SetVisible(GameObject gameObject, bool isShow);
        void SetPosition(GameObject gameObject, Vector2f pos);
        void SetRotation(GameObject gameObject, float rotation);
        void SetScale(GameObject gameObject, float scale);
        void SetHP(GameObject gameObject, float hpProgress);
        void TileMapSetTile(int tileID, Vector2i pos);
        void Destroy(GameObject gameObject);
    }
}
