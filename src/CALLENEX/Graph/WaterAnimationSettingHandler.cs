/*
 * Turns the wave effect on in every listed tilemap material when the setting value is 0, and off
 * for any other value.
 */
using System.Collections.Generic;
using CALLENEX.Data;
using UnityEngine.Tilemaps;

namespace CALLENEX.Graph {
    public class WaterAnimationSettingHandler : UnityEngine.MonoBehaviour {
        [UnityEngine.SerializeField] Setting _setting;
        
        [UnityEngine.Space]
        [UnityEngine.SerializeField] List<TilemapRenderer> _renderers;
        
        void OnEnable() {
            // The current value is applied before subscribing, so the water matches the setting on
            // every enable and not only after a change.
            SetWaterActive(_setting.Value == 0);
            _setting.OnValueUpdate += OnSettingValueUpdated;
        }

        void OnDisable() {
            _setting.OnValueUpdate -= OnSettingValueUpdated;
        }

        private void OnSettingValueUpdated(Setting setting, int newValue) {
            SetWaterActive(newValue == 0);
        }

        private void SetWaterActive(bool isActive) {
            foreach (var renderer in _renderers) {
                renderer.material.SetFloat("_EnableWaves", isActive ? 1 : 0);
            }
        }
    }
}
