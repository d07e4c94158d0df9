/*
 * Builds every window that Ui registers with UIManager. Each window is created hidden through
 * Window<T> and filled with buttons, labels, tab strips and row prototypes, and their click
 * targets are named with nameof. Builders read the shared assets and managers from UiContext.
 * Those that call BackButton or target UIManager directly depend on ui.UIManager having been set
 * before they run. Labels that need LocalizationManager's suffix handling get Callback with
 * SUFFIX_BY_LOCALE. The settings, save-slot and inspector builders use local functions to create
 * one kind of row or widget many times, so new entries go through those helpers.
 */
using System.Collections.Generic;
using System.Linq;
using CALLENEX.Data;
using CALLENEX.UI;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static CALLENEX.Composition.Compose;

namespace CALLENEX.Composition
{
    /// <summary>
    /// The windows of the "_root" scene, each built inactive as UIManager opens and closes them.
    /// </summary>
    internal static partial class RootScene
    {
        /// <summary>
        /// Every label that gets the suffix callback shares this one method name, and nameof ties
        /// it to LocalizationManager at compile time.
        /// </summary>
        private const string SUFFIX_BY_LOCALE = nameof(LocalizationManager.ReplaceSuffixByLocale);

        /// <summary>
        /// Windows are added with false, so each starts hidden until UIManager opens it.
        /// </summary>
        private static T Window<T>(Transform canvas, string name) where T : UIBaseWindow => Add<T>(name, canvas, false);

        /// <summary>
        /// A window without close logic of its own is left through UIManager, as Esc does.
        /// </summary>
        private static void BackButton(Component window, UiContext ui) =>
            Button(window.transform, "Back", ui.UIManager, nameof(UIManager.CloseCurrentWindow), "Terms/term.ui.back");

        private static UIMainMenu MainMenu(Transform canvas, UiContext ui)
        {
            var menu = Window<UIMainMenu>(canvas, "MainMenu");
            var t = menu.transform;
            // Resume is the only object in the list passed as _mainHideWithoutSaveObjects below.
            var resume = Button(t, "Resume", menu, nameof(UIMainMenu.OnClickResumeGame), "Terms/term.ui.mainmenu.resume");
            var selectSlot = Button(t, "SelectSlot", menu, nameof(UIMainMenu.OnClickSelectSlot), "Terms/term.ui.mainmenu.newgame");
            Button(t, "Settings", menu, nameof(UIMainMenu.OnClickOpenSettingsWindow), "Terms/term.ui.mainmenu.settings");
            Button(t, "Credits", menu, nameof(UIMainMenu.OnClickOpenCreditsWindow), "Terms/term.ui.mainmenu.credits");
            Button(t, "Exit", menu, nameof(UIMainMenu.OnClickExitToDesktop), "Terms/term.ui.mainmenu.exit");
            var buyFullGame = Button(t, "BuyFullGame", menu, nameof(UIMainMenu.OnClickBuyFullGame), "Terms/term.ui.mainmenu.buyfullgame");
            // Both social buttons target UIManager, not the menu.
            var social = Obj("Social", t);
            Button(social.transform, "Discord", ui.UIManager, nameof(UIManager.OpenDiscord));
            Button(social.transform, "Twitter", ui.UIManager, nameof(UIManager.OpenTwitter));

            // Passing true makes GetComponentInChildren search inactive objects too. The menu was
            // created inactive, so without true the lookup would skip its children.
            return menu.Set("_anim", Anim(menu)).Set("_selectSaveSlotLocalization", selectSlot.GetComponentInChildren<Localize>(true))
                .Set("_storeIconImage", Image(buyFullGame.transform, "StoreIcon")).Set("_socialButtonsPanel", social)
                .Set("_buyFullGameButton", buyFullGame.gameObject).Set("_mainHideWithoutSaveObjects", new[] { resume.gameObject });
        }

        private static UIStartPlayWindow AgreementsWindow(Transform canvas)
        {
            var window = Window<UIStartPlayWindow>(canvas, "AgreementsWindow");
            Label(window.transform, "Text", "Terms/term.ui.agreements");
            var sharingData = Add<Toggle>("SharingData", window.transform);
            // The data-sharing toggle starts switched on.
            sharingData.isOn = true;
            Label(sharingData.transform, "Label", "Terms/term.sharingdata");
            // Play is given only a term, with no target or method, so nothing is wired to its
            // click here. The window receives the button itself through _playButton.
            return window.Set("_playButton", Button(window.transform, "Play", term: "Terms/term.ui.agreements.play"))
                .Set("_sharingDataToggle", sharingData).Set("_anim", Anim(window));
        }

