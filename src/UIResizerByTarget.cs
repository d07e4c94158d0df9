/*
 * Sets the target's height to the source's height and asks the listed layouts to rebuild. It runs
 * on enable and whenever this object's rect changes size.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIResizerByTarget : MonoBehaviour
{
    [SerializeField] private RectTransform _srcTransform;
    [SerializeField] private RectTransform _targetTransform;
    [SerializeField] private List<RectTransform> _needUpdateTransforms = new List<RectTransform>();
    
    void OnEnable()
    {
        UpdateRect();
    }
     
    void OnRectTransformDimensionsChange()
    {
        UpdateRect();
    }
    
    private void UpdateRect()
    {
        _targetTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, _srcTransform.sizeDelta.y);
        foreach (var needUpdateTransform in _needUpdateTransforms)
        {
            // The rebuild is only marked here and runs in the next layout pass, so the listed
            // layouts take in the new height.
            LayoutRebuilder.MarkLayoutForRebuild(needUpdateTransform);
        }
    }
}
