using System.Linq;
using System.Reflection;
using Backtrace.Unity;
using CALLENEX.Data;
using CALLENEX.Input;
using CALLENEX.UI;
using GameAnalyticsSDK;
using Game.Tests.Boot;
using Steamworks;
using TMPro;
using Unity.Services.Analytics;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Game.Tests.Meta
{
    /// <summary>
    /// What the tests of the menus, settings and services share.
    /// </summary>
    internal static class Meta
    {
        private const BindingFlags ANY = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

        public static InputManager Input => Object.FindObjectOfType<InputManager>();

        /// <summary>
        /// The level's storage node.
        /// </summary>
        public static BaseNode Storage => DataManager.GraphData.GetNodeByEntityID("Storage_5d1c0e2a-6b7f-4f3e-9a41-0c2d8e7b1f10");

        public static PointerEventData LeftClick => new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left };

        /// <summary>
        /// The third-party stand-ins live for the whole test process: back to a process that has
        /// started none of them.
        /// </summary>
        public static void ResetServices()
        {
            typeof(GameAnalytics).GetProperty(nameof(GameAnalytics.IsInitialized)).SetValue(null, false);
            typeof(GameAnalytics).GetProperty(nameof(GameAnalytics.IsEventSubmissionEnabled)).SetValue(null, true);
            GameAnalytics.ProgressionEvents.Clear();
            var analytics = AnalyticsService.Instance;
            typeof(AnalyticsService).GetProperty(nameof(analytics.IsCollecting)).SetValue(analytics, false);
            typeof(AnalyticsService).GetProperty(nameof(analytics.IsDeletionRequested)).SetValue(analytics, false);
            analytics.Events.Clear();
            typeof(Unity.Services.Core.UnityServices).GetProperty(nameof(Unity.Services.Core.UnityServices.State)).SetValue(null, Unity.Services.Core.ServicesInitializationState.Uninitialized);
            typeof(BacktraceClient).GetProperty(nameof(BacktraceClient.Instance)).SetValue(null, null);
            SteamUserStats.UnlockedAchievements.Clear();
        }

        /// <summary>
        /// A serialized field the engine would show in its inspector.
        /// </summary>
        public static T Field<T>(object target, string name)
        {
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                if (type.GetField(name, ANY) is FieldInfo field)
                {
                    return (T)field.GetValue(target);
                }
            }

            return default;
        }

        /// <summary>
        /// Points the loaded data at the limited-content configuration, as a limited build's data does.
        /// </summary>
        public static void LimitContent()
        {
            typeof(DataStorage).GetProperty(nameof(DataStorage.AvailableContent)).SetValue(
                Resources.Load<DataStorage>("Data/DataStorage"), Resources.Load<AvailableContentData>("Data/AvailableContent"));
        }

        /// <summary>
        /// Clicks the tab showing label among the tabs under root.
        /// </summary>
        public static void ClickTab(Component root, string label)
        {
            var tab = root.GetComponentsInChildren<UISliderTabsElement>(true).First(i => i.GetComponentInChildren<TextMeshProUGUI>(true).text == label);
            tab.GetComponent<Button>().onClick.Invoke();
        }

        public static T Row<T>(string setting) where T : UIBaseSettingRow =>
            GameBoot.UI.GetWindowByType(WindowType.SettingsMenu).GetComponentsInChildren<T>(true).First(i => i.name == setting);

        public static UISettingsMenu OpenSettings(WindowType from)
        {
            GameBoot.Open(WindowType.SettingsMenu, () => GameBoot.Click(GameBoot.UI.GetWindowByType(from), "Settings"));
            return GameBoot.Window<UISettingsMenu>(WindowType.SettingsMenu);
        }

        /// <summary>
        /// A new game where the first quest is done: it asks for the build menu.
        /// </summary>
        public static void PlayFirstQuest()
        {
            GameBoot.NewGame();
            GameBoot.Open(WindowType.BuildMenu, () => Input.OnOpenBuildMenu());
            Escape();
        }

        /// <summary>
        /// Esc on an open window, stepped until it has closed.
        /// </summary>
        public static void Escape()
        {
            Input.OnEscDown();
            EngineLoop.StepUntil(() => !GameBoot.UI.HasOpenedWindow, GameBoot.MAX_FRAMES);
        }

        public static string[] Texts(Component root) => root.GetComponentsInChildren<TextMeshProUGUI>().Select(i => i.text).ToArray();
    }
}
