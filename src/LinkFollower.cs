/*
 * Moves a marker along a Dreamteck spline and reports its movement to listeners. Init stores the
 * research data and parks the follower hidden at the start. StartFollower shows it and restarts it
 * from percent 0, and while following is on, Update reports each new position. OnEnable forwards
 * trigger enter and exit on the follower's collider, and reaching the spline end, through the
 * public Action fields; OnDisable drops those hooks. Speed is the base speed (normal or water)
 * plus the summed values of completed research modifiers, and it is recomputed whenever either
 * part changes.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using Dreamteck.Splines;
using I2.Loc;
using CALLENEX.Graph;
using CALLENEX.Research;
using TMPro;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;

public class LinkFollower : MonoBehaviour
{
    /// <summary>
    /// Seconds the follower stays halted in DelayedContinueFollower before it moves again.
    /// </summary>
    private const float FOLLOWER_BUMP_DELAY = 1.5f;
    private const float FOLLOWER_BASE_SPEED = 1.0f;
    private const float FOLLOWER_WATER_BASE_SPEED = 0.25f;

    /// <summary>
    /// All four callbacks are invoked with null-conditional calls, so any of them may be left
    /// unassigned.
    /// </summary>
    public Action OnPathDone;
    public Action<Collider2D> OnTriggerEnter;
    public Action<Collider2D> OnTriggerExit;
    public Action<Vector3> OnChangePosition;

    [SerializeField]
    protected SplineFollower _follower;

    [Space]
    [SerializeField]
    private Collider2D _followerCollider;

    [SerializeField]
    private Rigidbody2D _followerRigidbody;

    [Space]
    [SerializeField]
    private Localize _followerTextLocalized;

    [SerializeField]
    private TextMeshPro _followerText;

    [SerializeField]
    private TextAlongSpline _followerTextAlongSpline;

    [SerializeField]
    private SpriteRenderer _followerSR;

    [Space]
    [SerializeField]
    private Sprite _commonSprite;

    [SerializeField]
    private Sprite _waterSprite;

    [SerializeField]
    private Sprite _trainSprite;

    /// <summary>
    /// Holds the two trigger subscriptions made in OnEnable; Clear in OnDisable disposes them but
    /// keeps the container usable for the next OnEnable.
    /// </summary>
    private CompositeDisposable _triggerObsrv = new();

    private float _baseSpeed = FOLLOWER_BASE_SPEED;
    private bool _isInsideWater;

    private ResearchManager _researchManager;
    private List<ResearchConfigSO> _researchSpeedModifiers;
    /// <summary>
    /// Sum of Value over completed research modifiers; it stays 0 until UpdateSpeedModifiers runs.
    /// </summary>
    private float _speedModifiers;
    
    [field: SerializeField]
    public TextAlongSpline TextAlongSpline { get; private set; }

    public Vector3 Position => _follower.transform.position;
    public bool Follow => _follower.follow;

    public void Init(ResearchManager researchManager, List<ResearchConfigSO> researchSpeedModifiers)
    {
        _researchManager = researchManager;
        _researchSpeedModifiers = researchSpeedModifiers;
        // The follower starts hidden and stopped at percent 0 until StartFollower is called.
        AbortFollower();
    }

    private void OnEnable()
    {
        _follower.onEndReached += OnEndReached;

        _followerCollider.OnTriggerEnter2DAsObservable()
            .Subscribe(coll => OnTriggerEnter?.Invoke(coll))
            .AddTo(_triggerObsrv);

        _followerCollider.OnTriggerExit2DAsObservable()
            .Subscribe(coll => OnTriggerExit?.Invoke(coll))
            .AddTo(_triggerObsrv);
    }

    private void OnDisable()
    {
        _triggerObsrv?.Clear();
        _follower.onEndReached -= OnEndReached;
    }

    private void OnEndReached(double progress)
    {
        OnPathDone?.Invoke();
    }

    public void SetFollowerSprite(LinkBehaviourType linkBehaviourType)
    {
        _followerSR.sprite = linkBehaviourType switch
        {
            LinkBehaviourType.Water => _waterSprite,
            LinkBehaviourType.Train => _trainSprite,
            _ => _commonSprite
        };
    }

    public void StartFollower()
    {
        SetActive(true);

        // Rewinds to the spline start, then rebuilds right away instead of waiting for the
        // follower's next update.
        _follower.SetPercent(0);
        _follower.RebuildImmediate();
    }

    private void Update()
    {
        if (_follower.follow)
        {
            // The sprite copies the rotation computed by the text-along-spline component, so both
            // face the same way.
            _followerSR.transform.rotation = _followerTextAlongSpline.GetLatestRotation();
            OnChangePosition?.Invoke(_follower.transform.position);
        }
    }

    public void AbortFollower()
    {
        SetActive(false);
        _follower.SetPercent(0);
    }

    public float GetPercent()
    {
        return (float)_follower.GetPercent();
    }

    public void SetPercent(float percent)
    {
        _follower.SetPercent(percent);
    }

    public void SetTerm(string stuffTerm)
    {
        _followerTextLocalized.Term = stuffTerm;
    }

    private void SetActive(bool isActive)
    {
        // Hiding uses alpha 0 rather than deactivating the GameObject. Physics simulation is
        // switched off along with it, so a hidden follower's collider takes no part in trigger
        // contacts.
        _follower.follow = isActive;
        _followerRigidbody.simulated = isActive;
        TextAlongSpline.enabled = isActive;

        var newColor = _followerSR.color;
        newColor.a = isActive ? 1 : 0;
        _followerSR.color = newColor;
        // The text gets the sprite's whole color, not only its alpha, so its tint follows the
        // sprite.
        _followerText.color = newColor;
    }

    /// <summary>
    /// Must be started as a coroutine. It pauses movement for FOLLOWER_BUMP_DELAY seconds of scaled
    /// time, then sets follow back on.
    /// </summary>
    public IEnumerator DelayedContinueFollower()
    {
        _follower.follow = false;
        yield return new WaitForSeconds(FOLLOWER_BUMP_DELAY);
        _follower.follow = true;
    }

    public void UpdateBaseSpeed(float baseSpeed)
    {
        _baseSpeed = baseSpeed;
        _follower.followSpeed = _baseSpeed + _speedModifiers;
    }

    public void UpdateSpeedModifiers()
    {
        // Example: two completed modifiers with values 0.5 and 0.25 give 0.75, so on land the
        // speed becomes 1.0 + 0.75 = 1.75, and in water it becomes 0.25 + 0.75 = 1.0.
        _speedModifiers = _researchSpeedModifiers.Where(i => _researchManager.IsResearchComplete(i)).Sum(t => t.Value);
        _follower.followSpeed = _baseSpeed + _speedModifiers;
    }

    public void SetWaterStatus(bool isInsideWater)
    {
        // Returning early when nothing changed keeps repeated calls from resetting the sprite and
        // speed.
        if (_isInsideWater == isInsideWater)
        {
            return;
        }

        _isInsideWater = isInsideWater;

        // Leaving water always switches to the common sprite, whatever sprite SetFollowerSprite
        // set earlier.
        SetFollowerSprite(_isInsideWater ? LinkBehaviourType.Water : LinkBehaviourType.Common);
        UpdateBaseSpeed(_isInsideWater ? FOLLOWER_WATER_BASE_SPEED : FOLLOWER_BASE_SPEED);
    }
}
