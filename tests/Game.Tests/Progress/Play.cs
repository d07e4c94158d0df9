using System;
using System.Collections.Generic;
using System.Linq;
using CALLENEX.Input;
using CALLENEX.Quests;
using CALLENEX.UI;
using Game.Tests.Boot;
using Tokyo.Fader;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using ServiceLocator = Amulet.ServiceLocator;

namespace Game.Tests.Progress
{
    /// <summary>
    /// A game in progress for the progress tests: booted through GameBoot, and the game's own
    /// managers, panels and data reached as the game reaches them.
    /// </summary>
    internal static class Play
    {
        public static QuestManager Quests => ServiceLocator.Current.Get<QuestManager>();
        public static CameraManager Cameras => ServiceLocator.Current.Get<CameraManager>();
        public static InputManager Input => Object.FindObjectOfType<InputManager>();
        public static LocationData Location => DataManager.GraphData.CurrentLocation;

        public static T Config<T>(string id) where T : BaseDataSO => DataManager.GetConfig<T>(id);

        public static UIBasePanel Panel(PanelType type) => GameBoot.UI.GetPanelByType(type);

        /// <summary>
        /// A new classic-map game in slot 0, in hard mode when asked, chosen on the slot's mode tabs.
        /// </summary>
        public static string NewGame(bool isHardMode = false)
        {
            var path = GameBoot.Start();
            GameBoot.ToMainMenu();
            GameAnalyticsSDK.GameAnalytics.ProgressionEvents.Clear();
            GameBoot.NewGame(isHardMode: isHardMode);
            return path;
        }

        private static Image Fader => Object.FindObjectOfType<TokyoFader>().GetComponent<Image>();

        /// <summary>
        /// Runs a click that switches to another location with a fade, and steps until the fade has ended.
        /// </summary>
        public static void Switch(Action click)
        {
            var from = Location;
            click();
            Assert(EngineLoop.StepUntil(() => Location != from && Fader.color.a == 0f, GameBoot.MAX_FRAMES), "the switch");
            EngineLoop.Step();
        }

        /// <summary>
        /// Completes the first quest as a player does: the build menu opened and closed again.
        /// </summary>
        public static void OpenBuildMenu()
        {
            GameBoot.Open(WindowType.BuildMenu, () => GameBoot.Click(Panel(PanelType.FunctionButtonsPanel), "Build"));
            GameBoot.UI.CloseCurrentWindow();
            EngineLoop.Step(30);
        }

        /// <summary>
        /// Sends a quest event as the game's sender of that kind sends it.
        /// </summary>
        public static void Send(QuestEventType type, LocationData location, params BaseDataSO[] items) =>
            Quests.SendEvent(type, items.Length == 0 ? null : items.ToList(), location);

        public static QuestDataSO Quest(string id) => Config<QuestDataSO>(id);

        /// <summary>
        /// The texts shown under root, by object name.
        /// </summary>
        public static List<string> Texts(Component root, string name) =>
            root.GetComponentsInChildren<TMPro.TextMeshProUGUI>().Where(i => i.name == name).Select(i => i.text).ToList();

        public static Button Button(Component root, string name) =>
            root.GetComponentsInChildren<Button>(true).First(i => i.name == name);

        private static void Assert(bool condition, string what)
        {
            if (!condition)
            {
                throw new TimeoutException(what + " did not run. Errors:\n" + GameBoot.Errors);
            }
        }
    }
}
