/*
 * Checks the data-sharing consent at first start. Accepting starts GameAnalytics, Unity Analytics
 * and Backtrace, and opting out in settings stops collection and asks for deletion. Declining
 * starts none of them until sharing is turned on and the game restarts. The SharingData setting
 * stores 0 for sharing and 1 for not.
 */
using Backtrace.Unity;
using Backtrace.Unity.Model;
using CALLENEX.UI;
using GameAnalyticsSDK;
using Game.Tests.Boot;
using Unity.Services.Analytics;
using UnityEngine;
using Xunit;

namespace Game.Tests.Meta
{
    public class ConsentTests
    {
        [Fact]
        public void Sharing_accepted_starts_analytics_and_crash_reporting_until_the_settings_opt_out()
        {
            Meta.ResetServices();
            GameBoot.Start();

            // ToMainMenu answers the prompt with shareData; it returns true on a first start and
            // false after the restart, where the prompt is expected to be skipped.
            Assert.True(GameBoot.ToMainMenu(shareData: true));
            Assert.Equal(0, DataManager.Settings.SharingData.Value);
            // The answer is stored under this key whichever way it goes, as the second test also
            // checks.
            Assert.True(PlayerPrefs.HasKey(EnvConfig.ENABLE_ANALYTICS_PP));
            Assert.True(GameAnalytics.IsInitialized && GameAnalytics.IsEventSubmissionEnabled);
            Assert.Equal(Application.version, GameAnalytics.SettingsGA.Build[0]);
            Assert.True(AnalyticsService.Instance.IsCollecting);
            // Backtrace's client must use the very configuration object held in GameManager's
            // private _backtraceConfig field.
            Assert.Same(Meta.Field<BacktraceConfiguration>(Object.FindObjectOfType<GameManager>(), "_backtraceConfig"), BacktraceClient.Instance.Configuration);

            var settings = Meta.OpenSettings(WindowType.MainMenu);
            Meta.ClickTab(settings, "Game");
            Meta.ClickTab(Meta.Row<UIToggleSettingRow>("SharingData"), "Off");

            Assert.Equal(1, DataManager.Settings.SharingData.Value);
            Assert.False(GameAnalytics.IsEventSubmissionEnabled);
            Assert.False(AnalyticsService.Instance.IsCollecting);
            // Opting out also asks the analytics service to delete the data it has collected.
            Assert.True(AnalyticsService.Instance.IsDeletionRequested);
            Assert.Equal("", GameBoot.Errors);
        }

        [Fact]
        public void Sharing_declined_keeps_everything_off_until_turned_on_and_the_next_start_skips_the_prompt()
        {
            Meta.ResetServices();
            GameBoot.Start();

            Assert.True(GameBoot.ToMainMenu(shareData: false));
            Assert.Equal(1, DataManager.Settings.SharingData.Value);
            Assert.True(PlayerPrefs.HasKey(EnvConfig.ENABLE_ANALYTICS_PP));
            Assert.False(GameAnalytics.IsInitialized || AnalyticsService.Instance.IsCollecting);
            Assert.Null(BacktraceClient.Instance);

            var settings = Meta.OpenSettings(WindowType.MainMenu);
            Meta.ClickTab(settings, "Game");
            Meta.ClickTab(Meta.Row<UIToggleSettingRow>("SharingData"), "On");
            Assert.Equal(0, DataManager.Settings.SharingData.Value);
            // Turning sharing on mid-session only stores the setting; GameAnalytics stays
            // uninitialized until the restart below.
            Assert.False(GameAnalytics.IsInitialized);

            GameBoot.Restart();

            Assert.False(GameBoot.ToMainMenu(shareData: false));
            Assert.True(GameAnalytics.IsInitialized && AnalyticsService.Instance.IsCollecting);
            Assert.NotNull(BacktraceClient.Instance);
            Assert.Equal("", GameBoot.Errors);
        }
    }
}