        private static UIPauseMenu PauseMenu(Transform canvas)
        {
            var menu = Window<UIPauseMenu>(canvas, "PauseMenu");
            // Each pair names a button and the UIPauseMenu method it calls.
            foreach (var (name, method) in new[]
            {
                ("Resume", nameof(UIPauseMenu.OnClickResumeGame)), ("QuickSave", nameof(UIPauseMenu.OnClickQuickSaveGame)),
                ("QuickLoad", nameof(UIPauseMenu.OnClickQuickLoadGame)), ("Settings", nameof(UIPauseMenu.OnClickOpenSettingsWindow)),
                ("ExitToMainMenu", nameof(UIPauseMenu.OnClickExitToMainMenu)), ("ExitToDesktop", nameof(UIPauseMenu.OnClickExitToDesktop)),
            })
            {
                // The term key comes from the lowercased button name. For example, "QuickSave"
                // becomes "Terms/term.ui.pausemenu.quicksave" and "ExitToMainMenu" becomes
                // "Terms/term.ui.pausemenu.exittomainmenu", so renaming a button also renames its
                // term key.
                Button(menu.transform, name, menu, method, "Terms/term.ui.pausemenu." + name.ToLower());
            }

            // The pause menu gets no Set calls, so it is returned as created.
            return menu;
        }

        private static UICreditsWindow CreditsWindow(Transform canvas, UiContext ui)
        {
            var window = Window<UICreditsWindow>(canvas, "CreditsWindow");
            Label(window.transform, "Text", "Terms/term.ui.credits");
            // Credits has no close handler of its own, so its Back button goes through UIManager.
            BackButton(window, ui);
            return window;
        }

        private static UIDemoEndWindow DemoEndWindow(Transform canvas, UiContext ui)
        {
            var window = Window<UIDemoEndWindow>(canvas, "DemoEndWindow");
            var text = Label(window.transform, "Text", "Terms/term.ui.demoend");
            // Close calls the window's own OnCloseClick. Quit calls GameManager.Quit through the
            // ui.GameManager reference.
            Button(window.transform, "Close", window, nameof(UIDemoEndWindow.OnCloseClick), "Terms/term.ui.back");
            // Only the demo-end text gets a params manager; the two sprites are fresh Sprite
            // objects created here.
            return window.Set("_quitButton", Button(window.transform, "Quit", ui.GameManager, nameof(GameManager.Quit), "Terms/term.ui.mainmenu.exit"))
                .Set("_storePreviewIconImage", Image(window.transform, "StorePreview"))
                .Set("_steamPreviewIconSprite", new Sprite()).Set("_gogPreviewIconSprite", new Sprite())
                .Set("_localizationParamsManager", text.With<LocalizationParamsManager>());
        }

        private static UISelectSaveMenu SelectSaveMenu(Transform canvas, UiContext ui)
        {
            var menu = Window<UISelectSaveMenu>(canvas, "SelectSaveMenu");
            BackButton(menu, ui);
            // Range(0, SAVE_SLOTS) yields 0 to SAVE_SLOTS - 1, so three slots become Slot0, Slot1
            // and Slot2. ToList builds them now rather than on every enumeration of _slots.
            var slots = Enumerable.Range(0, SaveManager.SAVE_SLOTS).Select(i => SaveSlot(menu.transform, i, ui)).ToList();
            return menu.Set("_windowTitleLocalize", Label(menu.transform, "Title")).Set("_slots", slots);
        }

