/*
 * Extends the base pipeline for a node the player is building. Each state change also raises
 * OnStateChange after the base setup is done. The storage radius display is shown while the node
 * is being placed and hidden in every later state, but only for configs that have a maintenance
 * cost or are listed as storages.
 */
using UnityEngine;

namespace CALLENEX.Graph
{
    public class NodeStateFromBuildPipeline : NodeStateBasePipeline
    {
        public NodeStateFromBuildPipeline(BaseNode baseNode, ConstructionData config) : base(baseNode, config)
        {
        }

        public override void SetCursorState()
        {
            base.SetCursorState();
            ShowAllStorageRadius(true);
            _baseNode.View.SetupTerms();

            OnStateChange?.Invoke(NodeGeneratorStateType.Cursor);
        }

        public override void SetUnderConstructionState()
        {
            base.SetUnderConstructionState();
            ShowAllStorageRadius(false);

            OnStateChange?.Invoke(NodeGeneratorStateType.UnderConstruction);
        }

        public override void SetWorkState()
        {
            base.SetWorkState();
            ShowAllStorageRadius(false);
            SetupNodeTexts();

            OnStateChange?.Invoke(NodeGeneratorStateType.Work);

            // Activation comes last, after the texts are set and listeners have been told about
            // the Work state.
            _baseNode.Construction.Activate(false);
        }

        public override void DestroyNode()
        {
            ShowAllStorageRadius(false);
            base.DestroyNode();
        }

        private void ShowAllStorageRadius(bool isShow)
        {
            if (_config.MaintenanceCost.Count > 0 || DataManager.Constructions.Storages.Contains(_config))
            {
                Tokyo.MBSingleton<GraphManager>.Instance().ShowAllStorageRadius(isShow);
            }
        }
    }
}
