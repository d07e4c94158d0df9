/*
 * Builds the bark animation for one label: it offsets and tilts the label at random and starts it
 * at 1.2× scale. After a random delay of up to 2.5 s it plays the sound, then grows the label to
 * 2× with a back-out ease while it fades in and out, and finally reports the construction.
 */
using Tokyo;
using Tokyo.Command;
using Tokyo.Math;
using UnityEngine;

namespace CALLENEX.SoundText
{
	[CreateAssetMenu(menuName = "CALLENEX/Data/SoundTextAnimation/BarkSoundTextAnimation", fileName = "BarkSoundTextAnimation", order = 1)]
	public class BarkSoundTextAnimation : BasicSoundTextAnimation
	{
		public override QueueCommand GetSequence()
		{
			// Kept for this item: the next Init sets the shared asset's Label and construction.
			var label = Label;
			var construction = _baseConstruction;
			AddRandomPosition();
			AddRandomSwingRotation();
			// The label starts at 1.2 rather than 1, so the grow to 2× covers a smaller range.
			Label.transform.localScale = Vector3.one * 1.2f;

			// Command
			var queueCommand = new QueueCommand();
			queueCommand.Add(new DelayCommand(UnityEngine.Random.Range(0f, 2.5f)));
			queueCommand.Add(new CallbackCommand(() => PlaySFX(label)));

			var parallelCommand = new ParallelCommand();
			// Scale and fades run side by side; the two fades split Lifetime as 7.5% and 92.5%
			// (0.1125 s and 1.3875 s for 1.5 s), so both finish together.
			parallelCommand.Add(new TransformScaleCommand(Label.transform, Vector3.one * 2f, Lifetime, EaseType.BackOut));

			var queueCommand2 = new QueueCommand();
			queueCommand2.Add(new UITextMeshProFadeCommand(Label, 1f, Lifetime * 0.075f, EaseType.QuadOut));
			queueCommand2.Add(new UITextMeshProFadeCommand(Label, 0f, Lifetime * 0.925f, EaseType.Linear));
			parallelCommand.Add(queueCommand2);
			queueCommand.Add(parallelCommand);

			// Callbacks
			queueCommand.AddCompleteHandler(_ => OnComplete?.Invoke(construction));

			return queueCommand;
		}
	}
}
