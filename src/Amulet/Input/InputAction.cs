/*
 * Binds one action enum value to the input events that can trigger it.
 */
#region

using System;
using System.Collections.Generic;

#endregion


namespace Amulet.Input {
    public class InputAction {
        public readonly Enum                  Action;
        public readonly List<InputEvent>      Events;

        public InputAction(Enum action, List<InputEvent> events) {
            Action = action;
            Events = events;
        }
    }
}