        private static UISelectSaveSlot SaveSlot(Transform parent, int index, UiContext ui)
        {
            // The slot is added without false, so it is active inside a menu that itself starts
            // hidden.
            var slot = Add<UISelectSaveSlot>("Slot" + index, parent);
            // Empty holds the new-game controls and mode selectors, while InProgress holds Load,
            // Delete and the saved game's labels.
            var empty = Obj("Empty", slot.transform).transform;
            var inProgress = Obj("InProgress", slot.transform).transform;
            Button(empty, "NewGame", slot, nameof(UISelectSaveSlot.OnNewSaveSlotClick), "Terms/term.ui.selectsave.newgame");
            Button(inProgress, "Load", slot, nameof(UISelectSaveSlot.OnSelectSaveSlotClick), "Terms/term.ui.selectsave.load");
            Button(inProgress, "Delete", slot, nameof(UISelectSaveSlot.OnDeleteSaveSlotClick), "Terms/term.ui.selectsave.delete");

            // Selector builds a mode selector under Empty, with a tab strip named after it, such
            // as "GameModeTabs". ui.Term, passed as a method group, maps each option id to its
            // UITerm. Select is lazy, so those lookups run when _optionsCategories is enumerated,
            // not here.
            UISelectSaveSlotModeSelector Selector(string name, params string[] options) => Add<UISelectSaveSlotModeSelector>(name, empty)
                .Set("_uiSliderTabs", Tabs(empty, name + "Tabs")).Set("_optionsCategories", options.Select(ui.Term));

            // The option ids are listed in the same order as the matching single-term fields:
            // normal before hard, and classic before random.
            return slot.Set("_emptySlotContainer", empty.gameObject).Set("_inProgressSlotContainer", inProgress.gameObject)
                .Set("_inProgressProgressText", Text(inProgress, "Progress"))
                .Set("_gameModeSelector", Selector("GameMode", "term.gamemode.normal", "term.gamemode.hard"))
                .Set("_mapGenerationSelector", Selector("MapGeneration", "term.mapgeneration.classic", "term.mapgeneration.random"))
                .Set("_saveGameModeLocalize", Label(inProgress, "GameMode")).Set("_saveMapGenerationLocalize", Label(inProgress, "MapGeneration"))
                .Set("_gameModeDescriptionLocalize", Label(empty, "GameModeDescription"))
                .Set("_mapGenerationDescriptionLocalize", Label(empty, "MapGenerationDescription"))
                .Set("_normalGameMode", ui.Term("term.gamemode.normal")).Set("_hardGameMode", ui.Term("term.gamemode.hard"))
                .Set("_mapGenerationClassicMode", ui.Term("term.mapgeneration.classic"))
                .Set("_mapGenerationRandomMode", ui.Term("term.mapgeneration.random"));
        }

        /// <summary>
        /// One row per setting, under the tab of the setting's category.
        /// </summary>
        private static UISettingsMenu SettingsMenu(Transform canvas, UiContext ui)
        {
            var menu = Window<UISettingsMenu>(canvas, "SettingsMenu");
            BackButton(menu, ui);
            // Every setting row, whatever its kind, is a child of this one "Rows" object.
            var rows = Obj("Rows", menu.transform).transform;

            // Row names the row after its setting, loads "Settings/" plus that name into Setting,
            // and adds the row's Label.
            T Row<T>(string setting) where T : UIBaseSettingRow
            {
                var row = Add<T>(setting, rows);
                return row.Set("Setting", Load<Setting>("Settings/" + setting)).Set("TextLocalize", Label(row.transform, "Label"));
            }

            // Each tuple is a setting with its minimum and maximum. With wholeNumbers on, the
            // volumes 0 to 10 give 11 positions, UIScale 50 to 100 gives 51, and FPSLimit 30 to
            // 240 gives 211.
            foreach (var (setting, min, max) in new[] { ("MasterVolume", 0, 10), ("MusicVolume", 0, 10), ("SFXVolume", 0, 10), ("UIScale", 50, 100), ("FPSLimit", 30, 240) })
            {
                var row = Row<UISliderSettingRow>(setting);
                var slider = Add<Slider>("Slider", row.transform);
                slider.wholeNumbers = true;
                slider.maxValue = max;
                slider.minValue = min;
                row.Set("_valueSlider", slider);
            }

            // The resolution dropdown is created empty, with no options set here.
            var resolution = Row<UIDropdownSettingsRow>("WindowResolution");
            resolution.Set("_dropdown", Add<TMP_Dropdown>("Dropdown", resolution.transform));

            // Each toggle row lists its option term ids in tab order. WaterAnimation gets a row
            // here but is not among the settings Build hands to SettingsManager, and Build gives
            // Trackpad to InputManager.
            foreach (var (setting, options) in new[]
            {
                ("WindowMode", new[] { "term.windowmode.fullscreen", "term.windowmode.borderless", "term.windowmode.windowed" }),
                ("VSync", new[] { "term.on", "term.off" }), ("WaterAnimation", new[] { "term.on", "term.off" }),
                ("Language", new[] { "term.language.english", "term.language.french" }),
                ("SharingData", new[] { "term.on", "term.off" }), ("Trackpad", new[] { "term.on", "term.off" }),
            })
            {
                var row = Row<UIToggleSettingRow>(setting);
                // The term lookups for the options run lazily, when the row enumerates
                // _optionsCategories.
                row.Set("_uiSliderTabs", Tabs(row.transform, "Options")).Set("_optionsCategories", options.Select(ui.Term));
            }

            // The category terms are loaded by path, such as "Settings/Category.Audio", rather
            // than looked up in DataStorage as ui.Term does.
            return menu.Set("_uiSliderTabs", Tabs(menu.transform, "Categories"))
                .Set("_optionsCategories", new[] { "Audio", "Video", "Game" }.Select(c => Load<UITerm>("Settings/Category." + c)));
        }

