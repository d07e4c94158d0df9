/*
 * A sound-text animation asset. It shifts the label half a unit left of its random spot, waits 0
 * to 1.5 s and plays the sound. It then jerks the label sideways three times, dimming it to 0.25
 * alpha and restoring it each time, and finally fades it out. Every step pairs a move and a fade
 * of the same length and ease, so the two stay in step.
 */
using Tokyo.Command;
using Tokyo.Math;
using UnityEngine;

namespace CALLENEX.SoundText
{
    [CreateAssetMenu(fileName = "RrrrSoundTextAnimation", menuName = "CALLENEX/Data/SoundTextAnimation/RrrrSoundTextAnimation", order = 1)]
    public class RrrrSoundTextAnimation : BasicSoundTextAnimation
    {
        public override QueueCommand GetSequence()
        {
            // Kept for this item: the next Init sets the shared asset's Label and construction.
            var label = Label;
            var construction = _baseConstruction;
            AddRandomPosition();
            AddRandomSwingRotation();

            // Added after AddRandomPosition, so it offsets the random spot instead of replacing
            // it.
            Label.transform.localPosition += Vector3.left * 0.5f; // custom property
            QueueCommand sequence = new QueueCommand();
            sequence.Add(new DelayCommand(Random.Range(0f, 1.5f)));
            sequence.Add(new CallbackCommand(() => PlaySFX(label)));

            // The phases take 0.15, 0.1, 0.2, 0.1, 0.2, 0.1 and 0.15 of Lifetime. These add up to
            // 1, so the shaking and the final fade fill exactly Lifetime after the delay.
            ParallelCommand parallelA1 = new ParallelCommand();
            // Moves toward +0.5 use EaseOutCirc and slow down at the end. Moves toward -0.5 use
            // EaseInCirc and speed up toward the end.
            parallelA1.Add(new TransformMoveCommand(Label.transform, Vector3.right*0.5f, true, Lifetime * 0.15f, EaseType.EaseOutCirc));
            parallelA1.Add(new UITextMeshProFadeCommand(Label, 0.25f, Lifetime * 0.15f, EaseType.EaseOutCirc));
            sequence.Add(parallelA1);
            ParallelCommand parallelB1 = new ParallelCommand();
            parallelB1.Add(new TransformMoveCommand(Label.transform, Vector3.right * -0.5f, true, Lifetime * 0.1f, EaseType.EaseInCirc));
            parallelB1.Add(new UITextMeshProFadeCommand(Label, 1f, Lifetime * 0.1f, EaseType.EaseInCirc));
            sequence.Add(parallelB1);
            
            ParallelCommand parallelA2 = new ParallelCommand();
            parallelA2.Add(new TransformMoveCommand(Label.transform, Vector3.right*0.5f, true, Lifetime * 0.2f, EaseType.EaseOutCirc));
            parallelA2.Add(new UITextMeshProFadeCommand(Label, 0.25f, Lifetime * 0.2f, EaseType.EaseOutCirc));
            sequence.Add(parallelA2);
            ParallelCommand parallelB2 = new ParallelCommand();
            parallelB2.Add(new TransformMoveCommand(Label.transform, Vector3.right * -0.5f, true, Lifetime * 0.1f, EaseType.EaseInCirc));
            parallelB2.Add(new UITextMeshProFadeCommand(Label, 1f, Lifetime * 0.1f, EaseType.EaseInCirc));
            sequence.Add(parallelB2);

            ParallelCommand parallelA3 = new ParallelCommand();
            parallelA3.Add(new TransformMoveCommand(Label.transform, Vector3.right * 0.5f, true, Lifetime * 0.2f, EaseType.EaseOutCirc));
            parallelA3.Add(new UITextMeshProFadeCommand(Label, 0.25f, Lifetime * 0.2f, EaseType.EaseOutCirc));
            sequence.Add(parallelA3);
            ParallelCommand parallelB3 = new ParallelCommand();
            parallelB3.Add(new TransformMoveCommand(Label.transform, Vector3.right * -0.5f, true, Lifetime * 0.1f, EaseType.EaseInCirc));
            parallelB3.Add(new UITextMeshProFadeCommand(Label, 1f, Lifetime * 0.1f, EaseType.EaseInCirc));
            sequence.Add(parallelB3);

            ParallelCommand parallelB = new ParallelCommand();
            // The last phase heads to zero and fades fully to 0, so the label is invisible when
            // OnComplete fires.
            parallelB.Add(new TransformMoveCommand(Label.transform, Vector3.zero, true, Lifetime * 0.15f, EaseType.EaseOutCirc));
            parallelB.Add(new UITextMeshProFadeCommand(Label, 0f, Lifetime * 0.15f, EaseType.EaseOutCirc));
            sequence.Add(parallelB);

            sequence.AddCompleteHandler(_ => {
                OnComplete?.Invoke(construction);
            });

            return sequence;
        }
    }
}
