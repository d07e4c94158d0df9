/*
 * Base data asset holding an ID and an icon; subclasses override OnValidate to derive the ID and
 * LocTerm to return a localization key.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "BaseDataSO", menuName = "CALLENEX/Data/BaseDataSO", order = -1)]
public class BaseDataSO : ScriptableObject
{
	public string ID;

	public Sprite Icon;

	public virtual string LocTerm() => string.Empty;

	public virtual void OnValidate() { }
}
