/*
 * Builds the "_root" scene in code. Build loads the DataStorage, GraphData and GameRuntime assets
 * and creates GameManager. It puts the other managers under GameManager's transform, apart from
 * UIManager, which Ui puts on the canvas it creates. It then wires each manager with chained Set
 * calls. Every window and panel builder in the other RootScene parts receives one UiContext
 * holding the shared assets and managers. GameManager is wired last, once everything it points to
 * exists. The string keys given to Set aren't checked by the compiler, unlike the nameof method
 * names, so renaming a component field means changing its string here.
 */
using System.Collections.Generic;
using Backtrace.Unity.Model;
using CALLENEX.Audio;
using CALLENEX.Data;
using CALLENEX.Input;
using CALLENEX.UI;
using Cinemachine;
using I2.Loc;
using TMPro;
using Tokyo.Fader;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using static CALLENEX.Composition.Compose;

namespace CALLENEX.Composition
{
    /// <summary>
    /// The "_root" scene: GameManager with the managers it references, the camera and the UI.
    /// </summary>
    internal static partial class RootScene
    {
        public static void Build()
        {
            // Each of the three assets is loaded once, and the same reference is handed to several
            // managers and to the UI builders.
            var dataStorage = Load<DataStorage>("Data/DataStorage");
            var graphData = Load<GraphData>("Data/GraphData");
            var gameRuntime = Load<GameRuntime>("Data/GameRuntime");

            var gameManager = Add<GameManager>("GameManager");
            // The managers below take this transform as their parent, which groups them under
            // GameManager in the hierarchy.
            var managers = gameManager.transform;

            var cameraManager = Add<CameraManager>("CameraManager", managers);
            // Both cameras are built at orthographic size 16, which is also the end value of the
            // intro curve below, so the three numbers should stay in step.
            var mainCamera = Add<Camera>("Main Camera", managers);
            mainCamera.With<CinemachineBrain>();
            mainCamera.orthographicSize = 16f;
            // At z = -10 the camera sits in front of content at z = 0, because a Unity camera
            // looks along +z.
            mainCamera.transform.position = new Vector3(0f, 0f, -10f);
            var virtualCamera = Add<CinemachineVirtualCamera>("Virtual Camera", managers);
            virtualCamera.m_Lens.OrthographicSize = 16f;
            // The intro curve runs from 40 at time 0 to 16 at time 1. These Keyframe constructors
            // give flat tangents, so the curve passes 28 at time 0.5, halfway between the two
            // values.
            cameraManager.Set("_graphData", graphData).Set("_mainCamera", mainCamera).Set("_vCam", virtualCamera)
                .Set("_introSizeCurve", new AnimationCurve(new Keyframe(0f, 40f), new Keyframe(1f, 16f)));

            // The trackpad setting goes to InputManager rather than to SettingsManager, and the
            // InputActionAsset is an empty one created in code.
            var inputManager = Add<InputManager>("InputManager", managers).Set("_gameRuntime", gameRuntime)
                .Set("_enableTrackpadSettings", Load<Setting>("Settings/Trackpad"))
                .Set("_inputActionAsset", ScriptableObject.CreateInstance<InputActionAsset>());
            Add<EventSystem>("EventSystem", managers);

            var settingsManager = Add<SettingsManager>("SettingsManager", managers);
            // Each pair maps a SettingsManager field to the asset of the same name under
            // "Settings/". For example, ("_videoFPSLimit", "FPSLimit") loads "Settings/FPSLimit"
            // into _videoFPSLimit.
            foreach (var (field, setting) in new[]
            {
                ("_audioMasterVolume", "MasterVolume"), ("_audioMusicVolume", "MusicVolume"), ("_audioSFXVolume", "SFXVolume"),
                ("_videoWindowResolution", "WindowResolution"), ("_videoWindowMode", "WindowMode"), ("_videoFPSLimit", "FPSLimit"),
                ("_videoVSync", "VSync"), ("_uiScale", "UIScale"), ("_language", "Language"), ("_sharingData", "SharingData"),
            })
            {
                settingsManager.Set(field, Load<Setting>("Settings/" + setting));
            }

            var audioManager = Add<AudioManager>("AudioManager", managers);
            var audioRoot = audioManager.transform;
            var theme = new AudioClip { name = "Theme" }.Set("length", 180f);
            // The SFX source gets the same false flag that the hidden panels and windows get. The
            // pool parent "SFXPool" shares the audio root, and the master volume setting is loaded
            // from the same path SettingsManager receives it from.
            audioManager.Set("_mixer", new AudioMixer()).Set("_audioSourceProto", Add<AudioSource>("SFXSource", audioRoot, false))
                .Set("_musicSource", Add<AudioSource>("Music", audioRoot)).Set("_uiSource", Add<AudioSource>("UI", audioRoot))
                .Set("_bridge", dataStorage.AudioBridge).Set("_masterVolumeSetting", Load<Setting>("Settings/MasterVolume"))
                .Set("_musicPlaylist", new[] { theme }).Set("_poolParent", Obj("SFXPool", audioRoot).transform);

            // LocalizationManager must exist before Ui runs, because UiContext takes it and the
            // text callbacks in the builders use it as their target.
            var localizationManager = Add<LocalizationManager>("LocalizationManager", managers);
            var uiManager = Ui(new UiContext(gameRuntime, graphData, dataStorage, gameManager, localizationManager));

            // GameManager is wired last because it references every manager created above,
            // including the UIManager returned by Ui.
            gameManager.Set("_sdkManager", Add<SDKManager>("SDKManager", managers)).Set("_cameraManager", cameraManager)
                .Set("_inputManager", inputManager).Set("_uiManager", uiManager).Set("_audioManager", audioManager)
                .Set("_settingsManager", settingsManager).Set("_localizationManager", localizationManager)
                .Set("_dataStorage", dataStorage).Set("_graphData", graphData)
                .Set("_backtraceConfig", ScriptableObject.CreateInstance<BacktraceConfiguration>());
        }

