/*
 * A tab strip that builds one element per BaseDataSO, tracks the selected one and slides a
 * selector RectTransform under it. Init selects the requested tab if it is in the list, otherwise
 * the first, and fires OnTabChange. A click on a different element fires it again and animates the
 * selector. After Init and on each enable, the selector is placed one frame later, so it reads
 * element positions only after they have had a frame to lay out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tokyo;
using Tokyo.Command;
using UnityEngine;

namespace CALLENEX.UI
{
    public class UISliderTabs : MonoBehaviour
    {
        public System.Action<BaseDataSO> OnTabChange;

        public bool IsInit { get; private set; }

        [SerializeField]
        private RectTransform _selector;

        [SerializeField]
        private Transform _elementsContainer;

        private List<UISliderTabsElement> _elements = new();

        private BaseDataSO _selectedElement;
        private TokyoLerp _selectorMoveAnimation;

        public void Init(List<BaseDataSO> tabs, BaseDataSO selectedBaseData = null, Func<BaseDataSO, string> localizationCallback = null)
        {
            // An empty list returns early, leaving the previous elements, selection and IsInit
            // unchanged.
            if (tabs.Count is 0)
            {
                return;
            }

            _selectedElement = null;
            _elements = CollectionInstantiate.Update(_elementsContainer, tabs, delegate (UISliderTabsElement view, BaseDataSO model)
            {
                view.Init(this, model, localizationCallback);
            }).ToList();

            // The requested tab is used only when it is non-null and in the list. Otherwise the
            // first built element's data is selected.
            BaseDataSO newTab = selectedBaseData != null && tabs.Contains(selectedBaseData) ? selectedBaseData : _elements.First().BaseData;
            _selectedElement = newTab;
            DelayedSetSelector(_selectedElement);
            IsInit = true;

            // OnTabChange fires for the initial selection too, not only for clicks.
            OnTabChange?.Invoke(newTab);
        }

        public void Dispose()
        {
            _selectorMoveAnimation?.Stop();
            IsInit = false;
            // Clearing OnTabChange drops every subscriber, so none are called after a later Init
            // unless they subscribe again.
            OnTabChange = null;
        }

        private void OnEnable()
        {
            // Re-placing the selector on enable restores it after the object was inactive. With no
            // selection it does nothing.
            DelayedSetSelector(_selectedElement);
        }

        public UISliderTabsElement GetElementByIndex(int idx)
        {
            if (idx < 0 || _elements.Count <= idx)
            {
                return null;
            }

            return _elements[idx];
        }

        private void DelayedSetSelector(BaseDataSO selectedBaseData)
        {
            if (selectedBaseData == null) return;
            var q = new QueueCommand();
            q.Add(new WaitNextFrameCommand());
            q.AddCompleteHandler(delegate
            {
                // After one frame the selector copies the first element's size, then jumps without
                // animation to the selected element.
                _selector.sizeDelta = _elements[0].gameObject.GetComponent<RectTransform>().sizeDelta;
                SetSelectorTo(selectedBaseData, true);
            });
            q.Execute();
        }

        private void OnDisable()
        {
            _selectorMoveAnimation?.Stop();
        }

        public void ClickElement(GameObject go, BaseDataSO baseData, bool isInstant = false)
        {
            // Clicking the tab that is already selected does nothing, so OnTabChange fires only on
            // real changes.
            if (_selectedElement == baseData)
            {
                return;
            }

            // Listeners are called before the selector moves and before _selectedElement changes.
            OnTabChange?.Invoke(baseData);
            SetSelectorTo(go, isInstant);
            _selectedElement = baseData;
        }

        /// <summary>
        /// Selects a tab from code without raising OnTabChange, unlike ClickElement.
        /// </summary>
        public void SetSelectorTo(BaseDataSO elem, bool isInstant = false)
        {
            SetSelectorTo(_elements.Find((UISliderTabsElement i) => i.BaseData == elem).gameObject, isInstant);
            _selectedElement = elem;
        }

        private void SetSelectorTo(GameObject go, bool isInstant = false)
        {
            if (isInstant)
            {
                _selector.transform.position = go.transform.position;
                return;
            }

            SelectorMoveAnimation(go.transform.position);
        }

        private void SelectorMoveAnimation(Vector3 targetPosition)
        {
            Vector3 startPosition = _selector.transform.position;

            _selectorMoveAnimation?.Stop();

            // Each move restarts a 0.35 s ease from the selector's current position, so a click
            // during a slide continues from where the selector is.
            _selectorMoveAnimation = new TokyoLerp(.35f, Tokyo.Math.EaseType.easeInOutExpo, UpdateType.DeltaTime);
            _selectorMoveAnimation.OnLerpUpdate += delegate (TokyoLerp lrp)
            {
                _selector.transform.position = Vector3.Lerp(startPosition, targetPosition, lrp.Value);
            };
        }
    }
}
