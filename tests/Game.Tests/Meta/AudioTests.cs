/*
 * Checks that the audio manager plays the theme from boot and routes window and node sounds
 * through its UI source, using the clips of the AudioBridge asset. It also checks that the mixer's
 * VolumeMaster drops to -80 while the application lacks focus, even when focus is lost before the
 * main menu.
 */
using CALLENEX.Audio;
using CALLENEX.UI;
using Game.Tests.Boot;
using UnityEngine;
using UnityEngine.Audio;
using Xunit;

namespace Game.Tests.Meta
{
    public class AudioTests
    {
        private static float Master()
        {
            // Reads the exposed VolumeMaster parameter of the manager's private mixer; the tests
            // expect 0 when audible and -80 when muted.
            Meta.Field<AudioMixer>(Object.FindObjectOfType<AudioManager>(), "_mixer").GetFloat("VolumeMaster", out var volume);
            return volume;
        }

        [Fact]
        public void Music_plays_from_boot_sounds_go_through_the_bridge_and_focus_mutes()
        {
            GameBoot.Start();
            GameBoot.ToMainMenu();
            var audio = Object.FindObjectOfType<AudioManager>();
            var music = Meta.Field<AudioSource>(audio, "_musicSource");
            var ui = Meta.Field<AudioSource>(audio, "_uiSource");
            var bridge = Resources.Load<AudioBridge>("Data/AudioBridge");

            Assert.Equal("Theme", music.clip.name);
            Assert.True(music.isPlaying);

            GameBoot.Open(WindowType.CreditsWindow, () => GameBoot.Click(GameBoot.UI.GetWindowByType(WindowType.MainMenu), "Credits"));
            // Assert.Same checks for the exact clip object from the bridge asset, not just a clip
            // with the same name.
            Assert.Same(bridge.UI_WindowOpen, ui.clip);
            Assert.True(ui.isPlaying);

            EngineLoop.SetApplicationFocus(false);
            Assert.Equal(-80f, Master());
            EngineLoop.SetApplicationFocus(true);
            Assert.Equal(0f, Master());

            GameBoot.Open(WindowType.MainMenu, () => GameBoot.Click(GameBoot.UI.GetWindowByType(WindowType.CreditsWindow), "Back"));
            GameBoot.NewGame();
            // A left-button pointer down on the storage node plays its node sound through the same
            // UI source.
            Meta.Storage.OnPointerDown(Meta.LeftClick);
            Assert.Same(bridge.SFX_NodeMouseDown, ui.clip);
            Assert.Equal("", GameBoot.Errors);
        }

        [Fact]
        public void A_start_without_focus_stays_silent_until_the_focus_comes()
        {
            GameBoot.Start();
            EngineLoop.SetApplicationFocus(false);
            GameBoot.ToMainMenu();
            Assert.Equal(-80f, Master());

            EngineLoop.SetApplicationFocus(true);
            Assert.Equal(0f, Master());
        }
    }
}
