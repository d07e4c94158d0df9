/*
 * One row for a stuff type, showing its localized name, its amount or amount/limit, an optional
 * capacity slider, and a balance indicator. The indicator's visibility, tier, direction and color
 * follow a delta. Both Init overloads reset the indicator and redraw the row, while UpdateCount
 * changes only the amount.
 */
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIStuffRow : MonoBehaviour
{
    public StuffType SType { get; private set; }

    /// <summary>
    /// Tier thresholds compared against the absolute delta: beyond 6 shows level 1, beyond 12 level
    /// 2, and beyond 28 level 3.
    /// </summary>
    private const int GLOBAL_STAT_UPDATE_THRESHOLD_1 = 6;
    private const int GLOBAL_STAT_UPDATE_THRESHOLD_2 = 12;
    private const int GLOBAL_STAT_UPDATE_THRESHOLD_3 = 28;

    [SerializeField]
    private TextMeshProUGUI _stuffText;

    [SerializeField]
    private Localize _stuffTextLocalized;

    [SerializeField]
    private TextMeshProUGUI _stuffCountText;

    [SerializeField]
    private Slider _capacitySlider;

    [Header("Stat")]
    [SerializeField]
    private GameObject _statParentObject;
    [SerializeField]
    private Image _statIcon;
    [SerializeField]
    private Sprite _statImageLevel1;
    [SerializeField]
    private Sprite _statImageLevel2;
    [SerializeField]
    private Sprite _statImageLevel3;

    private string _textTerm;
    private int _amount;
    private int _limit;
    private int _prevBalance;

    public void Init(CostElement costElement, int limit = 0)
    {
        SType = costElement.Stuff;
        _textTerm = SType.LocTerm();
        _amount = costElement.Amount;
        _limit = limit;

        ResetBalanceStatus();
        UpdateText(_textTerm);
        UpdateSlider(_amount);
    }

    public void Init(StuffType stuff, int amount, int limit = 0)
    {
        SType = stuff;
        _textTerm = SType.LocTerm();
        _amount = amount;
        _limit = limit;

        ResetBalanceStatus();
        UpdateText(_textTerm);
        UpdateSlider(_amount);
    }

    private void UpdateText(string term)
    {
        // A limit of 0 means no limit, so only the amount is shown. For example, amount 5 with
        // limit 20 shows 5/20.
        _stuffCountText.text = _limit == 0 ? _amount.ToString() : $"{_amount}/{_limit}";
        _stuffTextLocalized.Term = term;
    }

    private void UpdateSlider(int amount)
    {
        if (_capacitySlider != null)
        {
            // Fill is amount divided by limit, so 5 of 20 gives 0.25. With no limit the slider
            // sits at 0.
            _capacitySlider.value = _limit > 0 ? (float)amount / _limit : 0;
        }
    }

    public void UpdateCount(int amount)
    {
        _amount = amount;
        UpdateText(_textTerm);
        UpdateSlider(_amount);
    }

    public void SetColor(Color color)
    {
        _stuffText.color = color;

        if (_stuffCountText != null)
        {
            _stuffCountText.color = color;
        }
    }

    private void ResetBalanceStatus()
    {
        _stuffText.color = ColorHelper.LightUIColor;
        _statParentObject.SetActive(false);
    }

    public void SetBalanceStatus(int delta)
    {
        // The indicator appears only when the absolute delta is above 6. At exactly 6 it stays
        // hidden and the text stays light.
        _statParentObject.SetActive(Mathf.Abs(delta) > GLOBAL_STAT_UPDATE_THRESHOLD_1);

        Color color = delta > GLOBAL_STAT_UPDATE_THRESHOLD_1 ? ColorHelper.PositiveUIColor : delta < -GLOBAL_STAT_UPDATE_THRESHOLD_1 ? ColorHelper.NegativeUIColor : ColorHelper.LightUIColor;
        // Example: a delta of -15 has an absolute value above 12 but not above 28, so it gets the
        // level 2 sprite and the negative color.
        _statIcon.sprite = Mathf.Abs(delta) > GLOBAL_STAT_UPDATE_THRESHOLD_3 ? _statImageLevel3 : Mathf.Abs(delta) > GLOBAL_STAT_UPDATE_THRESHOLD_2 ? _statImageLevel2 : Mathf.Abs(delta) > GLOBAL_STAT_UPDATE_THRESHOLD_1 ? _statImageLevel1 : null;

        Vector3 scale = _statIcon.transform.localScale;
        // A y scale of -1 flips the icon to point down for deltas that are not positive.
        scale.y = delta > 0 ? 1 : -1;
        _statIcon.transform.localScale = scale;

        _statIcon.color = color;
        _stuffText.color = color;
    }
}
