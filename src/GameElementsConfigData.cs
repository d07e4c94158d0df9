/*
 * Serializable parts of construction data. A pin has a type, a stuff and a storage limit, and it
 * is unlocked when it has no quest or its quest is complete. A production recipe holds input and
 * output cost lists.
 */
using CALLENEX.Quests;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[System.Serializable]
public class PinConfig
{
	public PinType PinType;
	public StuffType StuffType;
	public int StorageLimit;

	public bool IsUnlocked => UnlockByQuest == null || (UnlockByQuest != null && UnlockByQuest.IsComplete);
  
	public QuestDataSO UnlockByQuest;

	public PinConfig(){ }

	public PinConfig(PinType pinType, StuffType stuffType, int storageLimit)
	{
		this.PinType = pinType;
		this.StuffType = stuffType;
		this.StorageLimit = storageLimit;
	}
}

[System.Serializable]
public class ProductionRecipe
{
	public List<CostElement> Out = new();
	public List<CostElement> In = new();
	/// <summary>
	/// A recipe counts as renovation when every output has no Stuff; an empty Out list also
	/// qualifies, since All is true on an empty sequence.
	/// </summary>
	public bool IsRenovation => Out.All(i => i.Stuff == null);
}
