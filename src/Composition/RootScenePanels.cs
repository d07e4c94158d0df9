/*
 * Builds the HUD panels that Ui registers with UIManager. Each builder creates its panel through
 * Panel<T>, adds child objects with the Compose helpers, and chains Set calls that point the panel
 * at those children. The same calls point it at GraphData, DataStorage, GameRuntime or quest
 * configs taken from the UiContext. Rows takes a lambda that lays out the prototype row inside the
 * container it creates; the shortcuts and objectives use this. Callback points an I2 Localize
 * callback at LocalizationManager and is reused by the window builders. FunctionButtons needs
 * ui.UIManager to be set already, because four of its buttons target it.
 */
using System.Linq;
using CALLENEX.Quests;
using CALLENEX.UI;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static CALLENEX.Composition.Compose;

namespace CALLENEX.Composition
{
    /// <summary>
    /// The HUD panels of the "_root" scene, hidden until a game shows them.
    /// </summary>
    internal static partial class RootScene
    {
        /// <summary>
        /// Panels are added with false, the same flag the window builders pass, so each one starts
        /// hidden.
        /// </summary>
        private static T Panel<T>(Transform canvas, string name) where T : UIBasePanel => Add<T>(name, canvas, false);

        private static UILocationTitleBar TitleBar(Transform canvas, UiContext ui)
        {
            var titleBar = Panel<UILocationTitleBar>(canvas, "TitleBar");
            var t = titleBar.transform;
            // The explicit cast throws InvalidCastException if Rows returns a transform that isn't
            // a RectTransform.
            var shortcuts = (RectTransform)Rows(t, "Shortcuts", c =>
            {
                // The lambda lays out one inactive shortcut row inside the container. Clickable
                // wires its click to OnButtonClick, and the row carries its own Title label.
                var shortcut = Add<UILocationTitleBarShortcutButton>("Shortcut", c, false).Clickable(nameof(UILocationTitleBarShortcutButton.OnButtonClick));
                shortcut.Set("_title", Label(shortcut.transform, "Title"));
            });
            // The move animation sits on the shortcuts container. It animates along Y and takes
            // 0.2 s both to show and to hide.
            var anim = shortcuts.With<UIAnimationMove>().Set("_modifiedY", true).Set("_showDuration", 0.2f).Set("_hideDuration", 0.2f);
            return titleBar.Set("_graphData", ui.GraphData).Set("_currentLocationTitle", Label(t, "Location"))
                .Set("_missionsShortcutsContainer", shortcuts)
                .Set("_backButton", Button(t, "Back", titleBar, nameof(UILocationTitleBar.OnBackButtonClick)).gameObject)
                .Set("_compassButton", Button(t, "Compass", titleBar, nameof(UILocationTitleBar.OnCompassButtonClick)).gameObject)
                .Set("_anim", anim);
        }

        private static UIGameSpeedBar GameSpeedBar(Transform canvas, UiContext ui)
        {
            var bar = Panel<UIGameSpeedBar>(canvas, "GameSpeedBar");
            // The speed choices are a tab strip named "Speeds", and the bar reads game state from
            // GameRuntime and DataStorage.
            return bar.Set("_gameRuntime", ui.GameRuntime).Set("_dataStorage", ui.DataStorage).Set("_sliderTabs", Tabs(bar.transform, "Speeds"));
        }

        private static UIResourcesPanel ResourcesPanel(Transform canvas, UiContext ui)
        {
            var panel = Panel<UIResourcesPanel>(canvas, "ResourcesPanel");
            // This single stuff row is laid out directly under the panel, not through Rows.
            StuffRow(panel.transform);
            // The id "quest.main.06" is looked up in DataStorage while the scene is built, so it
            // must exist there.
            return panel.Set("_graphData", ui.GraphData).Set("_dataStorage", ui.DataStorage)
                .Set("_onCompleteUpdateQuest", ui.Config<QuestDataSO>("quest.main.06"));
        }

