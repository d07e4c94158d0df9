/*
 * Checks that finishing the first quest and researches unlocks Steam achievements. When the app is
 * not owned or the build has limited content, the unlocks go into a semicolon-joined PlayerPrefs
 * cache instead. The third test restarts with the app owned and expects the cached ids to be
 * unlocked at boot and the cache emptied. Each test first resets the shared services so that
 * unlocks and events from earlier tests do not count.
 */
using System.Linq;
using CALLENEX.Research;
using CALLENEX.UI;
using GameAnalyticsSDK;
using Game.Tests.Boot;
using Steamworks;
using TMPro;
using Unity.Services.Analytics;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Game.Tests.Meta
{
    public class AchievementsTests
    {
        private const string QUEST_FIRST = "achievements.quest_first";
        private const string RESEARCH_FIRST = "achievements.research_first";
        private const string UPGRADES_HALF = "achievements.research_upgrades_50";

        /// <summary>
        /// Starts the research of that title from the research menu and plays at 3x until it is done.
        /// </summary>
        private static void Research(string title)
        {
            // Open is given the window type to expect and the click on the function buttons
            // panel's Research button that opens it.
            GameBoot.Open(WindowType.ResearchMenu, () => GameBoot.Click(GameBoot.UI.GetPanelByType(PanelType.FunctionButtonsPanel), "Research"));
            // The item is found by the text of its first TextMeshPro label, so the title must
            // match the shown text exactly, or First throws.
            var item = GameBoot.UI.GetWindowByType(WindowType.ResearchMenu).GetComponentsInChildren<UIResearchMenuItem>()
                .First(i => i.GetComponentInChildren<TextMeshProUGUI>().text == title);
            item.OnPointerDown(new PointerEventData(EventSystem.current));
            Meta.Escape();
            Meta.Input.OnSetGameSpeed3();
            // The item's private _config field gives the research whose IsComplete is polled; the
            // wait fails after GameBoot.MAX_FRAMES frames.
            var research = Meta.Field<ResearchConfigSO>(item, "_config");
            Assert.True(EngineLoop.StepUntil(() => research.IsComplete, GameBoot.MAX_FRAMES));
        }

        [Fact]
        public void Quest_and_research_completion_unlock_achievements_on_steam()
        {
            Meta.ResetServices();
            GameBoot.Start();
            SteamAPI.IsAppOwned = true;
            GameBoot.ToMainMenu();

            Meta.PlayFirstQuest();
            Assert.Equal(new[] { QUEST_FIRST }, SteamUserStats.UnlockedAchievements);
            // The quest is also reported to both analytics services.
            Assert.Contains((GAProgressionStatus.Complete, "quest.main.01"), GameAnalytics.ProgressionEvents);
            Assert.Contains(AnalyticsService.Instance.Events, i => i.EventName == "questComplete" && (string)i.Parameters["quest_id"] == "quest.main.01");

            Research("Sharp saws");
            // Both lists are sorted, so the order in which the two unlocks arrive does not matter.
            Assert.Equal(new[] { QUEST_FIRST, RESEARCH_FIRST }.OrderBy(i => i), SteamUserStats.UnlockedAchievements.OrderBy(i => i));
            Assert.Equal("", GameBoot.Errors);
        }

        [Fact]
        public void Without_the_app_owned_steam_gets_nothing_and_the_unlock_is_cached()
        {
            Meta.ResetServices();
            GameBoot.Start();
            GameBoot.ToMainMenu();

            Meta.PlayFirstQuest();
            Research("Sharp saws");
            Research("Bigger storage");
            // Half of the upgrades are researched again: the cache keeps that achievement once.
            Research("Quick haulage");

            Assert.Empty(SteamUserStats.UnlockedAchievements);
            // The expected string holds three ids in the order of unlocking, joined by semicolons,
            // with no second copy of the upgrades id.
            Assert.Equal(string.Join(";", QUEST_FIRST, RESEARCH_FIRST, UPGRADES_HALF), PlayerPrefs.GetString(EnvConfig.ACHIEVEMENTS_UNLOCKED_CACHE));
            Assert.Equal("", GameBoot.Errors);
        }

        [Fact]
        public void A_limited_content_build_caches_them_and_the_next_full_start_unlocks_them_at_the_end_of_boot()
        {
            Meta.ResetServices();
            GameBoot.Start();
            SteamAPI.IsAppOwned = true;
            Meta.LimitContent();
            GameBoot.ToMainMenu();
            // The limited-content build shows demo_v followed by Application.version in one of the
            // UI texts.
            Assert.Contains("demo_v" + Application.version, Meta.Texts(GameBoot.UI));

            Meta.PlayFirstQuest();
            Research("Sharp saws");
            Research("Bigger storage");

            Assert.Empty(SteamUserStats.UnlockedAchievements);
            Assert.Equal(string.Join(";", QUEST_FIRST, RESEARCH_FIRST, UPGRADES_HALF), PlayerPrefs.GetString(EnvConfig.ACHIEVEMENTS_UNLOCKED_CACHE));

            GameBoot.Restart();
            // Ownership is set again after the restart and before the main menu, where the cached
            // ids are expected to reach Steam.
            SteamAPI.IsAppOwned = true;
            GameBoot.ToMainMenu();

            Assert.Equal(new[] { QUEST_FIRST, RESEARCH_FIRST, UPGRADES_HALF }.OrderBy(i => i), SteamUserStats.UnlockedAchievements.OrderBy(i => i));
            // An empty string means the cache key was cleared or removed once its ids were
            // unlocked.
            Assert.Equal("", PlayerPrefs.GetString(EnvConfig.ACHIEVEMENTS_UNLOCKED_CACHE));
            Assert.Equal("", GameBoot.Errors);
        }
    }
}
