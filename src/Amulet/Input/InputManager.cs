/*
 * Polls keyboard state on each Update for the current game mode's actions and for standalone
 * events, then fires the events whose status matches their target. All pressed states are
 * refreshed before any dispatch, so each status compares this poll with the previous one.
 * SetCurrentGameMode must run before Update, because the action list is only loaded there.
 * OnAction and OnEvent are static, so every instance raises the same listeners.
 */
#region

using System;
using System.Collections.Generic;

#endregion


namespace Amulet.Input {
    public class InputManager {
        public static Action<Enum, InputEvent> OnAction;
        public static Action<InputEvent>       OnEvent;

        private readonly IInputPoller _inputPoller;

        private readonly InputMap       _map;
        private          Enum           _currentGameMode;
        private          List<InputAction> _currentGameModeActionList;

        private readonly List<InputEvent> _singleInputEvents = new List<InputEvent>();

        public InputManager(IInputPoller inputPoller, InputMap map) {
            _inputPoller = inputPoller;
            _map         = map;
        }

        public void SetCurrentGameMode(Enum gameMode) {
            _currentGameMode           = gameMode;
            // A mode with no entry in the map throws KeyNotFoundException from the dictionary
            // lookup.
            _currentGameModeActionList = _map.GetGameModeActionList(_currentGameMode);
        }

        public void AddSingleInputEvent(InputEvent inputEvent) {
            _singleInputEvents.Add(inputEvent);
        }

        public void Update() {
            UpdateStatus();
            HandleEvents();
        }

        private void UpdateStatus() {
            foreach (InputAction action in _currentGameModeActionList) {
                foreach (InputEvent inputEvent in action.Events) {
                    // Only keyboard events are polled; events for other devices keep their
                    // previous state.
                    switch (inputEvent.Device) {
                        case InputDevice.Keyboard:
                            UpdateKeyboardStatus(inputEvent);
                            break;
                    }
                }
            }

            foreach (InputEvent inputEvent in _singleInputEvents) {
                switch (inputEvent.Device) {
                    case InputDevice.Keyboard:
                        UpdateKeyboardStatus(inputEvent);
                        break;
                }
            }
        }

        private void UpdateKeyboardStatus(InputEvent inputEvent) {
            bool isPressed = _inputPoller.GetKeyStatus(inputEvent.KeyCode);

            inputEvent.SetPressedStatus(isPressed);
        }

        private void HandleEvents() {
            foreach (InputAction action in _currentGameModeActionList) {
                foreach (InputEvent inputEvent in action.Events) {
                    // Within one action, the break means only the first matching event fires in an
                    // update, although every event was still polled.
                    if (inputEvent.Device == InputDevice.Keyboard && inputEvent.GetKeyStatus() == inputEvent.TargetKeyStatus) {
                        // OnAction is raised before the event's own OnFired callback.
                        OnAction?.Invoke(action.Action, inputEvent);
                        inputEvent.Fire();
                        break;
                    }
                }
            }

            // Standalone events have no break, so each one that matches fires on its own.
            foreach (InputEvent inputEvent in _singleInputEvents) {
                switch (inputEvent.Device) {
                    case InputDevice.Keyboard:
                        if (inputEvent.GetKeyStatus() == inputEvent.TargetKeyStatus) {
                            OnEvent?.Invoke(inputEvent);
                            inputEvent.Fire();
                        }

                        break;
                }
            }
        }
    }
}
