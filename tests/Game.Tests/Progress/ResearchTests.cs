using System.Linq;
using CALLENEX.Research;
using CALLENEX.UI;
using Dreamteck.Splines;
using Game.Tests.Boot;
using I2.Loc;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using static Game.Tests.Progress.Play;

namespace Game.Tests.Progress
{
    public class ResearchTests
    {
        private const int RESEARCH_FRAMES_AT_3X = 20 * 60 / 3;

        private static UIResearchMenu Menu => GameBoot.Window<UIResearchMenu>(WindowType.ResearchMenu);

        private static int Stock(string stuffID) => DataManager.GraphData.GlobalStuffStorage[Location.ID][Config<StuffType>(stuffID)];

        /// <summary>
        /// Presses the research's item in the research menu, opened from the function panel and on
        /// the research's category tab.
        /// </summary>
        private static void Press(string researchID)
        {
            if (!Menu.gameObject.activeSelf)
            {
                GameBoot.Open(WindowType.ResearchMenu, () => GameBoot.Click(Panel(PanelType.FunctionButtonsPanel), "Research"));
            }

            var category = Config<ResearchConfigSO>(researchID).Category;
            Menu.GetComponentsInChildren<UISliderTabsElement>().Single(i => i.BaseData == category).OnClick();
            Menu.GetComponentsInChildren<UIResearchMenuItem>().Single(i => i.GetComponentInChildren<Localize>().Term == "Research/" + researchID)
                .OnPointerDown(new PointerEventData(EventSystem.current));
        }

        [Fact]
        public void A_research_started_from_the_menu_is_paid_completes_over_its_time_and_applies_its_effects()
        {
            // In hard mode the build menu also ends the quests that unlock the forester's research.
            NewGame(isHardMode: true);
            OpenBuildMenu();
            var badge = Panel(PanelType.FunctionButtonsPanel).GetComponentsInChildren<Transform>(true).Single(i => i.name == "Notification").gameObject;
            Assert.True(badge.activeSelf);

            // The forester's research takes its planks; no second research starts while it runs.
            Press("research.forester");
            Assert.Equal(16, Stock("stuff.oakplank"));
            Press("research.storage");
            Assert.Equal(20, Stock("stuff.stone"));
            GameBoot.Click(Menu, "Back");
            EngineLoop.Step(30);
            Assert.False(badge.activeSelf);

            Input.OnSetGameSpeed3();
            EngineLoop.Step(RESEARCH_FRAMES_AT_3X - 10);
            Assert.False(Quest("quest.main.04").IsComplete);
            EngineLoop.Step(20);
            Assert.True(Quest("quest.main.04").IsComplete);
            var cachedAchievements = PlayerPrefs.GetString(EnvConfig.ACHIEVEMENTS_UNLOCKED_CACHE).Split(';');
            Assert.Contains("achievements.research_first", cachedAchievements);
            Assert.Contains("achievements.research_construction_all", cachedAchievements);

            // The forester it unlocks can be built from the build menu's second tier.
            GameBoot.Open(WindowType.BuildMenu, () => GameBoot.Click(Panel(PanelType.FunctionButtonsPanel), "Build"));
            var buildMenu = GameBoot.UI.GetWindowByType(WindowType.BuildMenu);
            buildMenu.GetComponentsInChildren<UISliderTabs>().Single(i => i.name == "Tiers").GetElementByIndex(1).OnClick();
            Assert.True(buildMenu.GetComponentInChildren<UIBuildMenuButton>().GetComponent<UnityEngine.UI.Button>().interactable);
            GameBoot.UI.CloseCurrentWindow();

            // Bigger storage raises the heartland's limit.
            Press("research.storage");
            Assert.Equal(16, Stock("stuff.stone"));
            EngineLoop.Step(RESEARCH_FRAMES_AT_3X + 10);
            Assert.Equal(100, DataManager.GraphData.GlobalStuffStorageLimit[Location.ID]);

            // Sharp saws are refused in the mountains, which have no wood to pay with, and shorten
            // the sawmill's work once researched back in the heartland.
            var titleBar = Panel(PanelType.TitleBar);
            GameBoot.Click(titleBar, "Compass");
            Switch(() => GameBoot.Click(titleBar, "Shortcut"));
            Press("research.sawmillspeed");
            EngineLoop.Step(RESEARCH_FRAMES_AT_3X + 10);
            var sawmill = Config<ConstructionData>("construction.sawmill");
            Assert.Equal(6f, sawmill.GetProductionTime(false));
            Switch(() => GameBoot.Click(titleBar, "Back"));
            Press("research.sawmillspeed");
            Assert.Equal(6, Stock("stuff.wood"));
            EngineLoop.Step(RESEARCH_FRAMES_AT_3X + 10);
            Assert.Equal(4.5f, sawmill.GetProductionTime(false));

            // Quick haulage speeds up the followers of the links already built.
            var follower = Meta.Meta.Field<SplineFollower>(DataManager.GraphData.GraphLocationLinks[Location].First().Follower, "_follower");
            Assert.Equal(1f, follower.followSpeed);
            Press("research.linkspeed");
            EngineLoop.Step(RESEARCH_FRAMES_AT_3X + 10);
            Assert.Equal(1.5f, follower.followSpeed);
            Assert.Equal("", GameBoot.Errors);
        }
    }
}
