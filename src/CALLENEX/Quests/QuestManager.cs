/*
 * Tracks quest progress across all quest arcs. Game code reports events through SendEvent,
 * matching ones are kept as pending, and HandleActiveQuests feeds them into the objectives of
 * active quests, completing quests and starting the next one in the arc or in arcs they unlock.
 * Objective amounts live on the quest data objects, so completing, restoring and resetting a quest
 * all work by writing those amounts. Starts, updates and completions are announced through this
 * manager's actions and the arc's own actions, and completions can unlock tiers and achievements.
 * ToSaveSchema and ApplySave persist completed arcs, pending events and active quest amounts, and
 * GetProgress estimates overall progress from a save.
 */
using System.Collections.Generic;
using System.Linq;
using CALLENEX.Services;

namespace CALLENEX.Quests
{
    /// <summary>
    /// Manager that track the quests progress.
    /// </summary>
    public class QuestManager : IMPTService
    {
        /// <summary>
        /// Set by SetQuestMode or ApplySave; when true, HandleActiveQuests auto-completes every
        /// active quest not flagged IsHardModeQuest, so only those quests need real events.
        /// </summary>
        public bool IsKeyEventsOnlyQuestMode {get; private set;}
        /// <summary>
        /// Invoked from MarkQuestStarted, MarkQuestUpdated and MarkQuestComplete, each after the
        /// arc's own matching action.
        /// </summary>
        public System.Action<QuestDataSO> OnQuestStarted;
        public System.Action<QuestDataSO> OnQuestUpdated;
        public System.Action<QuestDataSO> OnQuestComplete;

        
        /// <summary>
        /// Quests currently in progress, in start order; a quest is added when started and removed
        /// when completed, and only these quests' objectives receive pending events.
        /// </summary>
        private readonly List<QuestDataSO>    _activeQuests = new List<QuestDataSO>();
        /// <summary>
        /// Pending events that matched an objective of some incomplete quest; they wait here until
        /// HandleObjective consumes them, so an event can count toward a quest that starts later.
        /// </summary>
        private readonly List<QuestEvent>     _collectedQuestEvents = new List<QuestEvent>();
        /// <summary>
        /// False while Init starts the first quests, which keeps analytics from reporting those
        /// starts and completions.
        /// </summary>
        private bool                          _initCompleted;
        /// <summary>
        /// Set when progress worth persisting changes; HandleActiveQuests saves at the end of its
        /// pass and clears it.
        /// </summary>
        private bool                          _needToSave;
        private AnalyticsManager              _analyticsManager;
        private AchievementsManager           _achievementsManager;

        #region Manager methods
        /// <summary>
        /// Starts the first incomplete quest of each arc that has no unlock quest or whose unlock
        /// quest is already complete; quests whose objectives are already filled are passed over.
        /// </summary>
        public void Init(AnalyticsManager analyticsManager, AchievementsManager achievementsManager) {
            _analyticsManager   = analyticsManager;
            _achievementsManager = achievementsManager;

            foreach (QuestsArcDataSO questArc in DataManager.DataStorage.QuestArcs) {
                // An arc that a quest completed above has already started is skipped.
                if(!_activeQuests.Any(questArc.QuestsList.Contains) && (questArc.UnlockWithQuest == null || (questArc.UnlockWithQuest != null && questArc.UnlockWithQuest.IsComplete))) {
                    StartFirstAvailableQuest(questArc);
                }
            }

            // Only from here on do quest starts and completions reach analytics.
            _initCompleted = true;
        }
        /// <summary>
        /// Zeroes every objective of every quest as well, because the amounts are kept on the quest
        /// data rather than in this manager.
        /// </summary>
        public void Dispose() {
            _activeQuests.Clear();
            _collectedQuestEvents.Clear();

            foreach (QuestsArcDataSO questArc in DataManager.DataStorage.QuestArcs) {
                foreach (QuestDataSO quest in questArc.QuestsList) {
                    ResetAllObjectives(quest);
                }
            }
        }
        #endregion

        /// <summary>
        /// Stores the mode and passes it to the graph data so both agree; ApplySave does the same
        /// when loading.
        /// </summary>
        public void SetQuestMode(bool isHardMode) {
            IsKeyEventsOnlyQuestMode = isHardMode;
            DataManager.GraphData.SetQuestMode(IsKeyEventsOnlyQuestMode);
        }



