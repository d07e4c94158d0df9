/*
 * Draws a spline link from an output pin of a left node to an input pin of a right node.
 * Subclasses fill the node transforms and configs in SetNodesSources. Setup then centres this
 * object between the nodes, picks the pins, moves the spline's first two points onto them, updates
 * the tangents and clip range, and rebuilds the renderer. The fade only changes the alpha of the
 * material's dotted color, at half the given value.
 */
using Dreamteck.Splines;
using UnityEngine;
using UnityEngine.Serialization;

namespace CALLENEX.Graph {
    public class LinkObjective : BaseObjectiveEntity {
        [Header("LinkObjective")]
        [SerializeField] private SplineComputer _computer;
        [SerializeField] private SplineRenderer _renderer;
        [SerializeField] private MeshRenderer _meshRenderer;

        protected Transform _leftNodeTransform;
        protected Transform _rightNodeTransform;
        protected ConstructionData _leftNodeConfig;
        protected ConstructionData _rightNodeConfig;

        private Vector2 _splineCenter;

        public ConstructionData LeftNodeConfig => _leftNodeConfig;
        public ConstructionData RightNodeConfig => _rightNodeConfig;

        public override void Setup() {
            SetNodesSources();
            // If any source is missing, the spline keeps its previous points and _splineCenter is
            // left unchanged.
            if (_leftNodeTransform == null || _rightNodeTransform == null || _leftNodeConfig == null || _rightNodeConfig == null) return;
            
            transform.position = (_leftNodeTransform.position + _rightNodeTransform.position) / 2;
            
            var firstPoint = _computer.GetPoint(0);
            var lastPoint = _computer.GetPoint(1);

            
            // Takes the first stuff type, in the left node's output pin order, that one of the
            // right node's input pins also uses. For example, outputs [A, B] and inputs [C, B]
            // give B, with an index of 1 on both sides.
            StuffType commonStuffType = null;
            
            foreach (var pinConfig in _leftNodeConfig.PinsOut) {
                var pin = _rightNodeConfig.PinsIn.Find(i => i.StuffType == pinConfig.StuffType);
                if (pin != null) {
                    commonStuffType = pin.StuffType;
                    break;
                }
            }
            
            var outPinIndex = _leftNodeConfig.PinsOut.FindIndex(i => i.StuffType == commonStuffType);
            var inPinIndex = _rightNodeConfig.PinsIn.FindIndex(i => i.StuffType == commonStuffType);
            
            // When no type is shared, an index that stays -1 falls back to pin 0.
            outPinIndex = outPinIndex == -1 ? 0 : outPinIndex;
            inPinIndex = inPinIndex == -1 ? 0 : inPinIndex;
            
            var pinLocalPositionOutNode = NodeHelper.GetPinNodePosition(PinType.Out, outPinIndex, _leftNodeConfig.NodeSize.x, false);
            var pinLocalPositionInNode = NodeHelper.GetPinNodePosition(PinType.In, inPinIndex, _rightNodeConfig.NodeSize.x, false);

            var firstPointWorld = _leftNodeTransform.TransformPoint(pinLocalPositionOutNode);
            var secondPointWorld = _rightNodeTransform.TransformPoint(pinLocalPositionInNode);

            // This midpoint of the two pin positions is what GetCenter returns; it can differ from
            // the transform position, which is the midpoint of the two node origins.
            _splineCenter = (firstPointWorld + secondPointWorld) / 2f;
            
            firstPoint.SetPosition(firstPointWorld);
            lastPoint.SetPosition(secondPointWorld);

            _computer.SetPoint(0, firstPoint);
            _computer.SetPoint(1, lastPoint);

            SplineHelper.UpdateTangents(_computer);

            var clipRange = SplineHelper.GetClipRangeByOffset(_computer.CalculateLength(), 1);


            _renderer.SetClipRange(clipRange.x, clipRange.y);
            _renderer.RebuildImmediate();
        }

        public override Vector2 GetCenter() { return _splineCenter; }

        protected virtual void SetNodesSources() { }

        public override UnityEngine.Object[] GetChangedObjects() {
            return new UnityEngine.Object[] { transform, _computer, _renderer };
        }

        protected override void SetRenderersAlpha(float alpha) {
            var dottedColor = _meshRenderer.material.GetColor("_DottedColor");
            dottedColor.a = alpha / 2;
            _meshRenderer.material.SetColor("_DottedColor", dottedColor);
        }
    }
}
