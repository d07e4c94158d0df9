/*
 * Draws one variant switcher of a build button and forwards its clicks to that button. Init picks
 * the sprite once, by whether the variant's research is complete, while the color follows each
 * selection change.
 */
using CALLENEX.Research;
using UnityEngine;
using UnityEngine.UI;

namespace CALLENEX.UI
{
    public class UIBuildMenuButtonSwitcherButton : MonoBehaviour
	{
		private UIBuildMenuButton _buildMenuButton;
		private ConstructionData _construction;

		[SerializeField] private Image _buttonImage;

		[Space]
		[SerializeField] private Sprite _normalSprite;
		[SerializeField] private Sprite _researchSprite;

		private ResearchManager _researchManager;

		public void Init(UIBuildMenuButton buildMenuButton, ConstructionData construction)
		{
			_buildMenuButton = buildMenuButton;
			_construction = construction;
			_researchManager = ServiceLocator.Current.Get<ResearchManager>();

			var locked = construction.UnlockByResearch != null && !_researchManager.IsResearchComplete(construction.UnlockByResearch);
			_buttonImage.sprite = locked ? _researchSprite : _normalSprite;
		}

		public void OnClick()
		{
			_buildMenuButton.OnSwitcherClick(_construction);
		}

		/// <summary>
		/// The switcher is highlighted only when it matches the selection. The research check uses
		/// the passed selection, not this switcher's construction, so a selection whose research is
		/// not available dims every switcher.
		/// </summary>
		public void SelectSwitcher(ConstructionData construction)
		{
			bool isSelected = construction == _construction;

			if (construction.UnlockByResearch != null && !_researchManager.IsResearchAvailable(construction.UnlockByResearch))
			{
				isSelected = false;
			}

			_buttonImage.color = isSelected ? _construction.BodyColor : ColorHelper.ObjectiveColor;
		}
	}
}
