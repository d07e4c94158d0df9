/*
 * Applies player settings held in serialized Setting objects to mixer volumes, window mode,
 * resolution, frame rate, vertical sync, UI scale, language and analytics opt-out. Init stores the
 * audio, analytics and UI managers and then applies every setting except data sharing. Settings
 * that use those managers therefore need Init to have run first. ApplySetting identifies a setting
 * by reference against the serialized fields, so any other Setting passed in does nothing.
 */
using CALLENEX.Audio;
using CALLENEX.Data;
using CALLENEX.Services;
using System;
using UnityEngine;

public class SettingsManager : MonoBehaviour, IMPTService
{
    #region PRIVATE_MEMBERS

    [SerializeField] private Setting _audioMasterVolume;
    [SerializeField] private Setting _audioMusicVolume;
    [SerializeField] private Setting _audioSFXVolume;
    [SerializeField] private Setting _videoWindowResolution;
    [SerializeField] private Setting _videoWindowMode;
    [SerializeField] private Setting _videoFPSLimit;
    [SerializeField] private Setting _videoVSync;
    [SerializeField] private Setting _uiScale;
    [SerializeField] private Setting _language;
    [SerializeField] private Setting _sharingData;

    private AudioManager _audioManager;
    private AnalyticsManager _analyticsManager;
    private UIManager _uiManager;

    #endregion

    #region PUBLIC_METHODS

    public SettingsManager Init(
        AudioManager audioManager,
        AnalyticsManager analyticsManager,
        UIManager uiManager)
    {
        _audioManager = audioManager;
        _analyticsManager = analyticsManager;
        _uiManager = uiManager;

        ApplySetting(_audioMasterVolume);
        ApplySetting(_audioMusicVolume);
        ApplySetting(_audioSFXVolume);

        // Window mode goes before resolution because the resolution step passes
        // Screen.fullScreenMode, which the mode step sets.
        ApplySetting(_videoWindowMode);
        ApplySetting(_videoWindowResolution);
        ApplySetting(_videoFPSLimit);
        ApplySetting(_videoVSync);

        ApplySetting(_uiScale);

        // Data sharing is left out here; its opt-out runs only when ApplySetting is called with
        // that setting.
        ApplySetting(_language);

        return this;
    }

    public void ApplySetting(Setting setting)
    {
        if (setting == _audioMasterVolume)
        {
            _audioManager.AdjustVolume(AudioManager.MixerChannel.Master, setting.Value);
        }

        if (setting == _audioMusicVolume)
        {
            _audioManager.AdjustVolume(AudioManager.MixerChannel.Music, setting.Value);
        }

        if (setting == _audioSFXVolume)
        {
            _audioManager.AdjustVolume(AudioManager.MixerChannel.SFX, setting.Value);
        }
        
        if (setting == _videoFPSLimit)
        {
            // Example: a stored 20 becomes 30 and 300 becomes 240.
            var fpsLimit = Math.Clamp(setting.Value, 30, 240);
            Application.targetFrameRate = fpsLimit;
        }
        
        if (setting == _videoVSync)
        {
            // The stored value is inverted: setting 0 gives vSyncCount 1 and setting 1 gives 0.
            QualitySettings.vSyncCount = 1 - setting.Value; // 0 - off, 1 - on
        }

        if (setting == _language)
        {
            var languages = I2.Loc.LocalizationManager.GetAllLanguages();
            var langIndex = setting.Value;
            // An index past the end of the language list falls back to the first language; e.g.
            // index 5 with three languages picks index 0.
            var newLang = languages.Count <= langIndex ? languages[0] : languages[langIndex];
            I2.Loc.LocalizationManager.CurrentLanguage = newLang;
        }

        if (setting == _videoWindowMode)
        {
            // 0 is exclusive fullscreen with the cursor confined, 1 is a fullscreen window, and 2
            // is windowed; both latter modes free the cursor, and any other value changes nothing.
            switch (setting.Value)
            {
                case 0:
                    Screen.fullScreen = true;
                    Screen.fullScreenMode = FullScreenMode.ExclusiveFullScreen;
                    Cursor.lockState = CursorLockMode.Confined;
                    break;
                case 1:
                    Screen.fullScreen = true;
                    Screen.fullScreenMode = FullScreenMode.FullScreenWindow;
                    Cursor.lockState = CursorLockMode.None;
                    break;
                case 2:
                    Screen.fullScreen = false;
                    Screen.fullScreenMode = FullScreenMode.Windowed;
                    Cursor.lockState = CursorLockMode.None;
                    break;
            }
        }

        if (setting == _videoWindowResolution)
        {
            // An index past the available resolutions resets the setting before indexing; e.g.
            // with 5 resolutions, a value of 7 is reset to its default.
            if (setting.Value > Screen.resolutions.Length - 1)
            {
                setting.ResetToDefaultValue();
            }
            var resolution = Screen.resolutions[setting.Value];
            Screen.SetResolution(resolution.width, resolution.height, Screen.fullScreenMode);
        }
        
        if (setting == _uiScale)
        {
            _uiManager.SetUIScale(_uiScale.Value);
        }
        
        // Only a value of 1 calls OptOut; a value of 0 makes no call here.
        if (setting == _sharingData && setting.Value == 1)
        {
            _analyticsManager.OptOut();
        }
    }

    #endregion
}
