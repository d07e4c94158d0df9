/*
 * Gives each visible node its own stencil ID, so its status sprites, efficiency sprites and
 * efficiency text are masked only by that node's own mask renderer. IDs come from a pool shared by
 * all instances. A node takes one when its renderer becomes visible and returns it when the
 * renderer becomes invisible.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

public class NodeStencilHandler : MonoBehaviour
{
    [SerializeField]
    private SpriteRenderer _productionStatusMaskRenderer;

    [SerializeField]
    private SpriteRenderer _noResourcesProductionStatus;

    [SerializeField]
    private SpriteRenderer _noMaintenanceProductionStatus;

    [SerializeField]
    private SpriteRenderer _pauseProductionStatus;

    [Space]
    [SerializeField]
    private List<SpriteRenderer> _efficiency;

    [SerializeField]
    private TextMeshPro _efficiencyText; 

    /// <summary>
    /// Static pool holding IDs 3 through 252, since Range(3, 250) yields 250 values starting at 3.
    /// Returned IDs are appended at the end, so the lowest free ID is not always the next one
    /// handed out.
    /// </summary>
    private static readonly List<int> _freeStencilIndices = Enumerable.Range(3, 250).ToList();

    private bool _isEnableEfficiencyHandle;
    private int _currentStencilIndex;

    public void Init(bool isEnableEfficiencyHandle)
    {
        _isEnableEfficiencyHandle = isEnableEfficiencyHandle;
    }

    private void OnBecameVisible()
    {
        // With the pool empty, no ID is taken and the materials keep their current values.
        if (_freeStencilIndices.Count == 0)
        {
            return;
        }

        _currentStencilIndex = _freeStencilIndices.First();
        _productionStatusMaskRenderer.material.SetInt("_StencilID", _currentStencilIndex);

        _noResourcesProductionStatus.material.SetInt("_StencilID", _currentStencilIndex);
        _noMaintenanceProductionStatus.material.SetInt("_StencilID", _currentStencilIndex);
        _pauseProductionStatus.material.SetInt("_StencilID", _currentStencilIndex);

        // Efficiency parts get the stencil only when Init enabled them; the text material uses the
        // float property _Stencil instead of _StencilID.
        if (_isEnableEfficiencyHandle)
        {
            foreach (var efficiency in _efficiency)
            {
                efficiency.material.SetInt("_StencilID", _currentStencilIndex);
            }

            _efficiencyText.material.SetFloat("_Stencil", _currentStencilIndex);
        }

        // Removing the ID keeps it from being handed to another node while this one is visible.
        _freeStencilIndices.Remove(_currentStencilIndex);
    }

    private void OnBecameInvisible()
    {
        // Zero means no ID is held; the pool never hands out 0, so nothing is returned for it.
        if(_currentStencilIndex != 0)
        {
            _freeStencilIndices.Add(_currentStencilIndex);
            _currentStencilIndex = 0;
        }
    }
}
