/*
 * Builds one quest tracker view for each quest arc that is not yet complete, ordered by the arc's
 * Order, as children of this panel. Dispose disposes every tracker that Init built.
 */
using System.Collections.Generic;
using System.Linq;
using Tokyo;
using UnityEngine.UI;
using CALLENEX.Graph;
using CALLENEX.Quests;

namespace CALLENEX.UI
{
    public class UIQuestPanel : UIBasePanel
    {
        private QuestManager _questManager;
        private VerticalLayoutGroup _verticalLayoutGroup;
        private List<UIQuestPanelQuest> _questPanels;

        public override void Init()
        {
            // CollectionInstantiate.Update fills the children from the filtered arcs. Each view
            // subscribes to its arc's quest events in its own Init.
            _questPanels = CollectionInstantiate.Update(transform, DataManager.DataStorage.QuestArcs.Where(i => i.IsComplete == false).OrderBy(by => by.Order), delegate (UIQuestPanelQuest view, QuestsArcDataSO arc)
            {
                view.Init(arc);
            }).ToList();
        }

        public override void Dispose()
        {
            foreach (UIQuestPanelQuest questPanel in _questPanels)
            {
                questPanel.Dispose();
            }
        }
    }
}
