using System.Linq;
using CALLENEX.Data;
using CALLENEX.Input;
using CALLENEX.UI;
using Game.Tests.Boot;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem.Controls;
using Object = UnityEngine.Object;

namespace Game.Tests.Build
{
    /// <summary>
    /// What the build tests do as the player: a new game (normal or hard), key presses and node drags;
    /// and what they look up: the level's nodes, configs, the shown location's stock, UI objects.
    /// </summary>
    internal static class Player
    {
        public const string STORAGE = "Storage_5d1c0e2a-6b7f-4f3e-9a41-0c2d8e7b1f10";
        public const string SAWMILL = "Sawmill_c47e9b13-2a5d-4e86-b9f0-1d3a6c8e5f27";
        public const string MOUNTAINS = "Mountains_19d8a996-7f02-4e37-9015-95c0e086990d";

        public static InputManager Input => Object.FindObjectOfType<InputManager>();

        public static PointerEventData Left => new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left };

        public static void NewGame()
        {
            GameBoot.Start();
            GameBoot.ToMainMenu();
            GameBoot.NewGame();
        }

        /// <summary>
        /// A new game in hard mode, where every quest but the key ones completes at its next event.
        /// </summary>
        public static void NewHardGame()
        {
            GameBoot.Start();
            GameBoot.ToMainMenu();
            GameBoot.NewGame(isHardMode: true);
        }

        public static UISliderTabsElement Tab(Component tabs, string id) =>
            tabs.GetComponentsInChildren<UISliderTabsElement>().First(i => i.BaseData.ID == id);

        public static BaseNode Node(string id) => DataManager.GraphData.GetNodeByEntityID(id);

        public static T Config<T>(string id) where T : BaseDataSO => DataManager.GetConfig<T>(id);

        public static int Stock(string stuff) => DataManager.GraphData.GlobalStuffStorage[DataManager.GraphData.CurrentLocation.ID][Config<StuffType>(stuff)];

        /// <summary>
        /// Presses a key or button for one frame.
        /// </summary>
        public static void Press(ButtonControl button)
        {
            button.Press();
            EngineLoop.Step();
            button.Release();
        }

        /// <summary>
        /// Presses on the node with the mouse over worldPoint, drags it through the given points (a
        /// frame each), and releases it.
        /// </summary>
        public static void Drag(BaseNode node, Vector2 worldPoint, params Vector2[] through)
        {
            GameBoot.MouseAt(worldPoint);
            node.OnPointerDown(Left);
            foreach (var point in through)
            {
                GameBoot.MouseAt(point);
                node.OnDrag(Left);
                EngineLoop.Step();
            }

            node.OnPointerUp(Left);
        }

        /// <summary>
        /// The object named name nearest under root, inactive ones included.
        /// </summary>
        public static GameObject Child(Component root, string name) =>
            root.GetComponentsInChildren<Transform>(true).Where(i => i.name == name).OrderBy(Depth).First().gameObject;

        private static int Depth(Transform transform) => transform.parent == null ? 0 : 1 + Depth(transform.parent);
    }
}