        /// <summary>
        /// The canvas with every window and panel UIManager lists, the screens it switches and the
        /// fader over everything.
        /// </summary>
        private static UIManager Ui(UiContext context)
        {
            var canvas = Obj("Canvas", null, true, true).transform;
            // NameToLayer returns -1 when the project defines no layer named "UI".
            canvas.gameObject.layer = LayerMask.NameToLayer("UI");
            canvas.With<Canvas>();
            // The UIManager is stored in the context before any window or panel is built.
            // BackButton and FunctionButtons read ui.UIManager as a click target, so if it were
            // assigned later they would receive null.
            var uiManager = context.UIManager = canvas.With<UIManager>();

            var windows = new List<UIManager.WindowEntity>();
            // The local helper pairs each WindowType with the window its builder returns, and
            // UIManager gets the whole list through _windows.
            void Window(WindowType type, UIBaseWindow window) => windows.Add(new UIManager.WindowEntity { WindowType = type, Window = window });
            Window(WindowType.Inspector, Inspector(canvas, context));
            Window(WindowType.BuildMenu, BuildMenu(canvas, context));
            Window(WindowType.ResearchMenu, ResearchMenu(canvas, context));
            Window(WindowType.PauseMenu, PauseMenu(canvas));
            Window(WindowType.AgreementsWindow, AgreementsWindow(canvas));
            Window(WindowType.SettingsMenu, SettingsMenu(canvas, context));
            Window(WindowType.CreditsWindow, CreditsWindow(canvas, context));
            Window(WindowType.MainMenu, MainMenu(canvas, context));
            Window(WindowType.SelectSaveMenu, SelectSaveMenu(canvas, context));
            Window(WindowType.DemoEndWindow, DemoEndWindow(canvas, context));

            var panels = new List<UIManager.PanelEntity>();
            // Panels are paired with their PanelType the same way and reach UIManager through
            // _panels.
            void Panel(PanelType type, UIBasePanel panel) => panels.Add(new UIManager.PanelEntity { PanelType = type, Panel = panel });
            Panel(PanelType.TitleBar, TitleBar(canvas, context));
            Panel(PanelType.GameSpeedBar, GameSpeedBar(canvas, context));
            Panel(PanelType.ResourcesPanel, ResourcesPanel(canvas, context));
            Panel(PanelType.QuestPanel, QuestPanel(canvas, context));
            Panel(PanelType.FunctionButtonsPanel, FunctionButtons(canvas, context));
            Panel(PanelType.QuickBuildPanel, QuickBuildPanel(canvas, context));

            var alert = Add<UIAlert>("Alert", canvas, false);
            // The alert is created with false, and its Accept and Decline buttons call UIAlert's
            // own handlers, named through nameof.
            Button(alert.transform, "Accept", alert, nameof(UIAlert.OnAcceptClick), "Terms/term.ui.alert.accept");
            Button(alert.transform, "Decline", alert, nameof(UIAlert.OnDeclineClick), "Terms/term.ui.alert.decline");

            var endGameMessage = Label(canvas, "EndGameMessage");
            // The params manager must be added before the next statement looks it up with
            // GetComponent; in the other order that lookup would find nothing.
            endGameMessage.With<LocalizationParamsManager>();
            var endGame = endGameMessage.With<UIEndGameMessage>()
                .Set("_localize", endGameMessage).Set("_localizationParamsManager", endGameMessage.GetComponent<LocalizationParamsManager>());

            // The reference resolution range runs from 1280x720 to 1920x1080, and both ends are
            // 16:9.
            uiManager.Set("_gameRuntime", context.GameRuntime).Set("_masterCanvasGroup", canvas.With<CanvasGroup>())
                .Set("_canvasScaler", canvas.With<CanvasScaler>()).Set("_minRefResolution", new Vector2(1280f, 720f))
                .Set("_maxRefResolution", new Vector2(1920f, 1080f)).Set("_alert", alert).Set("_endGameMessage", endGame)
                .Set("_windows", windows).Set("_panels", panels)
                .Set("_loadingScreen", Obj("LoadingScreen", canvas, false))
                .Set("_publisherLogoScreen", Obj("PublisherLogoScreen", canvas, false))
                .Set("_developerLogoScreen", Obj("DeveloperLogoScreen", canvas, false))
                .Set("_versionText", Text(canvas, "Version"));

            // Unity UI draws later siblings over earlier ones, and the fader is the last child
            // added to the canvas, which keeps it above every window, panel and screen; further
            // canvas children belong before this line.
            Image(canvas, "Fader").With<TokyoFader>();
            return uiManager;
        }