        private static UIInspector Inspector(Transform canvas, UiContext ui)
        {
            var inspector = Window<UIInspector>(canvas, "Inspector");
            var t = inspector.transform;
            var widgets = Obj("Widgets", t).transform;

            // Widget names the object after the enum value, such as "WarningWidget", and sets
            // WidgetType to that same value, so object name and type agree.
            T Widget<T>(UIInspectorWidgetType type) where T : UIBaseInspectorWidget => Add<T>(type.ToString(), widgets).Set("WidgetType", type);

            var topButtons = Widget<UITopButtonsInspectorWidget>(UIInspectorWidgetType.TopButtonsWidget);
            topButtons.Set("_buttonsContainer", Rows(topButtons.transform, "Buttons", c =>
            {
                var element = Add<UITopButtonsInspectorWidgetElement>("Button", c, false);
                // The button uses the element's Image as its targetGraphic, and its Localize and
                // TextMeshProUGUI both come from the one Label.
                var button = element.With<UIButton>();
                button.targetGraphic = element.With<Image>();
                button.Localize = Label(element.transform, "Label");
                button.Text = button.Localize.GetComponent<TextMeshProUGUI>();
                element.Set("_button", button);
            }));

            var warning = Widget<UIWarningInspectorWidget>(UIInspectorWidgetType.WarningWidget);
            var warningText = Label(warning.transform, "Text");
            warning.Set("_icon", Image(warning.transform, "Icon")).Set("_textField", warningText.GetComponent<TextMeshProUGUI>()).Set("_localize", warningText);

            var recipe = Widget<UIRecipeInspectorWidget>(UIInspectorWidgetType.RecipeWidget);
            var recipeRoot = Obj("Recipes", recipe.transform).transform;
            // The efficiency label gets a params manager, and the recipes title gets the suffix
            // callback.
            var efficiency = Label(recipeRoot, "Efficiency", "Terms/term.ui.inspector.efficiency");
            recipe.Set("_recipesRootContainer", recipeRoot.gameObject).Set("_widgetLayoutElement", recipe.With<LayoutElement>())
                .Set("_recipesContainer", Rows(recipeRoot, "Rows", c => RecipesRow(c)))
                .Set("_titleLocalize", Callback(Label(recipeRoot, "Title", "Terms/term.ui.inspector.recipes"), ui, SUFFIX_BY_LOCALE))
                .Set("_efficiencyLocalize", efficiency).Set("_efficiencyParamManager", efficiency.With<LocalizationParamsManager>());

            var nodeStorage = Widget<UINodeStorageWidget>(UIInspectorWidgetType.NodeStorageWidget);
            // The resource zone is added active inside the node-storage widget, with its own title
            // and background image.
            var zone = Add<UIResourceZoneWidgetElement>("ResourceZone", nodeStorage.transform);
            zone.Set("_titleTerm", Label(zone.transform, "Title")).Set("_backgroundImage", zone.With<Image>());
            // The side string is lowercase in field names and capitalized in object names. "in"
            // gives the object "In" and the fields _inRootContainer, _inStuffContainer and
            // _inGridLayout, and "out" works the same way.
            foreach (var side in new[] { "in", "out" })
            {
                var root = Obj(side == "in" ? "In" : "Out", nodeStorage.transform).transform;
                var stuffs = Rows(root, "Stuffs", c => StuffRow(c));
                nodeStorage.Set($"_{side}RootContainer", root.gameObject).Set($"_{side}StuffContainer", stuffs)
                    .Set($"_{side}GridLayout", stuffs.With<GridLayoutGroup>());
            }

            nodeStorage.Set("_resourceZoneContainer", zone);

            var storage = Widget<UIStorageInspectorWidget>(UIInspectorWidgetType.StorageWidget);
            // Storage tiers are tabs named "Tiers". Each category prototype holds a
            // suffix-callback name and a nested Rows of stuff rows.
            storage.Set("_graphData", ui.GraphData).Set("_uiSliderTabs", Tabs(storage.transform, "Tiers"))
                .Set("_tiersContainer", Rows(storage.transform, "Categories", c =>
                {
                    var category = Add<UIStorageInspectorWidgetCategoryElement>("Category", c, false);
                    category.Set("_locCategory", Callback(Label(category.transform, "Name"), ui, SUFFIX_BY_LOCALE))
                        .Set("StuffsContainer", Rows(category.transform, "Stuffs", s => StuffRow(s)));
                }));

            var maintenance = Widget<UIMaintenanceInspectorWidget>(UIInspectorWidgetType.MaintenanceWidget);
            maintenance.Set("_graphData", ui.GraphData).Set("_recipesRow", RecipesRow(maintenance.transform, true));

            var toggles = Widget<UITogglesInspectorWidget>(UIInspectorWidgetType.TogglesWidget);
            toggles.Set("_togglesContainer", Rows(toggles.transform, "Toggles", c =>
            {
                var element = Add<UITogglesInspectorWidgetElement>("Toggle", c, false);
                // Each toggle element gets its own tab strip plus the shared on and off terms.
                element.Set("_label", Callback(Label(element.transform, "Label"), ui, SUFFIX_BY_LOCALE)).Set("_sliderTabs", Tabs(element.transform, "Tabs"))
                    .Set("_onTerm", ui.Term("term.on")).Set("_offTerm", ui.Term("term.off"));
            }));

            // Passing true lets GetComponentsInChildren collect every widget under Widgets even
            // though the inspector is inactive, so a widget made through Widget<T> needs no
            // separate listing. Demolish gets only a term.
            return inspector.Set("_titleLocalize", Label(t, "Title")).Set("_demolishButton", Button(t, "Demolish", term: "Terms/term.ui.inspector.demolish"))
                .Set("_anim", Anim(inspector)).Set("_widgets", widgets.GetComponentsInChildren<UIBaseInspectorWidget>(true));
        }