        /// <summary>
        /// The quest panel keeps one tracker per arc, cloned from its first child.
        /// </summary>
        private static UIQuestPanel QuestPanel(Transform canvas, UiContext ui)
        {
            var panel = Panel<UIQuestPanel>(canvas, "QuestPanel");
            // The "Arc" tracker is created with false under the panel; its Full subtree and Mini
            // button are built below.
            var quest = Add<UIQuestPanelQuest>("Arc", panel.transform, false);
            var t = quest.transform;
            var full = Obj("Full", t).transform;
            // Mini is a child of the Arc itself rather than of Full. _maxiObjects lists only Full,
            // and _shortIcon is read from Mini's Image, so that button must carry an Image
            // component.
            var mini = Button(t, "Mini", quest, nameof(UIQuestPanelQuest.OnMaximizeClick));
            Button(full, "Minimize", quest, nameof(UIQuestPanelQuest.OnMinimizeClick));
            var location = Button(full, "Location", quest, nameof(UIQuestPanelQuest.OnMissionChangeClick));
            var name = Label(full, "Name");
            var description = Label(full, "Description");
            var objectives = Rows(full, "Objectives", c =>
            {
                var objective = Add<UIQuestPanelQuestObjective>("Objective", c, false);
                var text = Label(objective.transform, "Description");
                var find = Button(objective.transform, "Find", objective, nameof(UIQuestPanelQuestObjective.OnFindClick));
                // Label must already have added a TextMeshProUGUI to the text for _description to
                // receive a component. The params manager is added by With inside the same chain.
                objective.Set("_descriptionLoc", text).Set("_descriptionLocParamsManager", text.With<LocalizationParamsManager>())
                    .Set("_description", text.GetComponent<TextMeshProUGUI>()).Set("_count", Text(objective.transform, "Count"))
                    .Set("_findObjectiveButton", find.gameObject).Set("_defaultColor", Color.white).Set("_completeColor", Color.green);
                // Objective descriptions get the same term highlighting that the quest name and
                // description get below.
                Callback(text, ui, nameof(LocalizationManager.HighlightTermsInText));
            });
            Callback(name, ui, nameof(LocalizationManager.HighlightTermsInText));
            Callback(description, ui, nameof(LocalizationManager.HighlightTermsInText));
            quest.Set("_graphData", ui.GraphData).Set("_fullAnim", Anim(full)).Set("_shortAnim", Anim(mini)).Set("_canvasGroup", quest.With<CanvasGroup>())
                .Set("_questNameLoc", name).Set("_descriptionTextLoc", description).Set("_questObjectivesContainer", objectives)
                .Set("_locationObj", location.gameObject).Set("_locationLocalize", Label(location.transform, "Label"))
                .Set("_maxiObjects", new[] { full.gameObject }).Set("_shortIcon", mini.GetComponent<Image>()).Set("_miniObject", mini.gameObject);
            return panel;
        }

        /// <summary>
        /// A text whose translation the game's LocalizationManager finishes: quest texts colour the
        /// terms they name, labels ending in a colon follow the language's spacing.
        /// </summary>
        private static Localize Callback(Localize localize, UiContext ui, string method)
        {
            // I2's LocalizeCallBack calls the named method on Target. Call sites pass nameof, so a
            // renamed LocalizationManager method fails to compile instead of silently missing.
            localize.LocalizeCallBack.Target = ui.LocalizationManager;
            localize.LocalizeCallBack.MethodName = method;
            // Returning the same Localize lets callers wrap Label(...) inline, as the inspector
            // and settings builders do.
            return localize;
        }

        private static FunctionButtonsPanel FunctionButtons(Transform canvas, UiContext ui)
        {
            var panel = Panel<FunctionButtonsPanel>(canvas, "FunctionButtonsPanel");
            var t = panel.transform;
            // Research calls the panel's own method, while Store, Build, Pause and Discord call
            // ui.UIManager.
            var research = Button(t, "Research", panel, nameof(FunctionButtonsPanel.OpenResearchWindow));
            var store = Button(t, "Store", ui.UIManager, nameof(UIManager.OpenStore));
            Button(t, "Build", ui.UIManager, nameof(UIManager.OpenBuildWindow));
            Button(t, "Pause", ui.UIManager, nameof(UIManager.OpenPauseMenu));
            // The notification object is a child of the research button, and "quest.main.01" is
            // the research unlock quest looked up in DataStorage.
            return panel.Set("_dataStorage", ui.DataStorage).Set("_researchButton", research)
                .Set("_researchButtonImage", research.GetComponent<Image>()).Set("_unlockResearchQuest", ui.Config<QuestDataSO>("quest.main.01"))
                .Set("_notificationObject", Obj("Notification", research.transform))
                .Set("_discordButton", Button(t, "Discord", ui.UIManager, nameof(UIManager.OpenDiscord)).gameObject)
                .Set("_storeButton", store.gameObject).Set("_storeIcon", Image(store.transform, "Icon"));
        }

        private static UIQuickBuildPanel QuickBuildPanel(Transform canvas, UiContext ui)
        {
            var panel = Panel<UIQuickBuildPanel>(canvas, "QuickBuildPanel");
            // One button is built for each construction in ConstructionStorages followed by
            // ConstructionPillars, and each button is named after construction.ID. Concat keeps
            // repeats, so a construction in both lists gets two buttons; BuildMenu instead removes
            // repeats with Distinct.
            var buttons = ui.DataStorage.ConstructionStorages.Concat(ui.DataStorage.ConstructionPillars).Select(construction =>
            {
                var button = Add<UIQuickBuildPanelBuildButton>(construction.ID, panel.transform).Clickable(nameof(UIQuickBuildPanelBuildButton.OnClick));
                return button.Set("_graphData", ui.GraphData).Set("_btn", button.GetComponent<Button>())
                    .Set("_icon", Image(button.transform, "Icon")).Set("Construction", construction);
            }).ToList();
            // The link tabs are built with false. Their two options come from the
            // "term.link.common" and "term.link.train" terms, and "quest.main.04" is the quest
            // tied to trains.
            return panel.Set("_graphData", ui.GraphData).Set("_linksSliderTabs", Tabs(panel.transform, "Links", false))
                .Set("_commonLinkOption", ui.Term("term.link.common")).Set("_trainLinkOption", ui.Term("term.link.train"))
                .Set("_buttons", buttons).Set("_trainUnlockQuest", ui.Config<QuestDataSO>("quest.main.04"));
        }
    }
}