        /// <summary>
        /// What the UI builders share: the managers and assets their fields point to.
        /// </summary>
        private sealed class UiContext
        {
            /// <summary>
            /// Each field is set once in the constructor and only read by the builders.
            /// </summary>
            public readonly GameRuntime GameRuntime;
            public readonly GraphData GraphData;
            public readonly DataStorage DataStorage;
            public readonly GameManager GameManager;
            public readonly LocalizationManager LocalizationManager;
            /// <summary>
            /// This is the one mutable field: the context is built before the canvas exists, and Ui
            /// fills it in once the UIManager component has been created.
            /// </summary>
            public UIManager UIManager;

            public UiContext(GameRuntime gameRuntime, GraphData graphData, DataStorage dataStorage, GameManager gameManager, LocalizationManager localizationManager)
            {
                GameRuntime = gameRuntime;
                GraphData = graphData;
                DataStorage = dataStorage;
                GameManager = gameManager;
                LocalizationManager = localizationManager;
            }

            /// <summary>
            /// Term is the UITerm case of Config: both look up an id in DataStorage, so
            /// Term("term.on") is the same call as Config&lt;UITerm&gt;("term.on").
            /// </summary>
            public UITerm Term(string id) => DataStorage.GetConfig<UITerm>(id);

            public T Config<T>(string id) where T : BaseDataSO => DataStorage.GetConfig<T>(id);
        }
    }
}
