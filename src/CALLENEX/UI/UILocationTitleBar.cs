/*
 * Shows the current location's title with a collapsible list of shortcut buttons to the other
 * unlocked locations, plus a back button and a compass toggle. Init subscribes to location changes
 * and quest completion. Those events and Show all rebuild the list through UpdateLocationsList,
 * which also sets the slide animation's hide offset from the list height. The compass opens or
 * closes the list through SetPanelStatus, and opening it closes the manager's current window. On a
 * location change the old location moves into _prevLocation, which the back button then targets.
 */
using System;
using System.Collections.Generic;
using I2.Loc;
using CALLENEX.Data;
using CALLENEX.Quests;
using Tokyo;
using UnityEngine;

namespace CALLENEX.UI
{
    public class UILocationTitleBar : UIBasePanel
    {
        [SerializeField] private GraphData _graphData;

        [Space, SerializeField] private Localize _currentLocationTitle;
        [SerializeField] private RectTransform _missionsShortcutsContainer;
        [SerializeField] private GameObject _backButton;
        [SerializeField] private GameObject _compassButton;
        
        [Space, SerializeField] private UIAnimationMove _anim;
        
        private LocationData _currentLocation;
        private LocationData _prevLocation;
        /// <summary>
        /// With no previous location Back leads to the parent, or to null at a root. With a
        /// distinct previous location it leads there, and when previous equals current it falls
        /// back to the parent. For example, moving from A to B targets A; going back to A then
        /// targets B, so Back toggles between the two.
        /// </summary>
        private LocationData _backTargetLocation =>
            _prevLocation == null && _currentLocation.ParentLocation == null
                ? null
                : _prevLocation == null && _currentLocation.ParentLocation != null
                    ? _currentLocation.ParentLocation
                    : _prevLocation != null && _currentLocation != _prevLocation
                        ? _prevLocation
                        : _prevLocation == _currentLocation && _currentLocation.ParentLocation != null
                            ? _currentLocation.ParentLocation
                            : null;
        
        private QuestManager _questManager;
        private UIManager _uiManager;
        
        private bool _isShown;

        public override void Init()
        {
            _questManager = ServiceLocator.Current.Get<QuestManager>();
            _uiManager = ServiceLocator.Current.Get<UIManager>();
            
            _graphData.OnCurrentMissionZoneChanged += OnCurrentLocationChange;
            _questManager.OnQuestComplete += OnQuestComplete;
        }

        public override void Dispose()
        {
            _prevLocation = null;
            _currentLocation = null;
            
            _graphData.OnCurrentMissionZoneChanged -= OnCurrentLocationChange;
            _questManager.OnQuestComplete -= OnQuestComplete;
        }

        public override void Show()
        {
            _currentLocation = _graphData.CurrentLocation;
            UpdateLocationsList();
            base.Show();
            // The panel starts collapsed with no animation, and only after the GameObject is
            // active.
            SetPanelStatus(false, true);
        }

        public override void Minimize()
        {
            // A list that is already collapsed is not hidden a second time.
            if (_isShown)
            {
                SetPanelStatus(false);
            }
        }

        private void SetPanelStatus(bool isShow, bool isImmediately = false)
        {
            if (isShow)
            {
                _anim.Show(isImmediately);
                // Opening the list closes the window the manager has open, so the list does not
                // appear over it.
                _uiManager.CloseCurrentWindow();
            }
            else
            {
                _anim.Hide(isImmediately);
            }

            _isShown = isShow;
        }
        
        private void OnQuestComplete(QuestDataSO quest)
        {
            UpdateLocationsList();
            // Hides at once, and the compass's next click expands the list again.
            SetPanelStatus(false, true);
        }

        private void OnCurrentLocationChange(LocationData location)
        {
            // The old current location becomes the previous one before the back button's
            // visibility is worked out from both.
            _prevLocation = _currentLocation;
            _currentLocation = location;
            
            _backButton.SetActive(_backTargetLocation != null);
            UpdateLocationsList();
        }

        #region ButtonsClick
        
        public void OnBackButtonClick()
        {
            var switchCommand = new SwitchToMissionZoneWithFadeCommand(
                ServiceLocator.Current.Get<CameraManager>(),
               _backTargetLocation
            );
            switchCommand.Execute();
        }

        public void OnCompassButtonClick()
        {
            SetPanelStatus(!_isShown);
        }
        #endregion

        private void UpdateLocationsList()
        {
            // Needs _currentLocation to be set, which Show and the location-change handler do.
            _currentLocationTitle.Term = _currentLocation.LocTerm();
            
            var unlockedLocations = DataManager.GetUnlockedLocations();
            // The current location is removed so that the list offers only other places.
            unlockedLocations.Remove(_currentLocation);

            _missionsShortcutsContainer.gameObject.SetActive(unlockedLocations.Count > 0);

            var height = 0f;
            if (unlockedLocations.Count > 0)
            {
                unlockedLocations.Sort((a, b) => a.Order.CompareTo(b.Order));
                
                CollectionInstantiate.Update(
                    _missionsShortcutsContainer,
                    unlockedLocations,
                    (UILocationTitleBarShortcutButton view, LocationData model) => { view.Init(model); }
                );

                // Each row is 32 tall, plus 6 padding and 8 between rows: three locations give 96
                // + 6 + 16 = 118. With an empty list the height stays 0.
                height = 32 * unlockedLocations.Count + 6 + (8 * (unlockedLocations.Count - 1));
            }
            
            _anim.SetHidePosition(new Vector2(0, height));
            
            _compassButton.SetActive(unlockedLocations.Count > 0);
        }
        
    }
}
