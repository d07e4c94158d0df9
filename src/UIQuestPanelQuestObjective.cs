/*
 * Shows one quest objective row with a localized description, a progress counter, and colours that
 * change when the objective completes. Init stores whether the objective has a locatable target
 * and its position, and shows the find button only when one exists. UpdateObjective refreshes only
 * the style and the counter. A click on find resolves the location that contains the target
 * position and queues a camera move there. When that location is not the current one, a fade zone
 * switch is queued first.
 */
using System;
using I2.Loc;
using CALLENEX.Quests;
using TMPro;
using UnityEngine;
using Tokyo;
using Tokyo.Command;

public class UIQuestPanelQuestObjective : MonoBehaviour
{
    #region PRIVATE_PROPERTIES

    [SerializeField] private Localize _descriptionLoc;
    [SerializeField] private LocalizationParamsManager _descriptionLocParamsManager;
    [SerializeField] private TextMeshProUGUI _description;
    [SerializeField] private TextMeshProUGUI _count;
    [SerializeField] private GameObject _findObjectiveButton;

    [SerializeField] private Color _defaultColor;
    [SerializeField] private Color _completeColor;

    /// <summary>
    /// Item1 says whether a target exists; Item2 is its position, used both to look up the location
    /// and as the camera target.
    /// </summary>
    private (bool, Vector2) _targetObjectiveData;
    #endregion

    #region PUBLIC_METHODS

    public void Init(QuestObjectivesData objective, (bool, Vector2) targetObjectiveData)
    {
        _targetObjectiveData = targetObjectiveData;
        _findObjectiveButton.SetActive(_targetObjectiveData.Item1);
        UpdateStyle(objective.IsComplete);
        // LocTerm also fills the construction parameters of the term on the params manager.
        _descriptionLoc.Term = objective.TargetEvent.LocTerm(_descriptionLocParamsManager);
        // Progress appears as amount over target, e.g. 3/5.
        _count.text = $"{objective.Amount}/{objective.TargetAmount}";
    }

    public void UpdateObjective(QuestObjectivesData objective)
    {
        UpdateStyle(objective.IsComplete);
        _count.text = $"{objective.Amount}/{objective.TargetAmount}";
    }

    #endregion

    #region PRIVATE_METHODS

    private void UpdateStyle(bool isComplete)
    {
        _description.color = isComplete ? _completeColor : _defaultColor;
        // Overriding colour tags makes a completed description take the complete colour even where
        // the localized text carries its own colour tags.
        _description.overrideColorTags = isComplete;

        _count.color = isComplete ? _completeColor : _defaultColor;
    }
    
    private void ExecuteMoveCmd(LocationData targetLocation, Vector2 targetPos)
    {
        QueueCommand queueCommand = new QueueCommand();

        // The zone switch is queued only when the target lies in a different location from the
        // current one.
        if (targetLocation != DataManager.GraphData.CurrentLocation)
        {
            queueCommand.Add(new SwitchToMissionZoneWithFadeCommand(ServiceLocator.Current.Get<CameraManager>(), targetLocation));
        }

        // The graph lock and input block set here are released by the last two commands in the
        // same queue, after the camera lerp.
        queueCommand.Add(new SetGraphLockCommand(true));
        queueCommand.Add(new SetInputBlockCommand(true));
        queueCommand.Add(new LerpCameraCommand(targetPos, 0.75f, Tokyo.Math.EaseType.Quint, true));
        queueCommand.Add(new SetGraphLockCommand(false));
        queueCommand.Add(new SetInputBlockCommand(false));
        queueCommand.Execute();
    }

    #endregion
    
    public void OnFindClick()
    {
        // Returns early when no target exists, even though the button is hidden in that case.
        if (!_targetObjectiveData.Item1)
        {
            return;
        }

        var targetLocation = MBSingleton<GraphManager>.Instance().GetLocationByPosition(_targetObjectiveData.Item2);

        // A position outside every location logs an error and moves nothing.
        if (targetLocation == null)
        {
            Debug.LogError("[CALLENEX] Objective object placed outside locations");
            return;
        }
        
        ExecuteMoveCmd(targetLocation, _targetObjectiveData.Item2);
    }
}
