using System.Collections.Generic;
using System.IO;
using System.Linq;
using CALLENEX.Graph;
using CALLENEX.UI;
using Game.Tests.Boot;
using Newtonsoft.Json;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Game.Tests.Links
{
    /// <summary>
    /// A level save as the game writes it, with the nodes, links and stock a test needs, loaded as
    /// the player loads a slot.
    /// </summary>
    internal static class LinkSave
    {
        public const string MASTER = "location.master";

        /// <summary>
        /// A 1.4.0 save on the classic map, the main quests done up to the one asking for train and
        /// water links (so the link tabs are shown).
        /// </summary>
        public static LevelSaveSchema New()
        {
            var save = new LevelSaveSchema();
            save.System.Version = "1.4.0";
            save.Missions.LastActiveMission = MASTER;
            var quest = new QuestsSaveSchema.ActiveQuestSchema { ID = "quest.main.05", ArcID = "questarc.main" };
            quest.Objectives.AddRange(Enumerable.Range(0, 2).Select(i => new QuestsSaveSchema.ActiveQuestSchema.ActiveQuestObjectiveSchema { ID = i }));
            save.Quests.ActiveQuests.Add(quest);
            save.Weather.NextEventTimeLeft = 600;
            save.GlobalStuffStorage[MASTER] = new Dictionary<string, int> { ["stuff.wood"] = 10, ["stuff.oakplank"] = 20, ["stuff.stone"] = 20, ["stuff.train"] = 2 };
            return save;
        }

        public static NodeSaveSchema.ConstructionSchema Node(this LevelSaveSchema save, string id, string config, float x, float y)
        {
            var node = new NodeSaveSchema { ID = id, ConfigID = "construction." + config, Position = new Vector2SaveSchema(x, y) };
            node.Construction.MaintenanceTimeLeft = 180;
            save.Nodes.Add(node);
            return node.Construction;
        }

        public static void Link(this LevelSaveSchema save, string outNode, string inNode, string stuff) =>
            save.Links.Add(new LinkSaveSchema
            {
                ID = $"Link_{outNode}_{inNode}", OutNodeID = outNode, InNodeID = inNode, StuffTypeID = "stuff." + stuff, BehaviourType = LinkBehaviourType.Common
            });

        /// <summary>
        /// Boots with the save in slot 0 and loads it from the slot menu.
        /// </summary>
        public static void Load(LevelSaveSchema save)
        {
            var dataPath = Directory.CreateTempSubdirectory("game-tests-").FullName;
            File.WriteAllText(Path.Combine(dataPath, "save_0.sav"), JsonConvert.SerializeObject(save));
            GameBoot.Start(dataPath);
            GameBoot.ToMainMenu();
            GameBoot.LoadSlot();
        }

        /// <summary>
        /// Saves and loads the slot again from the pause menu.
        /// </summary>
        public static void SaveAndReload()
        {
            var input = Object.FindObjectOfType<CALLENEX.Input.InputManager>();
            GameBoot.Open(WindowType.PauseMenu, input.OnEscDown);
            GameBoot.Click(GameBoot.UI, "QuickSave");
            var graph = Object.FindObjectOfType<GraphManager>();
            GameBoot.Open(WindowType.PauseMenu, input.OnEscDown);
            GameBoot.Click(GameBoot.UI, "QuickLoad");
            if (!EngineLoop.StepUntil(() => graph == null && Object.FindObjectOfType<GraphManager>() != null && !GraphManager.IsGlobalChangesLock, GameBoot.MAX_FRAMES))
            {
                throw new System.TimeoutException("The save did not load again. Errors:\n" + GameBoot.Errors);
            }
        }
    }
}
