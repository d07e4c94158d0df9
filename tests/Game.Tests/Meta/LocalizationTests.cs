/*
 * Checks localized texts: a quest line renders its embedded construction and stuff terms with
 * their colour and sprite tags. Switching the language to French in the pause menu's settings
 * retranslates the open quest panel and the texts shown afterwards, such as the storage inspector.
 */
using CALLENEX.UI;
using Game.Tests.Boot;
using Xunit;

namespace Game.Tests.Meta
{
    public class LocalizationTests
    {
        private static UIBaseWindow InspectStorage()
        {
            GameBoot.Open(WindowType.Inspector, () =>
            {
                // Pointer down and then up on the storage node make a click, which opens the
                // inspector.
                Meta.Storage.OnPointerDown(Meta.LeftClick);
                Meta.Storage.OnPointerUp(Meta.LeftClick);
            });
            return GameBoot.UI.GetWindowByType(WindowType.Inspector);
        }

        [Fact]
        public void Texts_show_their_terms_with_nested_highlighted_terms_and_suffixes_and_follow_the_language()
        {
            GameBoot.Start();
            GameBoot.ToMainMenu();
            // The second quest names a construction and a stuff.
            Meta.PlayFirstQuest();
            var quests = GameBoot.UI.GetPanelByType(PanelType.QuestPanel);

            // Texts lists every TextMeshPro text under the panel, and one of them must equal the
            // whole string.
            Assert.Contains("Build a <color=#D396FB><sprite name=\"Construction\" tint=1>Sawmill</color> and collect "
                            + "<color=#FF9A81><sprite name=\"Stuff\" tint=1>Oak plank</color>.", Meta.Texts(quests));
            Assert.Contains("Materials:", Meta.Texts(InspectStorage()));

            // Closes the inspector first, so that the next Esc opens the pause menu.
            Meta.Escape();
            GameBoot.Open(WindowType.PauseMenu, () => Meta.Input.OnEscDown());
            var settings = Meta.OpenSettings(WindowType.PauseMenu);
            Meta.ClickTab(settings, "Game");
            Meta.ClickTab(Meta.Row<UIToggleSettingRow>("Language"), "French");

            Assert.Contains("Construisez une <color=#D396FB><sprite name=\"Construction\" tint=1>Scierie</color> et récoltez des "
                            + "<color=#FF9A81><sprite name=\"Stuff\" tint=1>Planche de chêne</color>.", Meta.Texts(quests));
            Assert.Contains("Langue", Meta.Texts(settings));

            // Esc from the settings returns to the pause menu, and Escape then closes it.
            GameBoot.Open(WindowType.PauseMenu, () => Meta.Input.OnEscDown());
            Meta.Escape();

            Assert.Contains("Matériaux :", Meta.Texts(InspectStorage()));
            Assert.Equal("", GameBoot.Errors);
        }
    }
}
