/*
 * Draws a production-chain diagram for one construction. The diagram shows the constructions whose
 * output pins feed its input pins, level by level, with an arrow from each supplier to its
 * consumer. Show hides the canvas group, makes it non-interactive and starts DelayedShow on the
 * UIManager. DelayedShow builds a ConstructionTree, flattens it into rows of groups, drops empty
 * rows and reverses the rest so the deepest suppliers come first. It then spawns the buttons and
 * places the arrows. RenderArrows looks up buttons that RenderSchema collected and laid out, so
 * the two must run in that order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CALLENEX.Data;
using Tokyo;
using UnityEngine;
using UnityEngine.UI;

namespace CALLENEX.UI
{
    public class UIBuildMenuSchema : MonoBehaviour
    {
        /// <summary>
        /// Supplies the current location, whose construction list filters every supplier candidate
        /// in the tree.
        /// </summary>
        [SerializeField] private GraphData _graphData;

        [Space]
        [SerializeField] private Transform _rowsContainer = default;

        [SerializeField] private Transform _arrowsContainer = default;

        [SerializeField] private CanvasGroup _canvasGroup = default;

        /// <summary>
        /// Buttons from the latest RenderSchema pass, cleared at its start; RenderArrows finds each
        /// arrow's endpoints here by construction.
        /// </summary>
        private readonly List<UIBuildMenuButton> _spawnedButtons = new List<UIBuildMenuButton>();
        private UIBuildMenu _uiBuildMenu;

        /// <summary>
        /// One tree node: a construction, its distinct suppliers and the stuff type it delivers to
        /// its parent, which is default for the root.
        /// </summary>
        private class ConstructionTree
        {
            public ConstructionData Construction;

            public readonly List<ConstructionTree> ChildConstructions = new List<ConstructionTree>();
            public StuffType OutStuffType;
        }

        /// <summary>
        /// treeDepth counts the root as one level; until DelayedShow finishes, the schema stays
        /// invisible and ignores input.
        /// </summary>
        public void Show(UIBuildMenu uiBuildMenu, ConstructionData chainResultConfig, int treeDepth)
        {
            _uiBuildMenu = uiBuildMenu;

            _canvasGroup.interactable = false;
            _canvasGroup.alpha = 0;

            ServiceLocator.Current.Get<UIManager>()
                .StartCoroutine(DelayedShow(chainResultConfig, treeDepth));
        }

        private IEnumerator DelayedShow(ConstructionData chainResultConfig, int treeDepth)
        {
            // Необходимо, чтобы конструкции, которые только что присоединяли к резекам, отобразились бы в новом местоположении при показе попапа
            yield return new WaitForEndOfFrame();

            var arrowPairs = new List<(ConstructionData startPoint, ConstructionData endPoint)>();

            // The root is level 1, so only treeDepth - 1 supplier levels are built below it; e.g.
            // treeDepth 3 gives the root, its suppliers and their suppliers.
            var tree = GenerateConstructionsTree(chainResultConfig, default, treeDepth - 1);

            // Outer index is the depth; each row holds groups, each group the suppliers delivering
            // one stuff type; row 0 holds the root alone.
            var convertedList = new List<List<List<ConstructionData>>>();
            convertedList.Add(new List<List<ConstructionData>>()
            {
                new List<ConstructionData>() { tree.Construction }
            });
            // Starting at depth 1 puts the root's supplier groups in row 1 and records one
            // (supplier, consumer) pair per tree edge.
            ConvertToFlatList(treeDepth, tree, 1, convertedList, arrowPairs);

            // Iterates a copy because rows are removed inside the loop; a row holding only null
            // placeholders came from leaves alone and has nothing to draw.
            foreach (var depthList in convertedList.ToList())
            {
                if (depthList.All(i => i == null))
                {
                    convertedList.Remove(depthList);
                }
            }
            // After reversing, the deepest suppliers form the first row and the root the last.
            convertedList.Reverse();

            RenderSchema(_uiBuildMenu, convertedList);
            RenderArrows(arrowPairs);

            _canvasGroup.interactable = true;
            _canvasGroup.alpha = 1;
        }

        private void RenderSchema(UIBuildMenu uiBuildMenu, List<List<List<ConstructionData>>> convertedList)
        {
            // Stale buttons must go before the rebuild, since arrow lookups would otherwise hit
            // buttons of an earlier schema.
            _spawnedButtons.Clear();

            // One row Transform per depth and one UIBuildMenuButton per group; Init returns the
            // button to keep for arrow lookup, and a null return is skipped.
            CollectionInstantiate.Update<Transform, List<List<ConstructionData>>>(
                _rowsContainer,
                convertedList,
                (row, rowData) =>
                {
                    CollectionInstantiate.Update<UIBuildMenuButton, List<ConstructionData>>(
                        row,
                        rowData,
                        (view, model) =>
                        {
                            var btn = view.Init(uiBuildMenu, model);
                            if (btn != null)
                            {
                                _spawnedButtons.Add(btn);
                            }
                        });
                });

            // Forces layout now, so the world positions RenderArrows reads in the same frame are
            // final.
            LayoutRebuilder.ForceRebuildLayoutImmediate(_rowsContainer as RectTransform);
        }

        private void RenderArrows(
            List<(ConstructionData startPoint, ConstructionData endPoint)> arrowPairs)
        {
            CollectionInstantiate.Update<Transform, (ConstructionData startPoint, ConstructionData endPoint)>(
                _arrowsContainer,
                arrowPairs,
                (arrow, arrowPair) =>
                {
                    (UIBuildMenuButton buttonStart, UIBuildMenuButton buttonEnd) buttons = default;
                    // The end is the first button showing the consumer; the start is chosen among
                    // buttons showing the supplier.
                    buttons.buttonEnd = _spawnedButtons.Find(i => i.CurrentConstruction == arrowPair.endPoint);

                    var fromButtons = _spawnedButtons.FindAll(i => i.CurrentConstruction == arrowPair.startPoint);
                    // Supplier buttons at the consumer's x position are dropped; if none remain,
                    // this arrow object is hidden instead of drawn.
                    fromButtons.RemoveAll(i =>
                        Mathf.Approximately(
                            i.transform.position.x,
                            buttons.buttonEnd.transform.position.x));
                    if (fromButtons.Count == 0)
                    {
                        arrow.gameObject.SetActive(false);
                        return;
                    }

                    // Стрелка должна идти от самой крайней справа кнопки строительства в ряду (по позиции X)
                    fromButtons.Sort((a, b) => b.transform.position.x.CompareTo(a.transform.position.x));
                    buttons.buttonStart = fromButtons.First();

                    var rButton = buttons.buttonStart.GetComponent<RectTransform>();
                    var corners = new Vector3[4];
                    rButton.GetWorldCorners(corners);
                    var bottomRight = corners[3];
                    // The start button's half width is reused to pull the end point back from the
                    // consumer's centre.
                    var halfWidth = (bottomRight.x - corners[0].x) / 2f;
                    // Стрелка должна идти от самого правого края (через половину width указанного relative transform) кнопки
                    var pointStart = new Vector2(buttons.buttonStart.transform.position.x + halfWidth,
                        buttons.buttonStart.transform.position.y);
                    var pointEnd = new Vector2(buttons.buttonEnd.transform.position.x - halfWidth,
                        buttons.buttonEnd.transform.position.y);

                    // The arrow sits at the midpoint with its x axis pointing at the end; e.g.
                    // start (100,0) and end (300,0) give position (200,0) and right (1,0).
                    var midpoint = (pointStart + pointEnd) / 2;
                    arrow.position = midpoint;
                    arrow.right = ((Vector3) pointEnd - arrow.position).normalized;
                });
        }

        /// <summary>
        /// Recurses through input pins for the given number of levels below this node, the levels
        /// the diagram shows, so buildings that feed each other end there too. Pins of the Any
        /// type are ignored. Only non-gameplay buildings available at the current location count.
        /// </summary>
        private ConstructionTree GenerateConstructionsTree(
            ConstructionData constructionConfig,
            StuffType outStuffType,
            int depth)
        {
            var node = new ConstructionTree()
            {
                Construction = constructionConfig,
                OutStuffType = outStuffType
            };

            // At depth 0 the filter lets no pin through, so the node stays a leaf; this is where
            // the recursion stops.
            var pinsIn = constructionConfig.PinsIn
                .Where(i => depth > 0 && i.StuffType != DataManager.StuffTypes.Any);

            foreach (var pinIn in pinsIn)
            {
                var constructions = DataManager.DataStorage
                    .Constructions
                    .FindAll(i => !i.IsGameplayNode
                                  && i.PinsOut.Any(p => p.StuffType == pinIn.StuffType))
                    .FindAll(i => _graphData.CurrentLocation.GetLocationConstructions().Contains(i));

                foreach (var child in constructions)
                {
                    var childTree = GenerateConstructionsTree(child, pinIn.StuffType, depth - 1);

                    // A supplier reached through two input pins is kept once, with the stuff type
                    // of the pin that found it first.
                    if (node.ChildConstructions.All(i => i.Construction != childTree.Construction))
                    {
                        node.ChildConstructions.Add(childTree);
                    }
                }
            }

            return node;
        }

        private void ConvertToFlatList(
            int maxDepth,
            ConstructionTree constructionTree,
            int depth,
            List<List<List<ConstructionData>>> rootList,
            List<(ConstructionData startPoint, ConstructionData endPoint)> arrowPairs)
        {
            // A call at depth d puts this node's children in row d. Past maxDepth - 1 the node is
            // on the tree's bottom level, which has no children, so nothing is added. With
            // maxDepth 3, rows 1 and 2 are filled.
            if (depth > maxDepth - 1)
            {
                return;
            }

            // Rows are created on first visit; the walk reaches depth d only after row d - 1
            // exists, so one Add is enough.
            if (rootList.Count - 1 < depth)
            {
                rootList.Add(new List<List<ConstructionData>>());
            }

            // A node without suppliers above the bottom level leaves a null placeholder in its
            // row.
            if (constructionTree.ChildConstructions.Count == 0)
            {
                rootList[depth].Add(null);
                return;
            }

            foreach (var child in constructionTree.ChildConstructions)
            {
                // Pairs point from supplier to consumer, matching the arrow direction set in
                // RenderArrows.
                arrowPairs.Add((startPoint: child.Construction, endPoint: constructionTree.Construction));
            }

            // Children are split by the stuff type they deliver, and each group becomes one entry
            // in this row.
            var groupedChildrenDict = constructionTree.ChildConstructions
                .GroupBy(i => i.OutStuffType)
                .ToDictionary(x => x.Key, x => x.ToList());
            foreach (var group in groupedChildrenDict)
            {
                rootList[depth].Add(group.Value.Select(i => i.Construction).ToList());
                foreach (var child in group.Value)
                {
                    // Recursing right after each group keeps the rows depth-first, so a group's
                    // descendants are listed before those of the next group.
                    ConvertToFlatList(maxDepth, child, depth + 1, rootList, arrowPairs);
                }
            }
        }

        private List<ConstructionData> GetNestedConstructions(ConstructionData config)
        {
            var result = new List<ConstructionData>();
            foreach (var pinIn in config.PinsIn)
            {
                if (pinIn.StuffType == DataManager.StuffTypes.Any)
                {
                    continue;
                }

                var constructions = DataManager.DataStorage.Constructions.FindAll(i =>
                    !i.IsGameplayNode &&
                    i.PinsOut.Any(p => p.StuffType == pinIn.StuffType));

                result.AddRange(constructions
                    .FindAll(i => _graphData.CurrentLocation.GetLocationConstructions().Contains(i)));
            }

            return result;
        }
    }
}