        /// <summary>
        /// Enable to start first available quest in target arc
        /// </summary>
        /// <param name="questsArc"></param>
        private void StartFirstAvailableQuest(QuestsArcDataSO questsArc) {
            // Quests are tried in list order; if all are complete nothing starts.
            QuestDataSO firstQuest = questsArc.QuestsList.FirstOrDefault(i => i.IsComplete == false);

            if(firstQuest != null) {
                StartQuest(firstQuest);
            }
        }

        private void MarkQuestStarted(QuestDataSO quest) {
            _activeQuests.Add(quest);
            // GetArcByQuest returns null for a quest in no arc, so every quest passed here must
            // belong to an arc.
            GetArcByQuest(quest).StartQuest(quest);
            OnQuestStarted?.Invoke(quest);

            if (_initCompleted) {
                _analyticsManager.StartQuest(quest.ID);
            }
        }
        private void MarkQuestUpdated(QuestDataSO quest) {
           GetArcByQuest(quest).UpdateQuest(quest);
           OnQuestUpdated?.Invoke(quest);
        }
        private void MarkQuestComplete(QuestDataSO quest) {
            _activeQuests.Remove(quest);
            GetArcByQuest(quest).CompleteQuest(quest);
            OnQuestComplete?.Invoke(quest);
            DataManager.UnlockTierIfPossible(quest);
            
            // Every arc whose unlock quest is this one starts its first incomplete quest now, and
            // the change is marked for saving.
            List<QuestsArcDataSO> questsToUnlock = DataManager.DataStorage.QuestArcs.FindAll(i => i.UnlockWithQuest == quest);
            foreach(QuestsArcDataSO questArcData in questsToUnlock) {
                StartFirstAvailableQuest(questArcData);
                _needToSave = true;
            }

            if (_initCompleted) {
                _analyticsManager.CompleteQuest(quest.ID);
            }

            // Unlock achievement optionaly
            if (quest.UnlocksAchievement != null) {
                _achievementsManager.UnlockAchievements(quest.UnlocksAchievement);
            }
        }

        /// <summary>
        /// Starting a quest immediately runs HandleActiveQuests, so already pending events can
        /// complete it, which may in turn start further quests through recursion.
        /// </summary>
        private void StartQuest(QuestDataSO quest) {
            MarkQuestStarted(quest);
            HandleActiveQuests();
        }

        /// <summary>
        /// Walks the arc from its start and starts the first incomplete quest. Without available
        /// content, quests flagged IsLastQuest are never started here; with content, only the
        /// content's LastQuest may start among them, and the walk ends on reaching it if it is
        /// complete. E.g. arc [A, B, Last] with no content: after A completes, B starts; if B is
        /// also complete, Last is skipped and nothing starts.
        /// </summary>
        private void SwitchToNextQuest(QuestDataSO quest) {
            MarkQuestComplete(quest);
            QuestsArcDataSO arc = GetArcByQuest(quest);

            bool isContent = DataManager.DataStorage.AvailableContent != null;

            foreach (QuestDataSO q in arc.QuestsList) {
                if (isContent == false && q.IsLastQuest) {
                    continue;
                }
                else if (isContent) {
                    //on content we want last quest to be final one
                    if (DataManager.DataStorage.AvailableContent.LastQuest != q && q.IsLastQuest)
                    {
                        continue;
                    }

                    if (q.IsComplete && DataManager.DataStorage.AvailableContent.LastQuest == q) {
                        return;
                    }
                }

                if (!q.IsComplete) {
                    StartQuest(q);
                    return;
                }
            }
        }

        private QuestsArcDataSO GetArcByQuest(QuestDataSO quest) {
            return DataManager.DataStorage.QuestArcs.Find(i => i.QuestsList.Contains(quest));
        }


