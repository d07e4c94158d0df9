/*
 * A link objective whose two end nodes are looked up in the current graph by construction type
 * when its quest starts. For each side it takes either the last created node or the one nearest
 * this marker.
 */
using System.Linq;
using CALLENEX.Quests;
using UnityEngine;

namespace CALLENEX.Graph {
    public class DynamicLinkObjective : LinkObjective {
        [Header("DynamicLinkObjective")]
        [SerializeField] private ConstructionData _leftNodeType;
        [SerializeField] private ConstructionData _rightNodeType;
        [SerializeField] private bool _isNearestLeftNode;
        [SerializeField] private bool _isNearestRightNode;

        protected override void OnQuestStarted(QuestDataSO quest) {
            // Setup runs first so the spline is placed against the nodes that exist now, and so a
            // failed lookup has already cleared _isReady before the base checks it.
            Setup();
            base.OnQuestStarted(quest);
        }

        protected override void SetNodesSources() {
            var leftNode = FindTargetNode(_leftNodeType, _isNearestLeftNode);
            // A side whose node is not found keeps its earlier transform and config, and Setup
            // then returns early if any of them is still null.
            if (leftNode != null) {
                _leftNodeTransform = leftNode.transform;
                _leftNodeConfig = leftNode.Construction.Config;
            }

            var rightNode = FindTargetNode(_rightNodeType, _isNearestRightNode);
            if (rightNode != null) {
                _rightNodeTransform = rightNode.transform;
                _rightNodeConfig = rightNode.Construction.Config;
            }
        }

        /// <summary>
        /// Without the nearest flag this returns the last created node of the type; otherwise it
        /// picks the one closest to this marker. Either way, no node of the type marks the marker
        /// not ready.
        /// </summary>
        private BaseNode FindTargetNode(ConstructionData constructionIDType, bool isNearestNode) {
            if (!isNearestNode) {
                var lastNode = DataManager.GraphData.GetLastCreatedNode(constructionIDType);
                if (lastNode == null) {
                    _isReady = false;
                }
                return lastNode;
            }
            
            var nodes = DataManager.GraphData.GetNodesByConstructionType(constructionIDType);
            if (nodes.Count == 0) {
                Debug.Log($"[CALLENEX] DynamicLinkObjective Error: Cant find {constructionIDType} node");
                _isReady = false;
                return null;
            }
            
            // Distance is measured in 3D, so z differences count; OrderBy is stable, so on equal
            // distances the earlier node in the list wins.
            return nodes.OrderBy(i => Vector3.Distance(i.transform.position, transform.position)).First();
        }
    }
}
