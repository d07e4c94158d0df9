/*
 * Maps each game mode to its input actions; an unknown mode makes the dictionary indexer throw.
 */
using System;
using System.Collections.Generic;

namespace Amulet.Input {
    public class InputMap {
        private Dictionary<Enum, List<InputAction>> _map;

        public InputMap(Dictionary<Enum, List<InputAction>> map) => _map = map;

        public List<InputAction> GetGameModeActionList(Enum gameMode) => _map[gameMode];
    }
}