        private static UIBuildMenu BuildMenu(Transform canvas, UiContext ui)
        {
            var menu = Window<UIBuildMenu>(canvas, "BuildMenu");
            var t = menu.transform;

            // One chain button for each construction a tier offers.
            var chainButtons = Obj("ChainButtons", t).transform;
            // SelectMany flattens each tier's constructions, and Distinct drops repeats. Tiers {A,
            // B} and {B, C} give three buttons: A, B and C.
            foreach (var construction in ui.DataStorage.Tiers.SelectMany(tier => tier.Constructions).Distinct())
            {
                var chainButton = Add<UIBuildMenuChainButton>(construction.ID, chainButtons).Clickable(nameof(UIBuildMenuChainButton.Click));
                var label = Label(chainButton.transform, "Label");
                chainButton.Set("_btn", chainButton.GetComponent<Button>()).Set("_label", label.GetComponent<TextMeshProUGUI>())
                    .Set("_localize", label).Set("TargetConfig", construction);
            }

            var schema = Add<UIBuildMenuSchema>("Schema", t);
            // The schema's row prototype is itself a Rows container whose prototype is a build
            // button. That inner row object is switched off after it is built, and the arrow
            // prototype is created with false.
            schema.Set("_graphData", ui.GraphData).Set("_canvasGroup", schema.With<CanvasGroup>())
                .Set("_rowsContainer", Rows(schema.transform, "Rows", c => Rows(c, "Row", r => BuildMenuButton(r, ui)).gameObject.SetActive(false)))
                .Set("_arrowsContainer", Rows(schema.transform, "Arrows", c => Obj("Arrow", c, false)));

            // The details area starts hidden and holds the title, timer, cost rows, recipes and
            // maintenance rows.
            var details = Obj("Details", t, false).transform;
            var recipes = Obj("Recipes", details);
            var maintenance = Obj("Maintenance", details);
            return menu.Set("_graphData", ui.GraphData).Set("_chainButtonsRoot", chainButtons).Set("_schemaViewer", schema)
                .Set("_uiSliderTabs", Tabs(t, "Tiers")).Set("_detailsAreaTitleLoc", Label(details, "Title"))
                .Set("_detailsAreaContainer", details.gameObject).Set("_detailsAreaRecipesContainer", recipes)
                .Set("_detailsAreaMaintenanceContainer", maintenance).Set("_recipesTimer", Text(details, "Timer"))
                .Set("_costRowContainer", Rows(details, "Cost", c => StuffRow(c)))
                .Set("_maintenanceRowContainer", Rows(maintenance.transform, "Rows", c => StuffRow(c)))
                .Set("_recipesRowContainer", Rows(recipes.transform, "Rows", c => RecipesRow(c)));
        }

