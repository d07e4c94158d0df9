using System.Linq;
using CALLENEX.Quests;
using CALLENEX.Research;
using CALLENEX.UI;
using Game.Tests.Boot;
using UnityEngine;
using Xunit;
using static Game.Tests.Progress.Play;

namespace Game.Tests.Progress
{
    public class TierTests
    {
        /// <summary>
        /// The tiers the build menu offers in the current location, as tab data.
        /// </summary>
        private static string[] Tiers()
        {
            GameBoot.Open(WindowType.BuildMenu, () => GameBoot.Click(Panel(PanelType.FunctionButtonsPanel), "Build"));
            var tabs = GameBoot.UI.GetWindowByType(WindowType.BuildMenu).GetComponentsInChildren<UISliderTabs>().Single(i => i.name == "Tiers");
            var tiers = tabs.GetComponentsInChildren<UISliderTabsElement>().Select(i => i.BaseData.ID).ToArray();
            GameBoot.UI.CloseCurrentWindow();
            EngineLoop.Step(30);
            return tiers;
        }

        /// <summary>
        /// A hard-mode game up to the quest that unlocks the second tier, which the forester's
        /// research then completes.
        /// </summary>
        private static void CompleteTierQuest()
        {
            Send(QuestEventType.Research, null, Config<ResearchConfigSO>("research.forester"));
            Assert.True(Quest("quest.main.04").IsComplete);
        }

        [Fact]
        public void A_tier_unlocks_when_its_quest_completes_where_its_constructions_are_offered()
        {
            NewGame(isHardMode: true);
            OpenBuildMenu();
            Assert.Equal(new[] { "tier.1" }, Tiers());
            CompleteTierQuest();
            Assert.Equal(new[] { "tier.1", "tier.2" }, Tiers());

            // The mountains offer none of the second tier's constructions.
            GameBoot.Click(Panel(PanelType.TitleBar), "Compass");
            Switch(() => GameBoot.Click(Panel(PanelType.TitleBar), "Shortcut"));
            Assert.Equal(new[] { "tier.1" }, Tiers());
            Assert.Equal("", GameBoot.Errors);
        }

        [Fact]
        public void A_tier_unlocked_by_a_quest_of_a_mission_location_opens_for_that_location_s_campaign()
        {
            NewGame(isHardMode: true);
            Config<TierData>("tier.2").UnlockedByQuestLocation.Single().Location = Config<LocationData>("location.mountains");
            OpenBuildMenu();
            CompleteTierQuest();
            Assert.Equal(new[] { "tier.1", "tier.2" }, Tiers());
        }
    }
}
