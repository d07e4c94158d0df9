/*
 * A quick-build button for one construction. UpdateButton enables the button with the light icon
 * colour only when the current location's storage covers every cost in the construction's list;
 * otherwise it disables the button with the negative colour. A click asks the graph manager to
 * spawn that construction.
 */
using System.Linq;
using CALLENEX.Data;
using CALLENEX.Graph;
using Tokyo;
using UnityEngine;
using UnityEngine.UI;

namespace CALLENEX.UI
{
    public class UIQuickBuildPanelBuildButton : MonoBehaviour
    {
        [SerializeField] private GraphData _graphData;
        [SerializeField] private Button _btn;
        [SerializeField] private Image _icon;
        
        [field: SerializeField] public ConstructionData Construction { get; private set; }

        public void Init()
        {
            UpdateButton();
        }

        public void UpdateButton()
        {
            // All returns true for an empty cost list, so a construction with no costs is always
            // enabled.
            var hasStuff = Construction.CostList.All(cost => _graphData.IsGlobalStuffEnough(_graphData.CurrentLocation, cost));
            
            _icon.color = hasStuff
                ? ColorHelper.LightUIColor
                : ColorHelper.NegativeUIColor;

            _btn.interactable = hasStuff;
        }
        
        public void OnClick()
        {
            MBSingleton<GraphManager>.Instance().SpawnNode(Construction);
        }
    }
}
