using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using CALLENEX.Composition;
using CALLENEX.UI;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Game.Tests.Boot
{
    /// <summary>
    /// Boots the game as the player does, in the test's process: a reset engine, the game's own scenes
    /// and persistent data in a temporary folder, stepped frame by frame.
    /// </summary>
    public static class GameBoot
    {
        /// <summary>
        /// Enough frames for any wait of the game's own (two minutes at 60 frames a second).
        /// </summary>
        public const int MAX_FRAMES = 60 * 120;

        private static readonly StringWriter _errors = new StringWriter();

        /// <summary>
        /// What the engine logged as errors and exceptions since the last Start.
        /// </summary>
        public static string Errors => _errors.ToString();

        public static UIManager UI => Object.FindObjectOfType<UIManager>();

        /// <summary>
        /// Resets the engine and loads "_root" with persistent data in dataPath, or in a new temporary
        /// folder when none is given; returns that folder.
        /// </summary>
        public static string Start(string dataPath = null)
        {
            EngineLoop.Reset();
            // A boot runs in a new process in the engine; here the game's service locator starts again.
            typeof(Amulet.ServiceLocator).GetField("_isInited", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
            _errors.GetStringBuilder().Clear();
            Console.SetError(_errors);
            Application.persistentDataPath = dataPath ?? Directory.CreateTempSubdirectory("game-tests-").FullName;
            GameComposition.RegisterScenes();
            EngineLoop.Start("_root");
            return Application.persistentDataPath;
        }

        /// <summary>
        /// Steps until the main menu is open. The data-sharing prompt, when it comes, is answered with
        /// shareData; returns whether it came.
        /// </summary>
        public static bool ToMainMenu(bool shareData = true)
        {
            var prompt = UI.GetWindowByType(WindowType.AgreementsWindow);
            var isPromptOpened = false;
            var isPromptShown = false;
            prompt.OnWindowOpened += () => isPromptOpened = true;
            Open(WindowType.MainMenu, null, () =>
            {
                // Answered once the prompt has finished opening.
                if (isPromptOpened && !isPromptShown)
                {
                    isPromptShown = true;
                    prompt.GetComponentInChildren<Toggle>(true).isOn = shareData;
                    Click(prompt, "Play");
                }
            });

            // The queue's last steps (analytics, cached achievements) run in the frame after the menu opens.
            EngineLoop.Step(2);
            return isPromptShown;
        }

        /// <summary>
        /// Runs act (a click, say), then steps until the window of the given type has finished opening,
        /// as its own OnWindowOpened tells, calling eachFrame before every step.
        /// </summary>
        public static void Open(WindowType type, Action act, Action eachFrame = null)
        {
            var window = UI.GetWindowByType(type);
            var isOpened = false;
            Action onOpened = () => isOpened = true;
            window.OnWindowOpened += onOpened;
            act?.Invoke();
            var isDone = EngineLoop.StepUntil(() =>
            {
                eachFrame?.Invoke();
                return isOpened;
            }, MAX_FRAMES);
            window.OnWindowOpened -= onOpened;
            if (!isDone)
            {
                throw new TimeoutException($"{type} did not open. Errors:\n" + Errors);
            }
        }

        /// <summary>
        /// From the main menu: opens the slot menu and returns the entry of the given slot.
        /// </summary>
        public static UISelectSaveSlot Slot(int slot)
        {
            Open(WindowType.SelectSaveMenu, () => Click(UI, "SelectSlot"));
            return UI.GetComponentsInChildren<UISelectSaveSlot>(true)[slot];
        }

        /// <summary>
        /// From the main menu: a new game on the classic map in the given empty slot, in hard mode when
        /// asked (the slot's mode tab), stepped until the intro has handed the graph to the player.
        /// </summary>
        public static void NewGame(int slot = 0, bool isHardMode = false)
        {
            var entry = Slot(slot);
            if (isHardMode)
            {
                entry.GetComponentsInChildren<UISliderTabs>().First(i => i.name == "GameModeTabs").GetElementByIndex(1).OnClick();
            }

            Click(entry, "NewGame");
            WaitForPlay("The new game did not start.");
        }

        /// <summary>
        /// From the main menu: loads the save in the given slot, stepped until the graph is handed to
        /// the player.
        /// </summary>
        public static void LoadSlot(int slot = 0)
        {
            Click(Slot(slot), "Load");
            WaitForPlay("The save did not load.");
        }

        private static void WaitForPlay(string failure)
        {
            if (!EngineLoop.StepUntil(() => !GraphManager.IsGlobalChangesLock && UI.GetPanelByType(PanelType.QuestPanel).gameObject.activeSelf, MAX_FRAMES))
            {
                throw new TimeoutException(failure + " Errors:\n" + Errors);
            }
        }

        /// <summary>
        /// Quits the game as the player does, then boots it again on the same persistent data.
        /// </summary>
        public static string Restart()
        {
            var dataPath = Application.persistentDataPath;
            Application.Quit();
            return Start(dataPath);
        }

        /// <summary>
        /// Clicks the button named name under root (inactive ones included, as a test reaches them).
        /// </summary>
        public static void Click(Component root, string name)
        {
            var button = root.GetComponentsInChildren<Button>(true).FirstOrDefault(i => i.name == name)
                         ?? throw new ArgumentException($"No button {name} under {root.name}");
            button.onClick.Invoke();
        }

        public static T Window<T>(WindowType type) where T : class => UI.GetWindowByType<T>(type);

        /// <summary>
        /// Moves the mouse over a world point, through the main camera as it stands.
        /// </summary>
        public static void MouseAt(Vector2 worldPoint) =>
            UnityEngine.InputSystem.Mouse.current.position.SetValue(Object.FindObjectOfType<CameraManager>().MainCamera.WorldToScreenPoint(worldPoint));

        /// <summary>
        /// Places a construction as the player does after clicking its build button: the cursor node
        /// follows the mouse to the world point (the node's centre), a left click places it, then the
        /// frames of its construction pass. Returns the working node, or null when the click could not
        /// place it (the cursor node is then cancelled with Esc).
        /// </summary>
        public static BaseNode Place(ConstructionData config, Vector2 center)
        {
            var keyboard = UnityEngine.InputSystem.Keyboard.current;
            var leftButton = UnityEngine.InputSystem.Mouse.current.leftButton;
            MouseAt(center);
            GraphManager.Instance().SpawnNode(config);
            var node = DataManager.GraphData.GetLastCreatedNode(config);
            EngineLoop.Step();
            leftButton.Press();
            EngineLoop.Step();
            leftButton.Release();
            if (node == null || node.NodeState.State != NodeGeneratorStateType.UnderConstruction)
            {
                keyboard.escapeKey.Press();
                EngineLoop.Step(2);
                keyboard.escapeKey.Release();
                return null;
            }

            EngineLoop.StepUntil(() => node.IsWorkState, MAX_FRAMES);
            return node;
        }
    }
}
