/*
 * Checks the settings menu: changed audio, video, interface and language rows are applied at once
 * to the mixer, screen, frame rate, canvas scaler, water shader and localization, and again from
 * PlayerPrefs after a restart. Two further tests cover a slider that writes on release when it is
 * released without a drag, and stored values that are out of range at start.
 */
using CALLENEX.Audio;
using CALLENEX.Graph;
using CALLENEX.UI;
using Game.Tests.Boot;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Tilemaps;
using UnityEngine.UI;
using Xunit;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Game.Tests.Meta
{
    public class SettingsTests
    {
        private static float Mixer(string parameter)
        {
            // Reads an exposed parameter of the audio manager's private mixer by name.
            Meta.Field<AudioMixer>(Object.FindObjectOfType<AudioManager>(), "_mixer").GetFloat(parameter, out var value);
            return value;
        }

        private static object Waves()
        {
            // Single requires the water handler to hold exactly one renderer; _EnableWaves is read
            // from the material's private _values dictionary by shader property ID.
            var renderer = Meta.Field<List<TilemapRenderer>>(Object.FindObjectOfType<WaterAnimationSettingHandler>(), "_renderers").Single();
            return Meta.Field<Dictionary<int, object>>(renderer.material, "_values")[Shader.PropertyToID("_EnableWaves")];
        }

        private static void AssertApplied()
        {
            // Master and SFX sliders at 5 and music at 0 are expected as -40 and -80; the UI
            // volume row is never changed here, yet it is also expected at -40.
            Assert.Equal((-40f, -80f, -40f, -40f), (Mixer("VolumeMaster"), Mixer("VolumeMusic"), Mixer("VolumeSFX"), Mixer("VolumeUI")));
            Assert.Equal((1280, 720, FullScreenMode.ExclusiveFullScreen, CursorLockMode.Confined), (Screen.width, Screen.height, Screen.fullScreenMode, Cursor.lockState));
            Assert.Equal((144, 0), (Application.targetFrameRate, QualitySettings.vSyncCount));
            // The UIScale row set to 75 is expected to show as this canvas reference resolution.
            Assert.Equal(new Vector2(1600f, 900f), Meta.Field<CanvasScaler>(GameBoot.UI, "_canvasScaler").referenceResolution);
            Assert.Equal(0f, Waves());
            Assert.Equal("French", I2.Loc.LocalizationManager.CurrentLanguage);
        }

        [Fact]
        public void Changed_settings_are_applied_stored_and_applied_again_at_start()
        {
            GameBoot.Start();
            GameBoot.ToMainMenu();
            Assert.Equal((0f, 1f), (Mixer("VolumeMaster"), Waves()));

            var settings = Meta.OpenSettings(WindowType.MainMenu);
            Meta.Row<UISliderSettingRow>("MasterVolume").GetComponentInChildren<Slider>().value = 5;
            Meta.Row<UISliderSettingRow>("MusicVolume").GetComponentInChildren<Slider>().value = 0;
            Meta.Row<UISliderSettingRow>("SFXVolume").GetComponentInChildren<Slider>().value = 5;
            Meta.ClickTab(settings, "Video");
            // Dropdown index 0 is expected to give 1280 by 720.
            Meta.Row<UIDropdownSettingsRow>("WindowResolution").GetComponentInChildren<TMP_Dropdown>().value = 0;
            Meta.ClickTab(Meta.Row<UIToggleSettingRow>("WindowMode"), "Fullscreen");
            Meta.Row<UISliderSettingRow>("FPSLimit").GetComponentInChildren<Slider>().value = 144;
            Meta.ClickTab(Meta.Row<UIToggleSettingRow>("VSync"), "Off");
            Meta.Row<UISliderSettingRow>("UIScale").GetComponentInChildren<Slider>().value = 75;
            Meta.ClickTab(Meta.Row<UIToggleSettingRow>("WaterAnimation"), "Off");
            Meta.ClickTab(settings, "Game");
            Meta.ClickTab(Meta.Row<UIToggleSettingRow>("Language"), "French");
            AssertApplied();

            // Another session of the engine, then the game starts again on the stored prefs.
            Screen.SetResolution(1920, 1080, FullScreenMode.Windowed);
            Cursor.lockState = CursorLockMode.None;
            Application.targetFrameRate = -1;
            QualitySettings.vSyncCount = 1;
            I2.Loc.LocalizationManager.CurrentLanguage = "English";
            // Each engine-wide value above differs from the expected one, so the second
            // AssertApplied passes only if the game reapplies its stored prefs.
            GameBoot.Restart();
            GameBoot.ToMainMenu();

            AssertApplied();
            Assert.Equal("", GameBoot.Errors);
        }

        [Fact]
        public void A_slider_that_writes_on_release_keeps_the_stored_value_when_released_without_a_drag()
        {
            GameBoot.Start();
            GameBoot.ToMainMenu();
            var row = Meta.Row<UISliderSettingRow>("MasterVolume");
            // The row's private _isOnPointerUp is forced on before the menu opens, making it a
            // slider that writes only when released.
            typeof(UISliderSettingRow).GetField("_isOnPointerUp", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(row, true);

            Meta.OpenSettings(WindowType.MainMenu);
            // Released with no drag, the row keeps its stored value of 10.
            row.OnSliderPointerUp();
            Assert.Equal(10, row.Setting.Value);
            Assert.Equal("", GameBoot.Errors);
        }

        [Fact]
        public void Stored_values_out_of_range_are_reset_or_pulled_in_at_start()
        {
            GameBoot.Start();
            Screen.SetResolution(1000, 700, FullScreenMode.Windowed);
            I2.Loc.LocalizationManager.CurrentLanguage = "French";
            // The out-of-range values go straight into PlayerPrefs after Start, so it is
            // ToMainMenu that reads and corrects them.
            PlayerPrefs.SetInt("CALLENEX_WINDOWRESOLUTION", 9);
            PlayerPrefs.SetInt("CALLENEX_LANGUAGE", 7);
            PlayerPrefs.SetInt("CALLENEX_FPSLIMIT", 500);

            GameBoot.ToMainMenu();

            // A screen size the display does not list gives the middle resolution as the default.
            Assert.False(PlayerPrefs.HasKey("CALLENEX_WINDOWRESOLUTION"));
            Assert.Equal((1600, 900), (Screen.width, Screen.height));
            // Language index 7 falls back to English.
            Assert.Equal("English", I2.Loc.LocalizationManager.CurrentLanguage);
            // The FPS limit of 500 is pulled down to 240.
            Assert.Equal(240, Application.targetFrameRate);
            Assert.Equal("", GameBoot.Errors);
        }
    }
}