        /// <summary>
        /// Method to push quest event in stack
        /// </summary>
        /// <param name="questEventType">type of quest event</param>
        /// <param name="eventData">quest event data</param>
        /// <param name="location">optional. Location where event happened</param>
        public void SendEvent(QuestEventType questEventType, BaseDataSO eventData, LocationData location = null) {
            // Nothing is recorded while no quest is active, and HiddenObjective events are ignored
            // here.
            if (_activeQuests.Count == 0 || questEventType == QuestEventType.HiddenObjective) {
                return;
            }

            QuestEvent newQuestEvent = new QuestEvent(questEventType, new List<BaseDataSO> { eventData }, location);
            InternalSendEvent(newQuestEvent);
        }

        public void SendEvent(QuestEventType questEventType, List<BaseDataSO> events, LocationData location = null) {
            if (_activeQuests.Count == 0 || questEventType == QuestEventType.HiddenObjective) {
                return;
            }

            QuestEvent newQuestEvent = new QuestEvent(questEventType, events, location);
            InternalSendEvent(newQuestEvent);
        }

        /// <summary>
        /// Stores the event only if it matches an objective of some incomplete quest in any arc,
        /// active or not, then processes active quests; unmatched events are dropped.
        /// </summary>
        private void InternalSendEvent(QuestEvent questEvent) {
            bool eventIsCollected = false;

            foreach (QuestsArcDataSO questsArc in DataManager.DataStorage.QuestArcs) {
                foreach (QuestDataSO quest in questsArc.QuestsList.Where(i => i.IsComplete == false)) {
                    if (quest.Objectives.Any(i => CompareQuestEvents(i.TargetEvent, questEvent))) {
                        _collectedQuestEvents.Add(questEvent);
                        eventIsCollected = true;
                        break;
                    }
                }

                // The event is kept once, however many arcs have a matching quest.
                if (eventIsCollected) {
                    break;
                }
            }

            if (eventIsCollected) {
                HandleActiveQuests();
            }
        }

        private void HandleActiveQuests() {
            // Feeds pending events into every objective of every active quest; since
            // HandleObjective removes what it uses, an event matching several objectives counts
            // for the first one reached.
            foreach (QuestObjectivesData objective in _activeQuests.SelectMany(quest => quest.Objectives)) {
                HandleObjective(objective);
            }

            // Iterates a copy because completing a quest removes it from _activeQuests and
            // starting the next one adds to it; newly started quests are handled by the nested
            // call from StartQuest instead.
            foreach (QuestDataSO quest in _activeQuests.ToList()) {
                // A quest that a nested call, from a quest started below, has already completed is
                // no longer active and is skipped.
                if (!_activeQuests.Contains(quest)) {
                    continue;
                }

                // In key-events-only mode, quests without IsHardModeQuest complete as soon as they
                // are handled here.
                if(IsKeyEventsOnlyQuestMode && !quest.IsHardModeQuest) {
                    CompleteAllObjectives(quest);
                }

                MarkQuestUpdated(quest);

                if (quest.IsComplete) {
                    SwitchToNextQuest(quest);
                }
            }

            // Saves at most once per pass; a nested pass started by a quest switch may already
            // have saved and cleared the flag.
            if (_needToSave) {
                SaveManager.Save();
                _needToSave = false;
            }
        }

        /// <summary>
        /// Core method that determine if the event that collected should complete current objective
        /// </summary>
        /// <param name="questObjective"></param>
        private void HandleObjective(QuestObjectivesData questObjective) {
            if (questObjective.IsComplete) {
                return;
            }

            // On random maps, MoveConstruction objectives are filled outright without waiting for
            // events.
            if (DataManager.GraphData.IsRandomMap && questObjective.TargetEvent.EventType == QuestEventType.MoveConstruction) {
                questObjective.Amount = questObjective.TargetAmount;
                _needToSave = true;
            }

            // Each matching pending event is consumed and adds one; once the objective reports
            // complete the loop stops, so surplus events stay pending for other objectives. E.g.
            // two short of its target with five matches, two events are used and three remain.
            List<QuestEvent> matchingEvents = _collectedQuestEvents.FindAll(i => CompareQuestEvents(questObjective.TargetEvent, i));
            if (matchingEvents.Count == 0) {
                return;
            }

            foreach(QuestEvent e in matchingEvents)
            {
                _collectedQuestEvents.Remove(e);

                questObjective.Amount++;

                if (questObjective.IsComplete)
                {
                    _needToSave = true;
                    return;
                }
            }
        }

