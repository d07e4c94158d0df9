/*
 * Shows one build entry whose construction can be swapped among variants through small switcher
 * buttons. Init drops research-locked variants, picks the selection and builds one switcher per
 * variant left. It also subscribes to the location's storage, so availability is rechecked on
 * every replaced value. Switcher clicks call back OnSwitcherClick, which moves the selection and
 * refreshes the title, colors and hover details. A click on the entry closes the build menu and
 * spawns the selected construction.
 */
using I2.Loc;
using CALLENEX.Data;
using CALLENEX.Research;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using Tokyo;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace CALLENEX.UI
{
    public class UIBuildMenuButton : MonoBehaviour
	{
		[SerializeField] private GraphData _graphData;

		[SerializeField] private UIBuildMenuButtonDetailsHover _detailsHover;

		[Space]
		[SerializeField] private Button _button;

		[SerializeField] private TextMeshProUGUI _titleText;
		[SerializeField] private Localize _localize;

		[Header("Switcher")]
		[SerializeField] private Transform _switcherParent;
	
		[Header("Visual")]
		[SerializeField] private GameObject _visualRoot;
		[SerializeField] private Image _bodyImage;

		[Header("Visual: Images")]
		[SerializeField] private Sprite _normalBodySprite;
		[SerializeField] private Sprite _needResearchBodySprite;

		public ConstructionData CurrentConstruction { get; private set; }

		private UIManager _uiManager;
		private UIBuildMenu _uiBuildMenu;
		/// <summary>
		/// Storage subscription made in Init, cleared on disable.
		/// </summary>
		private CompositeDisposable _globalStuffChangeObsrv = new CompositeDisposable();
		private ResearchManager _researchManager;
		private List<ConstructionData> _constructions = new List<ConstructionData>();
		private List<UIBuildMenuButtonSwitcherButton> _switcherButtons;

		/// <summary>
		/// Returns null and hides the button when there is no construction. The first entry left
		/// once research-locked variants are dropped is the initial selection.
		/// </summary>
		public UIBuildMenuButton Init(UIBuildMenu uiBuildMenu, List<ConstructionData> constructionsList)
		{
			if (constructionsList == null || constructionsList.Count == 0)
			{
				HideButton(true);
				return null;
			}

			_uiManager = ServiceLocator.Current.Get<UIManager>();
			_researchManager = ServiceLocator.Current.Get<ResearchManager>();
			_uiBuildMenu = uiBuildMenu;
			_constructions = constructionsList;

			HideButton(false);
			CurrentConstruction = _constructions.First();
			_detailsHover.Init(_uiBuildMenu, CurrentConstruction);

			if (_constructions.Count > 1)
			{
				// Iterates a copy, because removing from the list being enumerated would throw.
				// _constructions is the caller's list, so these removals change that list too.
				var copyConstructions = _constructions.ToList();

				foreach (var construction in copyConstructions)
				{
					if (construction.UnlockByResearch != null && !_researchManager.IsResearchAvailable(construction.UnlockByResearch)) // Remove research locked objects from variants
					{
						_constructions.Remove(construction);
					}
				}

				// The selection moves to the first variant left, unless none is.
				CurrentConstruction = _constructions.FirstOrDefault() ?? CurrentConstruction;
			}

			// Example: variants [A without research, B research-locked] become [A]. A is then
			// removed, so no switcher is built and A stays selected. A single variant that needs
			// research is kept and gets one switcher.
			if (_constructions.Count == 1 && CurrentConstruction.UnlockByResearch == null)
			{
				_constructions.Remove(CurrentConstruction); // Remove it's just a switcher parent
			}

			UpdateButton();

			_graphData.GlobalStuffStorage[_graphData.CurrentLocation.ID].ObserveReplace().Subscribe(x =>
			{
				UpdateButton();
			}).AddTo(_globalStuffChangeObsrv);

			// Builds one switcher per variant left, each told to call back this button.
			_switcherButtons = CollectionInstantiate.Update(_switcherParent, _constructions, (UIBuildMenuButtonSwitcherButton view, ConstructionData model) =>
			{
			   view.Init(this, model);
			}).ToList();

			UpdateSwitcherColors();

			return this;
		}

		private void OnDisable()
		{
			_globalStuffChangeObsrv?.Clear();
		}

		private void HideButton(bool isHide)
		{
			_button.interactable = !isHide;
			_visualRoot.SetActive(!isHide);
		}

		/// <summary>
		/// Called by a switcher. UpdateSwitcherColors also re-points the hover, so details follow
		/// the new selection.
		/// </summary>
		public void OnSwitcherClick(ConstructionData construction)
		{
			CurrentConstruction = construction;
			UpdateSwitcherColors();
			UpdateButton();
		}

		private void UpdateSwitcherColors()
		{
			foreach (var button in _switcherButtons)
			{
				button.SelectSwitcher(CurrentConstruction);
			}

			_detailsHover.Init(_uiBuildMenu, CurrentConstruction);
		}

		public void OnClick()
		{
			_uiManager.CloseWindow(WindowType.BuildMenu);
			GraphManager.Instance().SpawnNode(CurrentConstruction);
		}

		/// <summary>
		/// The entry is available only when every cost is covered by the current location's
		/// storage, the quest (if any) is complete and the research (if any) is complete. Research
		/// here uses IsResearchComplete rather than the IsResearchAvailable check in Init. This
		/// sets interactable after HideButton did, so availability decides whether clicks work.
		/// </summary>
		private void UpdateButton()
		{
			_localize.Term = CurrentConstruction.LocTerm();

			var lockedByResearch = CurrentConstruction.UnlockByResearch != null && !_researchManager.IsResearchComplete(CurrentConstruction.UnlockByResearch);

			var unlockedByQuest = CurrentConstruction.UnlockByQuest == null || (CurrentConstruction.UnlockByQuest != null && CurrentConstruction.UnlockByQuest.IsComplete);

			var isAvailable = CurrentConstruction.CostList.All(cost => _graphData.IsGlobalStuffEnough(_graphData.CurrentLocation, cost)) && unlockedByQuest && lockedByResearch == false;

			_titleText.color = isAvailable ? ColorHelper.LightUIColor : ColorHelper.ObjectiveColor;
			_bodyImage.sprite = isAvailable ? _normalBodySprite : _needResearchBodySprite;
			_bodyImage.color = isAvailable ? CurrentConstruction.BodyColor : ColorHelper.ObjectiveColor;
			_button.interactable = isAvailable;
		}
	}
}
