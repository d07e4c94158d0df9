using System;
using System.IO;
using System.Linq;
using CALLENEX.Input;
using CALLENEX.UI;
using Game.Tests.Boot;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using Object = UnityEngine.Object;

namespace Game.Tests.World
{
    /// <summary>
    /// A game in progress for the world jobs: the default level as a player's save, changed by the
    /// test, loaded from the main menu through the slot menu.
    /// </summary>
    internal static class WorldGame
    {
        public static readonly PointerEventData LeftClick = new PointerEventData(null) { button = PointerEventData.InputButton.Left };

        public static InputManager Input => Object.FindObjectOfType<InputManager>();

        public static T Service<T>() where T : class, IMPTService => Amulet.ServiceLocator.Current.Get<T>();

        /// <summary>
        /// Boots to the main menu, writes the default level changed by edit to slot 0 and loads it.
        /// </summary>
        public static void Load(Action<LevelSaveSchema> edit)
        {
            GameBoot.Start();
            GameBoot.ToMainMenu();
            var save = SaveManager.LoadDefaultSave();
            save.System.Version = Application.version;
            edit(save);
            File.WriteAllText(SaveManager.GetSavePath(0), JsonConvert.SerializeObject(save));
            LoadSlot();
        }

        /// <summary>
        /// From the main menu: loads slot 0 and lets the loaded game run a few frames.
        /// </summary>
        public static void LoadSlot()
        {
            GameBoot.LoadSlot();
            EngineLoop.Step(20);
        }

        /// <summary>
        /// The game at three times its speed (the hotkey), in frames of a fifth of a second with one
        /// physics step each: a rain cloud takes minutes to pass. The caller puts FrameTime back.
        /// </summary>
        public static void Fast()
        {
            EngineLoop.FrameTime = 0.2f;
            Time.fixedDeltaTime = 0.6f;
            Input.OnSetGameSpeed3();
        }

        public static BaseNode Node(string idPrefix) => DataManager.GraphData.GraphNodes.First(i => i.ID.StartsWith(idPrefix));

        public static NodeSaveSchema NodeSave(string id, string config, float x, float y) =>
            new NodeSaveSchema { ID = id, ConfigID = config, Position = new Vector2SaveSchema(x, y) };

        /// <summary>
        /// The colour of the rain effect a node shows.
        /// </summary>
        public static Color Effect(BaseNode node) => node.GetComponentsInChildren<SpriteRenderer>(true).First(i => i.name == "EffectRain").color;

        public static void MouseAt(Vector2 world) =>
            Mouse.current.position.SetValue(Service<CameraManager>().MainCamera.WorldToScreenPoint(world));

        public static void ClickMouse()
        {
            Mouse.current.leftButton.Press();
            EngineLoop.Step(2);
            Mouse.current.leftButton.Release();
        }
    }
}
