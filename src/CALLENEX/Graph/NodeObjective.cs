/*
 * Draws a placeholder node outline sized from a construction config, with a collider, a container
 * and a localized title. Setup makes the transform the node's top-left corner, because the
 * collider and container are shifted right and down by half the size, and it rewrites an
 * eight-point sprite-shape outline with cut corners. The fade sets the outline to the full alpha
 * and the title and construction sprite to half of it. On random maps the objective never appears,
 * and move objectives also offer an exact-position check for a placed node.
 */
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.U2D;

namespace CALLENEX.Graph {
    public class NodeObjective : BaseObjectiveEntity {
        [field: SerializeField] public bool IsMoveObjective { get; private set; }

        [Header("NodeObjective")]
        [SerializeField] private ConstructionData _nodeConfig;
        public ConstructionData NodeConfig => _nodeConfig;

        [SerializeField] private BoxCollider2D _collider;

        [Space]
        [SerializeField] private SpriteShapeController _sh;
        [SerializeField] private SpriteShapeRenderer _sr;
        [SerializeField] private Transform _container;
        [SerializeField] private SpriteRenderer _constructionSR;

        [Header("Title")]
        [SerializeField] private TextMeshPro _title;
        [SerializeField] private Localize _titleLocalize;
        [SerializeField] private RectTransform _titleRect;

        private const float RADIUS = .5f;
        private const float LEFT_RIGHT_OFFSET = .03f;
        private const float BOTTOM_OFFSET = .08f;

        private void OnEnable() {
            _titleLocalize.Term = _nodeConfig.LocTerm();
        }

        public override void Setup() {
            if (_nodeConfig == null) return;

            var halfNodeRadius = _nodeConfig.NodeSize.x / 2;
            var halfNodeHeight = _nodeConfig.NodeSize.y / 2;
            _collider.size = _nodeConfig.NodeSize;
            // With NodeSize (2, 1) the offset is (1, -0.5), so the box spans x from 0 to 2 and y
            // from 0 to -1 relative to the transform.
            _collider.offset = new Vector2(halfNodeRadius, -halfNodeHeight);
            _container.localPosition = new Vector3(halfNodeRadius, -halfNodeHeight);

            _titleLocalize.Term = _nodeConfig.LocTerm();
            _titleRect.anchoredPosition = new Vector2(0, -halfNodeHeight);
            
            // The points are local to the sprite shape and span plus or minus half the size:
            // corners are cut back by RADIUS, the sides are inset by LEFT_RIGHT_OFFSET and the
            // bottom is raised by BOTTOM_OFFSET. For NodeSize (2, 1), topPoint is (0.5, 0.5), both
            // right points are (0.97, 0) and bottomRightPoint is (0.5, -0.42).
            var topPoint = new Vector3(halfNodeRadius - RADIUS, halfNodeHeight);
            var rightTopPoint = new Vector3(halfNodeRadius - LEFT_RIGHT_OFFSET, halfNodeHeight - RADIUS);
            var rightBottomPoint = new Vector3(halfNodeRadius - LEFT_RIGHT_OFFSET, -halfNodeHeight + RADIUS);
            var bottomRightPoint = new Vector3(halfNodeRadius - RADIUS, -halfNodeHeight + BOTTOM_OFFSET);
            var bottomLeftPoint = new Vector3(-halfNodeRadius + RADIUS, -halfNodeHeight + BOTTOM_OFFSET);
            var leftBottomPoint = new Vector3(-halfNodeRadius + LEFT_RIGHT_OFFSET, -halfNodeHeight + RADIUS);
            var leftTopPoint = new Vector3(-halfNodeRadius + LEFT_RIGHT_OFFSET, halfNodeHeight - RADIUS);
            var topLeftPoint = new Vector3(-halfNodeRadius + RADIUS, halfNodeHeight);
            
            // The tangents are fixed and do not scale with the node size, and the two points on
            // each side share one tangent pair.
            var topTangent = new Vector3(-.25f, 0);
            var rightTopLeftTangent = new Vector3(0, .5f);
            var rightBottomLeftTangent = new Vector3(0, -.375f);
            var bottomRightTangent = new Vector3(.25f, 0);
            var bottomLeftTangent = new Vector3(-.25f, 0);
            var leftBottomTangent = new Vector3(0, -.375f);
            var leftTopRightTangent = new Vector3(0, .5f);
            var topLeftTangent = new Vector3(.25f, 0);
            
            // These calls write to existing indices 0 to 7, so the shape's spline must already
            // hold at least eight points.
            SetPointParam(0, topPoint, topTangent, topLeftTangent);
            SetPointParam(1, rightTopPoint, rightTopLeftTangent, rightBottomLeftTangent);
            SetPointParam(2, rightBottomPoint, rightTopLeftTangent, rightBottomLeftTangent);
            SetPointParam(3, bottomRightPoint, bottomRightTangent, bottomLeftTangent);
            SetPointParam(4, bottomLeftPoint, bottomRightTangent, bottomLeftTangent);
            SetPointParam(5, leftBottomPoint, leftBottomTangent, leftTopRightTangent);
            SetPointParam(6, leftTopPoint, leftBottomTangent, leftTopRightTangent);
            SetPointParam(7, topLeftPoint, topTangent, topLeftTangent);
        }
        
        public override Vector2 GetCenter() {
            // The collider offset is the box centre, so this returns the node's world centre.
            return transform.TransformPoint(_collider.offset);
        }
        
        private void SetPointParam(int idx, Vector3 pos, Vector3 leftTangent, Vector3 rightTangent) {
            _sh.spline.SetPosition(idx, pos);
            _sh.spline.SetLeftTangent(idx, leftTangent);
            _sh.spline.SetRightTangent(idx, rightTangent);
        }

        public override Object[] GetChangedObjects() {
            return new UnityEngine.Object[] { _sh, _container, _title, _titleRect };
        }

        protected override void OnQuestStarted(Quests.QuestDataSO quest) {
            if (_graphData.IsRandomMap) { return;}
            base.OnQuestStarted(quest);
        }

        protected override void SetRenderersAlpha(float alpha) {
            _title.alpha = alpha / 2;

            var spriteColor = _constructionSR.color;
            spriteColor.a = alpha / 2;
            _constructionSR.color = spriteColor;
            
            var color = _sr.color;
            color.a = alpha;
            _sr.color = color;
        }
        
        public bool CheckFullOverlapForMoveObjectives(BaseNode node) {
            if (!IsMoveObjective) { return false; }
            // Equals on Vector3 compares components exactly, unlike ==, which allows a tiny
            // tolerance, so the node must have this config and sit at exactly the same position.
            return node.Construction.Config == NodeConfig && 
                   Equals(node.transform.position, transform.position);
        }
    }
}
