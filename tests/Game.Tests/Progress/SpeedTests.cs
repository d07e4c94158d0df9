using CALLENEX.UI;
using Game.Tests.Boot;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using static Game.Tests.Progress.Play;

namespace Game.Tests.Progress
{
    public class SpeedTests
    {
        [Fact]
        public void Game_speed_follows_the_bar_and_the_hotkeys_and_a_pausing_window_gives_it_back()
        {
            NewGame();
            var tabs = Panel(PanelType.GameSpeedBar).GetComponentInChildren<UISliderTabs>();
            float Speed()
            {
                EngineLoop.Step();
                return Time.deltaTime / EngineLoop.FrameTime;
            }

            tabs.GetElementByIndex(3).OnClick();
            Assert.Equal(3f, Speed(), 3);

            // After a pause by hotkey the bar's 3x tab, chosen before, resumes the game.
            Input.OnPauseGameSpeed();
            Assert.Equal(0f, Speed());
            tabs.GetElementByIndex(3).OnClick();
            Assert.Equal(3f, Speed(), 3);

            // The pause hotkey toggles back to the speed before it.
            Input.OnSetGameSpeed2();
            Input.OnPauseGameSpeed();
            Assert.Equal(0f, Speed());
            Input.OnPauseGameSpeed();
            Assert.Equal(2f, Speed(), 3);
            Input.OnSetGameSpeed1();
            Assert.Equal(1f, Speed(), 3);

            // Esc's pause menu stops the game and the speed hotkeys; closing it gives back 3x.
            Input.OnSetGameSpeed3();
            GameBoot.Open(WindowType.PauseMenu, () => Input.OnEscDown());
            Input.OnSetGameSpeed1();
            Assert.Equal(0f, Speed());
            Input.OnEscDown();
            Assert.Equal(3f, Speed(), 3);

            // So does the function panel's Pause button; the menu's Resume gives back 3x.
            GameBoot.Open(WindowType.PauseMenu, () => GameBoot.Click(Panel(PanelType.FunctionButtonsPanel), "Pause"));
            Assert.Equal(0f, Speed());
            GameBoot.Click(GameBoot.UI.GetWindowByType(WindowType.PauseMenu), "Resume");
            Assert.Equal(3f, Speed(), 3);

            // A second click on Pause closes the menu again and gives back 3x too.
            GameBoot.Open(WindowType.PauseMenu, () => GameBoot.Click(Panel(PanelType.FunctionButtonsPanel), "Pause"));
            GameBoot.Click(Panel(PanelType.FunctionButtonsPanel), "Pause");
            Assert.Equal(3f, Speed(), 3);

            // Pause clicked while the inspector closes for the build menu is dropped, and its pause with it.
            var node = DataManager.GraphData.GetNodeByEntityID("Mountains_19d8a996-7f02-4e37-9015-95c0e086990d");
            GameBoot.Open(WindowType.Inspector, () => node.OnPointerUp(new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left }));
            GameBoot.Open(WindowType.BuildMenu, () =>
            {
                Input.OnOpenBuildMenu();
                GameBoot.Click(Panel(PanelType.FunctionButtonsPanel), "Pause");
            });
            Assert.Equal(3f, Speed(), 3);
            Input.OnEscDown();
            EngineLoop.Step(30);
            Assert.False(GameBoot.UI.HasOpenedWindow);
            Assert.Equal("", GameBoot.Errors);
        }
    }
}
