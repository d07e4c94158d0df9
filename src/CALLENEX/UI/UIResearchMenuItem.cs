/*
 * Draws one research entry in the research menu and keeps its progress bar and colours in step
 * with the research manager. Init stores the config, manager and owning menu, draws the current
 * state, and subscribes to progress and completion events only while the research is unfinished.
 * The manager's events carry the research they concern, so each handler ignores events for other
 * configs. Pointer enter and exit show and hide this research in the menu's details panel, pointer
 * down asks the manager to start it, and OnDisable removes the event handlers.
 */
using I2.Loc;
using CALLENEX.Research;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


namespace CALLENEX.UI
{
    public class UIResearchMenuItem : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler
    {
        [Header("View")]
        [SerializeField] private Localize _titleLoc = default;
        [SerializeField] private Localize _descriptionLoc = default;
        [SerializeField] private Slider _progressSlider = default;
        [SerializeField] private Image _bodyImage = default;
        [SerializeField] private List<TextMeshProUGUI> _textsList = new List<TextMeshProUGUI>();
        [SerializeField] private GameObject _firstViewNotificationObject = default;

        private ResearchConfigSO _config = default;
        private ResearchManager _researchManager;
        private UIResearchMenu _researchMenu;

        public void Init(ResearchConfigSO config, ResearchManager researchManager, UIResearchMenu researchMenu)
        {
            _config = config;
            _researchMenu = researchMenu;
            _researchManager = researchManager;
            _progressSlider.value = 0f;

            UpdateVisualState();

            _titleLoc.Term = _config.NameTerm;
            _descriptionLoc.Term = _config.DescriptionTerm;

            // A completed research gets no subscriptions; removing handlers that were never added
            // in OnDisable has no effect in C#.
            if (!_researchManager.IsResearchComplete(_config))
            {
                _researchManager.OnResearchProgressChange += ResearchProgressChange;
                _researchManager.OnResearchComplete += ResearchComplete;
            }
        }

        private void OnDisable()
        {
            _researchManager.OnResearchProgressChange -= ResearchProgressChange;
            _researchManager.OnResearchComplete -= ResearchComplete;
        }

        private void ResearchProgressChange(ResearchConfigSO config, float progress)
        {
            // Progress events are raised for every research, so the config reference is compared
            // to pick out this item's own updates.
            if (config != _config)
            {
                return;
            }

            _progressSlider.value = progress;
        }

        private void ResearchComplete(ResearchConfigSO config)
        {
            if (config != _config)
            {
                return;
            }

            UpdateVisualState();
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            _researchMenu.ShowDetails(_config);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            _researchMenu.HideDetails();
        }

        private void UpdateVisualState()
        {
            bool isResearchComplete = _researchManager.IsResearchComplete(_config);

            // IsViewed is read before MarkViewed runs below, so the marker reflects the state
            // before this draw and only appears for an unfinished research.
            _firstViewNotificationObject.SetActive(!_config.IsViewed && !isResearchComplete);

            _config.MarkViewed(true);

            // Colours invert on completion: unfinished entries get a dark body with light text,
            // finished ones a light body with dark text.
            _bodyImage.color = !isResearchComplete ? ColorHelper.DarkSecondUIColor :
            ColorHelper.LightUIColor;

            foreach (TextMeshProUGUI text in _textsList)
            {
                text.color = !isResearchComplete ? ColorHelper.LightUIColor :
                ColorHelper.DarkSecondUIColor;
            }

            if (isResearchComplete)
            {
                // A finished research shows an empty bar instead of a full one.
                _progressSlider.value = 0f;
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            _researchManager.ResearchStart(_config);
        }
    }
}
