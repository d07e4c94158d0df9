/*
 * Save data for research: the research in progress with its ID and progress, plus lists of viewed
 * and completed research IDs.
 */
using System.Collections.Generic;

public class ResearchesSchema : BaseGraphSaveSchema
{
	public class ActiveResearchSchema
	{
		public string ID;
		public float Progress;

		public ActiveResearchSchema(string id, float progress)
		{
			this.ID = id;
			this.Progress = progress;
		}
	}

	public ActiveResearchSchema ActiveResearch;

	public List<string> ViewedResearches = new List<string>();

	public List<string> CompleteResearches = new List<string>();
}
