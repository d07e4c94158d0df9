/*
 * Root save record for a level, nesting the system, statistics, missions, research, quest, weather
 * and resource-zone records with the node and link lists. Every member starts non-null, so a fresh
 * level serializes with empty sections instead of nulls.
 */
using System.Collections.Generic;

public class LevelSaveSchema : BaseGraphSaveSchema
{
    public SystemSaveSchema System = new SystemSaveSchema();
    public PlayerStatisticSaveSchema PlayerStatistic = new PlayerStatisticSaveSchema();
    public MissionsSchema Missions = new MissionsSchema();
    public ResearchesSchema Researches = new ResearchesSchema();
    public QuestsSaveSchema Quests = new QuestsSaveSchema();
    public Dictionary<string, Dictionary<string, int>> GlobalStuffStorage = new Dictionary<string, Dictionary<string, int>>();
    public List<NodeSaveSchema> Nodes = new List<NodeSaveSchema>();
    public List<LinkSaveSchema> Links = new List<LinkSaveSchema>();
    public WeatherSaveSchema Weather = new WeatherSaveSchema();
    public List<ResourceZoneSaveSchema> RenovationResourceZones = new List<ResourceZoneSaveSchema>();
}