        private static void BuildMenuButton(Transform parent, UiContext ui)
        {
            // Each build button is a prototype created with false, with its title under a "Visual"
            // child.
            var button = Add<UIBuildMenuButton>("Button", parent, false);
            var visual = Obj("Visual", button.transform).transform;
            var title = Label(visual, "Title");
            button.Set("_graphData", ui.GraphData).Set("_detailsHover", button.With<UIBuildMenuButtonDetailsHover>())
                .Set("_button", button.Clickable(nameof(UIBuildMenuButton.OnClick)).GetComponent<Button>())
                .Set("_titleText", title.GetComponent<TextMeshProUGUI>()).Set("_localize", title)
                .Set("_switcherParent", Rows(button.transform, "Switcher", c =>
                {
                    // Each variant prototype is clickable and carries one sprite for the normal
                    // state and one for the research state.
                    var switcher = Add<UIBuildMenuButtonSwitcherButton>("Variant", c, false).Clickable(nameof(UIBuildMenuButtonSwitcherButton.OnClick));
                    switcher.Set("_buttonImage", switcher.GetComponent<Image>()).Set("_normalSprite", new Sprite()).Set("_researchSprite", new Sprite());
                }))
                .Set("_visualRoot", visual.gameObject).Set("_bodyImage", Image(visual, "Body"))
                .Set("_normalBodySprite", new Sprite()).Set("_needResearchBodySprite", new Sprite());
        }

        private static UIResearchMenu ResearchMenu(Transform canvas, UiContext ui)
        {
            var menu = Window<UIResearchMenu>(canvas, "ResearchMenu");
            var t = menu.transform;
            BackButton(menu, ui);
            // The research details area starts hidden and holds the title, cost location,
            // description, time and cost rows.
            var details = Obj("Details", t, false).transform;
            return menu.Set("_graphData", ui.GraphData).Set("_uiSliderTabs", Tabs(t, "Categories"))
                .Set("_researchItemsContainer", Rows(t, "Items", c =>
                {
                    var item = Add<UIResearchMenuItem>("Item", c, false);
                    var title = Label(item.transform, "Title");
                    var description = Label(item.transform, "Description");
                    // Each item prototype gets a progress slider and a "New" object. _textsList is
                    // a lazy Select that maps the title and description to their TextMeshProUGUI
                    // components.
                    item.Set("_titleLoc", title).Set("_descriptionLoc", description).Set("_progressSlider", Add<Slider>("Progress", item.transform))
                        .Set("_bodyImage", item.With<Image>())
                        .Set("_textsList", new[] { title, description }.Select(i => i.GetComponent<TextMeshProUGUI>()))
                        .Set("_firstViewNotificationObject", Obj("New", item.transform));
                }))
                .Set("_detailsAreaTitleLoc", Label(details, "Title")).Set("_detailsCostLocationLoc", Label(details, "CostLocation"))
                .Set("_detailsAreaDescriptionLoc", Label(details, "Description")).Set("_detailsTimeText", Text(details, "Time"))
                .Set("_detailsAreaContainer", details.gameObject).Set("_costRowContainer", Rows(details, "Cost", c => StuffRow(c)));
        }
    }
}
