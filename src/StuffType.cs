/*
 * Stuff asset with a category; its ID is "stuff." plus the lowercased name, and its localization
 * key is "Stuff/" plus the ID.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "StuffType", menuName = "CALLENEX/Data/StuffType", order = 3)]
public class StuffType : BaseDataSO
{
	[field: SerializeField]
	public CategoryType Category { get; private set; }

	public override void OnValidate() =>
		ID = $"stuff.{name.ToLower()}";

	public override string LocTerm() => $"Stuff/{ID}";
}
