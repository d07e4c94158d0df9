/*
 * Saved node: its config ID, position, build progress and the state of its construction, which
 * holds income and outcome counts keyed by string, the active recipe with its output IDs and
 * progress, pause and maintenance timers, and feature flags.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

public class NodeSaveSchema : BaseGraphSaveSchema
{
    public string ConfigID;
    public Vector2SaveSchema Position;
    public float BuildProgress;
    public ConstructionSchema Construction = new ConstructionSchema();

    public class ConstructionSchema
    {
        public Dictionary<string, int> IncomeStorage;
        public Dictionary<string, int> OutcomeStorage;
        public ActiveRecipeSchema ActiveRecipe;
        public bool IsPaused;
        public float MaintenanceTimeLeft;
        public float ProductionUptime;

        /// <summary>
        /// Json.NET skips writing this field while it equals the declared default, so saves only
        /// carry it when it holds some other value.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        [System.ComponentModel.DefaultValue("")]
        public string OutcomeMirrorConstruction;

        public bool IsEnableRenovation;
        public bool IsEnableMining;
        public int CutProductionsLess;

        public class ActiveRecipeSchema
        {
            public List<string> OutStuffIDs;
            public float Progress;
        }
    }
}
