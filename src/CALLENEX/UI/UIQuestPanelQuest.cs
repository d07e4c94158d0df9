/*
 * Shows one quest arc's progress in the HUD. Quests started on the arc are queued and shown one at
 * a time, each with its name, description, location and visible objectives. When the shown quest
 * completes, the tracker moves to the next queued quest, or disposes itself once the arc is
 * complete. Arc events drive all of this after Init subscribes to them, and Dispose unsubscribes.
 * A persisted per-arc bool in EnvConfig chooses between the full and short view. Showing runs
 * through coroutines, so the canvas stays transparent until the layout has had a frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using I2.Loc;
using CALLENEX.Data;
using CALLENEX.Graph;
using CALLENEX.Quests;
using Tokyo;
using Tokyo.Command;
using UnityEngine;
using UnityEngine.UI;

namespace CALLENEX.UI
{
    public class UIQuestPanelQuest : MonoBehaviour
    {
        [SerializeField]
        private GraphData _graphData;

        [Space]
        [SerializeField]
        private UIAnimation _fullAnim;

        [SerializeField]
        private UIAnimation _shortAnim;

        [SerializeField]
        private CanvasGroup _canvasGroup;

        [Space]
        [SerializeField]
        private Localize _questNameLoc;

        [SerializeField]
        private Localize _descriptionTextLoc;

        [SerializeField]
        private Transform _questObjectivesContainer;

        [Space]
        [SerializeField]
        private GameObject _locationObj;

        [SerializeField]
        private Localize _locationLocalize;

        [SerializeField]
        private List<GameObject> _maxiObjects = new List<GameObject>();

        [Header("Maximize/Minimize")]
        [SerializeField]
        private Image _shortIcon;

        [SerializeField]
        private GameObject _miniObject;

        /// <summary>
        /// Views for the visible objectives of the shown quest, in VisibleObjectives order, so
        /// OnQuestUpdated can match them by index.
        /// </summary>
        private List<UIQuestPanelQuestObjective> _questPanelObjectives = new List<UIQuestPanelQuestObjective>();

        private QuestsArcDataSO _questsArc;
        private QuestDataSO _activeQuest;
        /// <summary>
        /// Quests started but not yet shown. ShowQuestPanel dequeues from the front, and
        /// OnQuestComplete drops entries that completed before being shown.
        /// </summary>
        private Queue<QuestDataSO> _questsQueue = new Queue<QuestDataSO>();
        /// <summary>
        /// Location of the first located objective in a shown quest. It is left unchanged when a
        /// later quest has no located objective.
        /// </summary>
        private LocationData _targetLocationObject;

        /// <summary>
        /// Full view is the default. It is false only when the arc's uppercased key exists and
        /// stores true.
        /// </summary>
        private bool isFullViewActive
        {
            get
            {
                string key = EnvConfig.QUEST_PANEL_VIEW_IS_SHORT_PREFIX + _questsArc.ID.ToUpper();
                return !EnvConfig.HasPP(key) || !EnvConfig.GetPPBool(key);
            }
        }

        public void Init(QuestsArcDataSO questsArc)
        {
            _questsArc = questsArc;
            // A tracker reused for a new game starts with no quest shown or queued.
            _activeQuest = null;
            _questsQueue.Clear();

            gameObject.name = _questsArc.ID;
            // The tracker stays hidden until the arc starts a quest.
            gameObject.SetActive(false);

            _shortIcon.sprite = _questsArc.Icon;

            _questsArc.OnQuestStarted += OnQuestStarted;
            _questsArc.OnQuestUpdated += OnQuestUpdated;
            _questsArc.OnQuestComplete += OnQuestComplete;

            SetMaxiObjects(isFullViewActive);
        }

        public void Dispose()
        {
            gameObject.SetActive(false);
            _questsArc.OnQuestStarted -= OnQuestStarted;
            _questsArc.OnQuestUpdated -= OnQuestUpdated;
            _questsArc.OnQuestComplete -= OnQuestComplete;
        }

        #region Common quests events

        private void OnQuestStarted(QuestDataSO quest)
        {
            _questsQueue.Enqueue(quest);

            if (!gameObject.activeInHierarchy)
            {
                gameObject.SetActive(true);
            }

            // The queue is shown only when nothing is shown yet, the shown quest is this same
            // quest, or the shown quest is already complete. Otherwise the new quest waits in the
            // queue.
            if (_activeQuest == null || _activeQuest == quest || _activeQuest.IsComplete)
            {
                ShowQuestPanel();
            }
        }

        private void OnQuestUpdated(QuestDataSO quest)
        {
            // Updates for any quest other than the shown one are ignored. A queued quest gets
            // fresh views when it is shown.
            if (_activeQuest != quest) return;

            // Hidden objectives get no view, so the views line up with the visible objectives.
            var objectives = VisibleObjectives(quest).ToList();
            for (int i = 0; i < objectives.Count; i++)
            {
                // The bound check skips objectives that have no matching view instead of indexing
                // past the list.
                if (_questPanelObjectives.Count > i)
                {
                    _questPanelObjectives[i].UpdateObjective(objectives[i]);
                }
            }
        }

        private void OnQuestComplete(QuestDataSO quest)
        {
            // A quest that completes while still queued is removed, keeping the order of the rest.
            // The shown panel and icon color are left untouched.
            if (_questsQueue.Contains(quest))
            {
                _questsQueue = new Queue<QuestDataSO>(_questsQueue.Where(x => x != quest));
                return;
            }
            else if (!_questsArc.IsComplete)
            {
                // The shown quest finished. Hide the full view, then show the next queued quest,
                // or dispose the tracker if the whole arc is complete.
                _fullAnim.Hide(false, delegate { ShowQuestPanel(); });
            }
            else
            {
                _fullAnim.Hide(false, delegate { Dispose(); });
            }
            // The icon is set to the positive color at once, without waiting for the hide.
            // OnMinimizeClick sets it back to light.
            _shortIcon.color = ColorHelper.PositiveUIColor;
        }

        #endregion

        /// <summary>
        /// Shared by ShowQuestPanel and OnQuestUpdated, so both walk the same objectives in the
        /// same order.
        /// </summary>
        private static IEnumerable<QuestObjectivesData> VisibleObjectives(QuestDataSO quest) =>
            quest.Objectives.Where(i => i.TargetEvent.EventType != QuestEventType.HiddenObjective);

        private void ShowQuestPanel()
        {
            // With an empty queue, the current quest and its views stay as they are.
            if (_questsQueue.Count == 0) return;

            QuestDataSO quest = _questsQueue.Dequeue();
            _activeQuest = quest;

            gameObject.name = quest.ID;
            _questNameLoc.Term = _activeQuest.NameTerm;
            _descriptionTextLoc.Term = _activeQuest.DescriptionTerm;

            SetLocationSection();

            // The graph's objective entities for this quest are fetched once, then searched per
            // objective by GetObjectiveTarget.
            List<BaseObjectiveEntity> objectivesEntities = _graphData.GetObjectivesObjectsByQuest(_activeQuest);

            _questPanelObjectives = CollectionInstantiate
            .Update(_questObjectivesContainer, VisibleObjectives(_activeQuest), delegate (UIQuestPanelQuestObjective view, QuestObjectivesData model)
            {
                view.Init(model, GetObjectiveTarget(model, objectivesEntities));
            }).ToList();

            // The show animation runs on the UIManager's coroutine runner. If the locator returns
            // no UIManager, it is not started.
            ServiceLocator.Current.Get<UIManager>()?.StartCoroutine(DelayedShowAnimation());
        }

        /// <summary>
        /// Returns whether an objective has a map point, and that point. On fixed maps, Build and
        /// MoveConstruction use the node objective whose config ID equals the first event ID. On
        /// any map, ConnectConstructions uses the link whose two end IDs are both listed. The
        /// move-to-mission UI event uses the gameplay node for its location. Anything else,
        /// including a Build with no matching node, gives (false, zero).
        /// </summary>
        private (bool, Vector2) GetObjectiveTarget(QuestObjectivesData objective, List<BaseObjectiveEntity> objectivesEntities)
        {
            if (_graphData.IsRandomMap == false)
            {
                switch (objective.TargetEvent.EventType)
                {
                    case QuestEventType.Build:
                    case QuestEventType.MoveConstruction:
                        string constructionID = objective.TargetEvent.EventID.First();
                        NodeObjective targetObject = objectivesEntities.OfType<NodeObjective>().FirstOrDefault(i => i.NodeConfig.ID == constructionID);

                        if (targetObject != null)
                        {
                            return (true, targetObject.GetCenter());
                        }
                        break;
                }
            }

            if (objective.TargetEvent.EventType == QuestEventType.ConnectConstructions)
            {
                // Only membership of both end IDs is checked, so a link matches in either
                // direction.
                LinkObjective targetLink = objectivesEntities.OfType<LinkObjective>().FirstOrDefault(i =>
                    i != null &&
                    i.LeftNodeConfig != null &&
                    i.RightNodeConfig != null &&
                    objective.TargetEvent.EventID.Contains(i.LeftNodeConfig.ID) &&
                    objective.TargetEvent.EventID.Contains(i.RightNodeConfig.ID));

                if (targetLink != null)
                {
                    return (true, targetLink.GetCenter());
                }
            }

            if (objective.TargetEvent.EventType == QuestEventType.UI && objective.TargetEvent.EventID.First() == "questuieventtype.movetomissionclick")
            {
                BaseConstruction missionMoveToTarget = MBSingleton<GraphManager>.Instance().GetGameplayMoveToLocationNode(objective.TargetEvent.Location);
                if (missionMoveToTarget != null)
                {
                    return (true, missionMoveToTarget.BaseNode.Center);
                }
            }

            return (false, Vector2.zero);
        }

        private IEnumerator DelayedShowAnimation()
        {
            // Alpha is zeroed for a frame while the chosen animation starts.
            // DelayedEnableCanvasAlpha then restores it one frame later.
            _canvasGroup.alpha = 0;
            yield return new WaitForEndOfFrame();

            if (isFullViewActive)
            {
                _fullAnim.Show();
            }
            else
            {
                _shortAnim.Show();
            }

            ServiceLocator.Current.Get<UIManager>()?.StartCoroutine(DelayedEnableCanvasAlpha());
        }

        private IEnumerator DelayedEnableCanvasAlpha()
        {
            yield return new WaitForEndOfFrame();
            _canvasGroup.alpha = 1;
        }

        private void SetLocationSection()
        {
            bool isSectionActive = false;
            // Only the first objective with a location is used: its term and target are taken and
            // the loop stops.
            foreach (QuestObjectivesData objective in _activeQuest.Objectives.Where(objective => objective.TargetEvent.Location != null))
            {
                isSectionActive = true;
                _locationLocalize.Term = objective.TargetEvent.Location.LocTerm();
                _targetLocationObject = objective.TargetEvent.Location;
                break;
            }

            // The location section shows only in full view, and only when some objective has a
            // location.
            _locationObj.SetActive(isSectionActive && isFullViewActive);
        }

        private void SetMaxiObjects(bool isMaxi)
        {
            _miniObject.SetActive(!isMaxi);

            foreach (GameObject maxiObj in _maxiObjects)
            {
                maxiObj.SetActive(isMaxi);
            }
        }

        public void OnMinimizeClick()
        {
            // Persists the short view for this arc, so later Init and show calls use it. The
            // objects are swapped only after the full view has finished hiding.
            EnvConfig.SetPPBool(EnvConfig.QUEST_PANEL_VIEW_IS_SHORT_PREFIX + _questsArc.ID.ToUpper(), true);

            _fullAnim.Hide(false, delegate
            {
                _shortIcon.color = ColorHelper.LightUIColor;
                SetMaxiObjects(false);
                StartCoroutine(DelayedShowAnimation());
            });
        }

        public void OnMaximizeClick()
        {
            // Persists the full view for this arc, then swaps to the full objects once the short
            // view has hidden.
            EnvConfig.SetPPBool(EnvConfig.QUEST_PANEL_VIEW_IS_SHORT_PREFIX + _questsArc.ID.ToUpper(), false);

            _shortAnim.Hide(false, delegate
            {
                SetMaxiObjects(true);
                StartCoroutine(DelayedShowAnimation());
            });
        }

        public void OnMissionChangeClick()
        {
            // Nothing happens when the graph's current location is already the target.
            if (_graphData.CurrentLocation == _targetLocationObject)
            {
                return;
            }

            new SwitchToMissionZoneWithFadeCommand(ServiceLocator.Current.Get<CameraManager>(), _targetLocationObject).Execute();
        }
    }
}
