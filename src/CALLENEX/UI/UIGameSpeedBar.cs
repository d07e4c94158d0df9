/*
 * Keeps a slider of game-speed tabs in step with the runtime in both directions: picking a tab
 * sets the runtime speed, and a speed change from the runtime moves the selector. Init builds the
 * tabs from the stored speed statuses with the current speed preselected, and Dispose removes both
 * subscriptions.
 */
using System.Collections.Generic;
using CALLENEX.Data;
using UnityEngine;
using Tokyo;

namespace CALLENEX.UI
{
    public class UIGameSpeedBar : UIBasePanel
    {
        [SerializeField] private GameRuntime _gameRuntime;
        [SerializeField] private DataStorage _dataStorage;

        [Space, SerializeField] private UISliderTabs _sliderTabs;

        public override void Init()
        {
            _sliderTabs.Init(new List<BaseDataSO>(_dataStorage.GameSpeedStatuses), _gameRuntime.CurrentGameSpeed);
            _sliderTabs.OnTabChange += OnTabChange;

            _gameRuntime.OnGameSpeedStatusChange += OnGameSpeedChange;
        }

        private void OnGameSpeedChange(GameSpeedStatus prevSpeed, GameSpeedStatus currSpeed)
        {
            _sliderTabs.SetSelectorTo(currSpeed);
        }

        public override void Dispose()
        {
            _gameRuntime.OnGameSpeedStatusChange -= OnGameSpeedChange;
            _sliderTabs.OnTabChange -= OnTabChange;
        }

        private void OnTabChange(BaseDataSO baseData)
        {
            // The cast holds because the tabs were built only from GameSpeedStatuses.
            var speedStatus = (GameSpeedStatus)baseData;
            _gameRuntime.SetGameSpeed(speedStatus);
        }
    }
}
