/*
 * Checks the menu flow. In a game, Esc opens the pause menu and holds the game speed at Pause with
 * Time.timeScale 0, also while the settings replace the pause window, and Resume restores normal
 * speed. From the main menu, Credits and Back swap the two windows and Exit asks the application
 * to quit.
 */
using System.Reflection;
using CALLENEX.Data;
using CALLENEX.UI;
using Game.Tests.Boot;
using UnityEngine;
using Xunit;

namespace Game.Tests.Meta
{
    public class MenuTests
    {
        [Fact]
        public void Esc_pauses_the_game_under_the_pause_menu_and_its_settings_and_resume_goes_on()
        {
            GameBoot.Start();
            GameBoot.ToMainMenu();
            GameBoot.NewGame();
            var runtime = Resources.Load<GameRuntime>("Data/GameRuntime");
            var pause = GameBoot.UI.GetWindowByType(WindowType.PauseMenu);

            GameBoot.Open(WindowType.PauseMenu, () => Meta.Input.OnEscDown());
            Assert.Equal((DataManager.GameSpeedStatuses.Pause, 0f), (runtime.CurrentGameSpeed, Time.timeScale));

            Meta.OpenSettings(WindowType.PauseMenu);
            // The settings window hides the pause menu rather than stacking on top of it.
            Assert.False(pause.gameObject.activeSelf);
            GameBoot.Open(WindowType.PauseMenu, () => Meta.Input.OnEscDown());
            Assert.Equal((DataManager.GameSpeedStatuses.Pause, 0f), (runtime.CurrentGameSpeed, Time.timeScale));

            GameBoot.Click(pause, "Resume");
            // The close is polled frame by frame, up to GameBoot.MAX_FRAMES, before the speed is
            // checked.
            Assert.True(EngineLoop.StepUntil(() => !pause.gameObject.activeSelf, GameBoot.MAX_FRAMES));
            // After Resume the game is expected at Speed1x with a time scale of 1.
            Assert.Equal((DataManager.GameSpeedStatuses.Speed1x, 1f), (runtime.CurrentGameSpeed, Time.timeScale));
            Assert.False(GameBoot.UI.HasOpenedWindow);
            Assert.Equal("", GameBoot.Errors);
        }

        [Fact]
        public void Credits_return_to_the_main_menu_and_exit_quits()
        {
            GameBoot.Start();
            GameBoot.ToMainMenu();
            var menu = GameBoot.UI.GetWindowByType(WindowType.MainMenu);

            GameBoot.Open(WindowType.CreditsWindow, () => GameBoot.Click(menu, "Credits"));
            var credits = GameBoot.UI.GetWindowByType(WindowType.CreditsWindow);
            Assert.Contains("Made by the studio.", Meta.Texts(credits));
            Assert.False(menu.gameObject.activeSelf);

            GameBoot.Open(WindowType.MainMenu, () => GameBoot.Click(credits, "Back"));
            Assert.False(credits.gameObject.activeSelf);

            GameBoot.Click(menu, "Exit");
            // Quitting is seen through Application's non-public static QuitRequested field, read
            // by reflection.
            Assert.True((bool)typeof(Application).GetField("QuitRequested", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null));
            Assert.Equal("", GameBoot.Errors);
        }
    }
}
