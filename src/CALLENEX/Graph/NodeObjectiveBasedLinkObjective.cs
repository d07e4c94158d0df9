/*
 * A link objective whose ends are two NodeObjective markers set in the inspector, so the link is
 * drawn between their transforms and configs rather than between placed nodes.
 */
using UnityEngine;

namespace CALLENEX.Graph {
    public class NodeObjectiveBasedLinkObjective: LinkObjective {
        [Header("NodeObjectiveBasedLinkObjective")]
        [SerializeField] private NodeObjective _leftNodeObjective;
        [SerializeField] private NodeObjective _rightNodeObjective;
        
        protected override void SetNodesSources() {
            _leftNodeTransform = _leftNodeObjective.transform;
            _rightNodeTransform = _rightNodeObjective.transform;
            _leftNodeConfig = _leftNodeObjective.NodeConfig;
            _rightNodeConfig = _rightNodeObjective.NodeConfig;
        }
    }
}
