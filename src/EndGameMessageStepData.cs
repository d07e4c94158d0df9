/*
 * One step of the end-game message sequence: a location, a from and to position, and a duration.
 * OnValidate sets the ID to "term." plus the lowercased name, and LocTerm prefixes it with
 * "Terms/", so an asset named Step1 resolves to "Terms/term.step1".
 */
using UnityEngine;

[CreateAssetMenu(fileName = "EndGameMessageStepData", menuName = "CALLENEX/Data/EndGameMessageStepData", order = 13)]
public class EndGameMessageStepData : BaseDataSO
{
	[field: SerializeField]
	public LocationData Location { get; private set; }

	[field: SerializeField]
	public Vector2 FromPosition { get; private set; }

	[field: SerializeField]
	public Vector2 ToPosition { get; private set; }

	[field: SerializeField]
	public float Duration { get; private set; }

	public override void OnValidate()
	{
		ID = $"term.{name.ToLower()}";
	}

	public override string LocTerm() => string.Format("Terms/{0}", ID);
}