        /// <summary>
        /// First-priority method to check of events collecting. A lot of events types can be uitable for a quest type. This function should determine is this target event matches the quest.
        /// </summary>
        private bool CompareQuestEvents(QuestEvent targetEvent, QuestEvent questEvent) {
            if (targetEvent.EventType != questEvent.EventType) {
                return false;
            }

            // Every non-blank ID in the target must appear among the event's IDs; blank target IDs
            // act as wildcards and extra event IDs are ignored. E.g. target ["a", ""] matches
            // event ["a", "b"], but target ["a", "c"] does not.
            if (targetEvent.EventID.Where(i => string.IsNullOrWhiteSpace(i) == false).Except(questEvent.EventID).ToList().Count != 0) {
                return false;
            }

            // Locations cause a mismatch only when both are set and differ; a target without a
            // location accepts any event location, and an event without a location satisfies any
            // target.
            if (targetEvent.Location != questEvent.Location)
            {
                if (!(targetEvent.Location == null && questEvent.Location == null))
                {
                    if ((targetEvent.Location != null && questEvent.Location == null))
                    {
                        return true;
                    }
                    return (targetEvent.Location == null && questEvent.Location != null);
                }
            }
            return true;
        }

        /// <summary>
        /// Counts, for each saved active quest, the quests before it in its arc, plus every quest
        /// of each completed arc, divided by the total number of quests. With arcs of 4, 4 and 2
        /// quests, an active quest third in the first arc and the last arc completed, progress is
        /// (2 + 2) / 10 = 0.4. With no quests at all, the float division gives NaN.
        /// </summary>
        public float GetProgress(QuestsSaveSchema questsSaveSchema) {
            float actualStepNumber = DataManager.DataStorage.QuestArcs.Sum(questArc => questArc.QuestsList.Count);
            float currentStep = 0;

            foreach(QuestsSaveSchema.ActiveQuestSchema activeQuestSchema in questsSaveSchema.ActiveQuests) {
                foreach(QuestDataSO questData in DataManager.DataStorage.QuestArcs.Find(i => i.ID == activeQuestSchema.ArcID).QuestsList) {
                    if(questData.ID == activeQuestSchema.ID) {
                        break;
                    }

                    ++currentStep;
                }
            }

            foreach(string completedArcID in questsSaveSchema.CompletedArcs) {
                QuestsArcDataSO questsArc = DataManager.DataStorage.QuestArcs.Find(i => i.ID == completedArcID);
                currentStep += questsArc.QuestsList.Count;
            }

            return currentStep / actualStepNumber;
        }

        #region Save/Load
        public QuestsSaveSchema ToSaveSchema() {
            QuestsSaveSchema result = new QuestsSaveSchema() {
                IsKeyEventsOnlyQuestMode = IsKeyEventsOnlyQuestMode,
            };

            result.CompletedArcs.AddRange(DataManager.DataStorage.QuestArcs.Where(i => i.IsComplete).Select(i => i.ID).ToList());

            // Pending events are saved so they can still count toward quests started after
            // loading.
            foreach (QuestEvent e in _collectedQuestEvents) {
                result.CollectedEvents.Add(new QuestEventSaveSchema(e));
            }

            foreach (QuestDataSO quest in _activeQuests) {
                QuestsSaveSchema.ActiveQuestSchema activeQuestSchema = new QuestsSaveSchema.ActiveQuestSchema();
                activeQuestSchema.ID = quest.ID;
                activeQuestSchema.ArcID = GetArcByQuest(quest).ID;

                foreach (QuestObjectivesData objective in quest.Objectives) {
                    QuestsSaveSchema.ActiveQuestSchema.ActiveQuestObjectiveSchema objectivesSchema = new QuestsSaveSchema.ActiveQuestSchema.ActiveQuestObjectiveSchema();
                    // Objectives are keyed by their position in the quest's list, which ApplySave
                    // uses to map amounts back.
                    objectivesSchema.ID = quest.Objectives.IndexOf(objective);
                    objectivesSchema.Amount = objective.Amount;

                    activeQuestSchema.Objectives.Add(objectivesSchema);
                }

                result.ActiveQuests.Add(activeQuestSchema);
            }

            return result;
        }

