/*
 * Runs one research at a time. ResearchStart checks that the research is not done, that nothing
 * else is active and that the current location has enough stuff; it then deducts the cost and
 * starts a lerp lasting the config's Time. The lerp reports progress, and when it ends the
 * research is completed: its ID is recorded, listeners and the quest manager are notified, and
 * achievements are checked. Init must run before quest completions can raise unlock notifications,
 * and Dispose clears the flags that the config assets keep. ToSaveSchema and ApplySave carry the
 * completed, viewed and active research, with the active one's progress.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CALLENEX.Quests;
using CALLENEX.Services;
using Tokyo;

namespace CALLENEX.Research {
    public class ResearchManager : IMPTService {
        public Action<ResearchConfigSO> OnResearchUnlocked;
        public Action<ResearchConfigSO> OnResearchStart;
        public Action<ResearchConfigSO, float> OnResearchProgressChange;
        public Action<ResearchConfigSO> OnResearchComplete;
        
        /// <summary>
        /// Holds the IDs of completed research; ApplySave replaces this list with the schema's own
        /// list instance.
        /// </summary>
        private List<string> _completedResearch = new List<string>();
        private ResearchConfigSO _activeResearchConfig;
        private TokyoLerp _activeResearchLerp;
        
        private readonly QuestManager _questManager;
        private readonly AchievementsManager _achievementsManager;

        public ResearchManager(QuestManager questManager, AchievementsManager achievementsManager) {
            _questManager = questManager;
            _achievementsManager = achievementsManager;
        }

        public void Init() {
            _questManager.OnQuestComplete += OnQuestComplete;
        }

        public void Dispose() {
            _questManager.OnQuestComplete -= OnQuestComplete;
            _activeResearchLerp?.Stop();
            _activeResearchConfig = null;
            _completedResearch.Clear();
            // The flags live on the config assets, so they are cleared here as well as the ID
            // list.
            foreach (var research in DataManager.DataStorage.Researches) {
                research.MarkCompleted(false);
                research.MarkViewed(false);
            }
        }

        private void OnQuestComplete(QuestDataSO quest) {
            // Only the first research unlocked by this quest is announced, even if several share
            // it.
            var researchConfig = DataManager.DataStorage.Researches.FirstOrDefault(i => i.UnlockByQuest == quest);
            if (researchConfig == null) { return; }

            DataManager.DataStorage.AudioBridge.Play(DataManager.DataStorage.AudioBridge.UI_Notification);
            OnResearchUnlocked?.Invoke(researchConfig);
        }

        public bool IsResearchComplete(ResearchConfigSO researchConfig) {
            return _completedResearch.Contains(researchConfig.ID);
        }

        public bool IsResearchAvailable(ResearchConfigSO researchConfig) {
            return DataManager.GetAvailableResearches().Contains(researchConfig);
        }
        
        public void ResearchStart(ResearchConfigSO researchConfig) {
            // The guards run before any cost is taken, so a refused start changes nothing and
            // raises no event.
            if (_completedResearch.Contains(researchConfig.ID)) { return;}
            if (_activeResearchConfig != null) { return; }
            if (!DataManager.GraphData.IsGlobalStuffEnough(DataManager.GraphData.CurrentLocation, researchConfig.Cost)) {
                return;
            }
            
            _activeResearchConfig = researchConfig;
            // The cost is deducted when the research starts, not when it ends.
            DataManager.GraphData.DescStuff(DataManager.GraphData.CurrentLocation, researchConfig.Cost);
            SetupResearchLerp(researchConfig);
            
            OnResearchStart?.Invoke(researchConfig);
        }

        private void SetupResearchLerp(ResearchConfigSO researchConfig) {
            _activeResearchLerp = new TokyoLerp(researchConfig.Time, repeat: false);
            _activeResearchLerp.OnLerpUpdate += lerp => { ResearchProgress(lerp.Progress); };
            _activeResearchLerp.OnLerpEnd += _ => { ResearchComplete(); };
        }

        private void ResearchProgress(float progress) {
            OnResearchProgressChange?.Invoke(_activeResearchConfig, progress);
        }
        
        private void ResearchComplete() {
            // HandleAchievements reads _activeResearchConfig and the updated list, so both are
            // cleared only after it runs.
            _activeResearchConfig.MarkCompleted();
            _completedResearch.Add(_activeResearchConfig.ID);
            OnResearchComplete?.Invoke(_activeResearchConfig);
            _questManager.SendEvent(QuestEventType.Research, _activeResearchConfig);
            HandleAchievements();

            _activeResearchConfig = null;
            _activeResearchLerp = null;
        }

        private void HandleAchievements() {
            var category = _activeResearchConfig.Category;
            var researchesByCategoryCount = DataManager.GetResearchesByCategoryCount(category);
            var completedResearchesByCategoryCount = DataManager.GetResearchesByCategoryCount(category, _completedResearch);

            if (researchesByCategoryCount == completedResearchesByCategoryCount) {
                if (category == DataManager.ResearchCategory.ResearchCategoryConstructions) {
                    _achievementsManager.UnlockAchievements(DataManager.ResearchAchievements.AchievementResearchConstructionAll);
                }
                
                if (category == DataManager.ResearchCategory.ResearchCategoryUpgrades) {
                    _achievementsManager.UnlockAchievements(DataManager.ResearchAchievements.AchievementResearchUpgradesAll);
                }
            }

            // Integer division rounds down, so with 5 researches in a category, 2 completed
            // already meet the half threshold. These checks repeat on every later completion that
            // still meets them.
            if (researchesByCategoryCount / 2 <= completedResearchesByCategoryCount) {
                if (category == DataManager.ResearchCategory.ResearchCategoryConstructions) {
                    _achievementsManager.UnlockAchievements(DataManager.ResearchAchievements.AchievementResearchConstruction50);
                }
                
                if (category == DataManager.ResearchCategory.ResearchCategoryUpgrades) {
                    _achievementsManager.UnlockAchievements(DataManager.ResearchAchievements.AchievementResearchUpgrades50);
                }
            }

            // The list must hold exactly one ID, so this is sent on the first completion only, and
            // researches restored by ApplySave count toward it.
            if (_completedResearch.Count == 1) {
                _achievementsManager.UnlockAchievements(DataManager.ResearchAchievements.AchievementResearchFirst);
            }

            // Every research is complete when the ID count matches the total number of research
            // configs.
            if (_completedResearch.Count == DataManager.DataStorage.Researches.Count) {
                _achievementsManager.UnlockAchievements(DataManager.ResearchAchievements.AchievementResearchAll);
            }
        }
        
        public ResearchesSchema ToSaveSchema() {
            var schema = new ResearchesSchema();
            schema.ViewedResearches = DataManager.DataStorage.Researches.Where(i => i.IsViewed).Select(i => i.ID).ToList();
            // The schema gets the same list instance, not a copy, so later completions also appear
            // in it.
            schema.CompleteResearches = _completedResearch;
            if (_activeResearchConfig != null) {
                schema.ActiveResearch = new ResearchesSchema.ActiveResearchSchema(
                    _activeResearchConfig.ID, _activeResearchLerp.Progress);
            }
            return schema;
        }

        public void ApplySave(ResearchesSchema schema) {
            _completedResearch = schema.CompleteResearches;
            foreach (var research in DataManager.DataStorage.Researches) {
                // Completed flags are only set here, never cleared; Dispose is what clears them.
                if (_completedResearch.Contains(research.ID)) { research.MarkCompleted(); }

                if (schema.ViewedResearches.Contains(research.ID)) {
                    research.MarkViewed(true);
                }
                else {
                    research.MarkViewed(false);
                }
            }

            if (schema.ActiveResearch == null) { return; }
            
            // The lerp is rebuilt and moved to the saved progress, without raising OnResearchStart
            // or deducting the cost again.
            _activeResearchConfig = DataManager.GetConfig<ResearchConfigSO>(schema.ActiveResearch.ID);
            SetupResearchLerp(_activeResearchConfig);
            _activeResearchLerp.SetProgress(schema.ActiveResearch.Progress);
        }
    }
}
