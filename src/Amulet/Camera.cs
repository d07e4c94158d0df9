/*
 * Camera that forwards positions to an ICameraManager. It does so either directly through
 * SetPosition or by following a GameObject's Transform, whose OnPositionChanged events, raised
 * during Transform.Update, are relayed to the manager.
 */
using Amulet.Physics2D;

namespace Amulet 
{
    public class Camera
    {
        private Vector2f _position;
        private readonly ICameraManager _cameraManager;
        private GameObject _followGameObject;

        public Camera(ICameraManager cameraManager)
        {
            _cameraManager = cameraManager;
        }

        /// <summary>
        /// Detaches the follow handler only; the followed reference is kept until Follow replaces
        /// it.
        /// </summary>
        public void Destroy()
        {
            if (_followGameObject != null && _followGameObject.Transform != null)
            {
                _followGameObject.Transform.OnPositionChanged -= OnFollowPositionChanged;
            }
        }

        public void SetPosition(Vector2f pos)
        {
            _cameraManager.SetPosition(pos);
        }

        /// <summary>
        /// Objects without a Transform are ignored, and any object followed earlier has its
        /// handler detached.
        /// </summary>
        public void Follow(GameObject gameObject)
        {
            if(gameObject.Transform == null)
                return;
            
            // Detaching first keeps an earlier target from also moving the camera.
            Destroy();
            _followGameObject = gameObject;
            gameObject.Transform.OnPositionChanged += OnFollowPositionChanged;
        }

        private void OnFollowPositionChanged(Vector2f pos)
        {
            SetPosition(pos);
        }
    }

}