        /// <summary>
        /// Rebuilds objective amounts on the quest data from a save, plus pending events, with
        /// their locations looked up by ID.
        /// </summary>
        public void ApplySave(QuestsSaveSchema saveSchema) {
            _collectedQuestEvents.Clear();
            IsKeyEventsOnlyQuestMode = saveSchema.IsKeyEventsOnlyQuestMode;
            DataManager.GraphData.SetQuestMode(IsKeyEventsOnlyQuestMode);

            foreach (QuestEventSaveSchema e in saveSchema.CollectedEvents) {
                LocationData loc = DataManager.DataStorage.GetConfig<LocationData>(e.LocationID);
                _collectedQuestEvents.Add(new QuestEvent(e.EventType, e.EventID, loc));
            }

            List<QuestEvent> activeQuestsRestoredEvents = new List<QuestEvent>();

            foreach(QuestsArcDataSO questsArc in DataManager.DataStorage.QuestArcs) {
                // True when no saved active quest belongs to this arc; then no quest in the arc is
                // auto-completed, and incomplete ones are reset below.
                bool activeQuestsFromOtherArcs = saveSchema.ActiveQuests.All(i => i.ArcID != questsArc.ID);
                foreach (QuestDataSO quest in questsArc.QuestsList) {
                    if (saveSchema.CompletedArcs.Contains(questsArc.ID)) {
                        CompleteAllObjectives(quest);
                        continue;
                    }

                    //if last content quest is changed
                    if(quest.IsLastQuest && DataManager.DataStorage.AvailableContent == null 
                        || quest.IsLastQuest && DataManager.DataStorage.AvailableContent != null && DataManager.DataStorage.AvailableContent.LastQuest != quest) {
                        CompleteAllObjectives(quest);
                    }
                                        

                    QuestsSaveSchema.ActiveQuestSchema activeQuestSchema = saveSchema.ActiveQuests.Find(i => i.ID == quest.ID);

                    if (activeQuestSchema != null) {
                        activeQuestsFromOtherArcs = true;
                    }
                     
                     // In an arc with a saved active quest, quests before it are completed, and
                     // from that quest on amounts are restored. E.g. arc [Q1, Q2, Q3] with Q2
                     // saved active at objective 0 amount 2: Q1 is completed, Q2's objective 0
                     // gets 2, and Q3's objectives get 0.
                     if (activeQuestSchema == null && activeQuestsFromOtherArcs == false) {
                        CompleteAllObjectives(quest);
                    }
                     
                    else
                    {
                        // A quest whose objectives are already filled, for instance by the
                        // last-quest rule above, keeps them and is not reset.
                        if(quest.IsComplete)
                        {
                            continue;
                        }

                        // Quests other than the saved active one get 0 for every objective; each
                        // target event is kept for filtering pending events.
                        for (int i = 0; i < quest.Objectives.Count; i++) {
                            int value = activeQuestSchema == null
                                ? 0 : activeQuestSchema.Objectives.Find(x => x.ID == i).Amount;

                            quest.Objectives[i].Amount = value;
                            activeQuestsRestoredEvents.Add(quest.Objectives[i].TargetEvent);
                        }
                    }
                }
            }

            // Pending events that match no objective of a restored quest are dropped.
            foreach (QuestEvent collectedEvent in _collectedQuestEvents.ToList()) {
                if (!activeQuestsRestoredEvents.Any(i => CompareQuestEvents(i, collectedEvent))) {
                    _collectedQuestEvents.Remove(collectedEvent);
                }
            }
        }
        #endregion

        #region Utils
        /// <summary>
        /// Filling every objective also lets a tier unlock, as a real completion does in
        /// MarkQuestComplete.
        /// </summary>
        private void CompleteAllObjectives(QuestDataSO quest) {
            foreach (QuestObjectivesData objective in quest.Objectives) {
                objective.Amount = objective.TargetAmount;
            }

            DataManager.UnlockTierIfPossible(quest);
        }

        private void ResetAllObjectives(QuestDataSO quest) {
            foreach (QuestObjectivesData objective in quest.Objectives) {
                objective.Amount = 0;
            }
        }
        #endregion
    }
}
