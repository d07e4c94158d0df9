/*
 * Holds the current and previous game speed in a shared asset, sets Time.timeScale to the chosen
 * speed's ratio, and tells listeners with (previous, current).
 */
using UnityEngine;
using System;


namespace CALLENEX.Data
{
    [CreateAssetMenu(fileName = "GameRuntime", menuName = "CALLENEX/Runtime/GameRuntime", order = 1)]
    public class GameRuntime : ScriptableObject
    {
        public Action<GameSpeedStatus, GameSpeedStatus> OnGameSpeedStatusChange;

        public GameSpeedStatus CurrentGameSpeed { get; private set; }
        public GameSpeedStatus PreviousGameSpeed { get; private set; }

        [SerializeField] private DataStorage _dataStorage;

        /// <summary>
        /// Both speeds start at the 1x status when the asset is loaded.
        /// </summary>
        private void Awake()
        {
            CurrentGameSpeed = _dataStorage.GameSpeedStatus1x;
            PreviousGameSpeed = _dataStorage.GameSpeedStatus1x;
        }

        public void SetGameSpeed(GameSpeedStatus targetSpeedStatus)
        {
            // Setting the same status again raises no event.
            if (targetSpeedStatus == CurrentGameSpeed) return;
            
            // A null target leaves timeScale as it is, but it is still recorded as the current
            // speed.
            Time.timeScale = targetSpeedStatus == null ? Time.timeScale : targetSpeedStatus.SpeedRatio;

            PreviousGameSpeed = CurrentGameSpeed;
            CurrentGameSpeed = targetSpeedStatus;
            
            OnGameSpeedStatusChange?.Invoke(PreviousGameSpeed, CurrentGameSpeed);
        }
    }
}
