/*
 * Poolable key binding that tracks pressed state across two polls. InputManager feeds it
 * SetPressedStatus on each update and fires it when GetKeyStatus equals TargetKeyStatus.
 */
#region

using System;

#endregion


namespace Amulet.Input {
    public class InputEvent : IRecyclable {
        public Action     OnFired;
        public InputDevice Device;
        public KeyStatus  TargetKeyStatus;

        private bool _isPrevPressed;
        private bool _isPressed;

        public KeyCode KeyCode;

        public InputEvent Init() {
            return this;
        }

        /// <summary>
        /// Call this once per poll: the old current value shifts into the previous slot, so the
        /// comparison spans exactly two polls.
        /// </summary>
        public void SetPressedStatus(bool isPressed) {
            _isPrevPressed = _isPressed;
            _isPressed     = isPressed;
        }

        public void Fire() {
            OnFired?.Invoke();
        }

        /// <summary>
        /// A key pressed on one poll then released on the next reads Pressed, then Released. Not
        /// pressed on both polls reads PressedOut.
        /// </summary>
        public KeyStatus GetKeyStatus() {
            if (!_isPressed && !_isPrevPressed) return KeyStatus.PressedOut;
            if (_isPressed && !_isPrevPressed) return KeyStatus.Pressed;
            if (_isPressed && _isPrevPressed) return KeyStatus.Hold;
            if (!_isPressed && _isPrevPressed) return KeyStatus.Released;
            return KeyStatus.None;
        }

        /// <summary>
        /// TargetKeyStatus is not cleared here, so a pooled event keeps its old target until it is
        /// set again.
        /// </summary>
        public void Reset(object source = null) {
            Device        = InputDevice.None;
            _isPrevPressed = false;
            _isPressed     = false;
            KeyCode       = KeyCode.NONE;
            OnFired        = null;
        }

        public void Destroy() { }
    }
}
