/*
 * Static debug helpers. Draw requests go to the bridge set by Init and are dropped while none is
 * set. InitInput binds F10 to toggling collider display in CollisionManager, and _isShowColliders
 * flips on each press.
 */
using Amulet.Input;
using Amulet.Physics2D;

namespace Amulet
{
    public static class Debug
    {
        private static IDebugBridge _debugBridge;
        private static bool _isShowColliders;

        public static void Init(IDebugBridge debugBridge)
        {
            _debugBridge = debugBridge;
        }

        /// <summary>
        /// Needs an InputManager already registered in ServiceLocator, as BaseGameManager.Init
        /// does, so call it after that.
        /// </summary>
        public static void InitInput()
        {
            var inputManager = ServiceLocator.Current.Get<InputManager>();
            
            var testButtonColliders = new InputEvent()
            {
                Device = InputDevice.Keyboard,
                TargetKeyStatus = KeyStatus.Pressed,
                KeyCode = KeyCode.F10,
            };
            testButtonColliders.OnFired += () =>
            {
                _isShowColliders = !_isShowColliders;
                CollisionManager.DebugShowColliders(_isShowColliders);
            };
            inputManager.AddSingleInputEvent(testButtonColliders);
        }

        /// <summary>
        ///  Just draw primitive by value
        /// </summary>
        /// <param name="primitive"></param>
        public static void DrawPrimitive(DebugDrawPrimitive primitive)
        {
            if(primitive == null)
                return;

            _debugBridge?.DrawPrimitive(primitive);
        }
        
        /// <summary>
        /// Need pos.x, pos.y in tilemap coordinates, and radius
        /// </summary>
        public static void DrawCircle(Vector2f pos, float radius)
        {
            if(_debugBridge == null)
                return;
        
            var primitive = new DebugDrawPrimitive();
            primitive.DrawType = DebugDrawType.Circle;
            // Position and radius are both scaled by GameConst.PPU; with a PPU of 16, pos (2,3)
            // and radius 1 would become (32,48) and 16.
            primitive.pos1 = pos * GameConst.PPU;
            primitive.val1 = radius * GameConst.PPU;
            
            _debugBridge.DrawPrimitive(primitive);
        }
    }
}
