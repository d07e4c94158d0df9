/*
 * A sound-text animation asset. It waits a fixed 0.2 s, plays the sound, moves the label toward
 * zero while it fades in, then moves it toward 0.2 to the right while it fades out.
 */
using Tokyo.Command;
using Tokyo.Math;
using UnityEngine;

namespace CALLENEX.SoundText
{
    [CreateAssetMenu(fileName = "CrunchSoundTextAnimation", menuName = "CALLENEX/Data/SoundTextAnimation/CrunchSoundTextAnimation", order = 1)]
    public class CrunchSoundTextAnimation : BaseSoundTextAnimation
    {
        public override QueueCommand GetSequence()
        {
            // Kept for this item: the next Init sets the shared asset's Label and construction.
            var label = Label;
            var construction = _baseConstruction;
            // The start point is set directly, not offset, and no random position or swing is
            // applied, so every run starts from the same place.
            Label.transform.localPosition = Vector3.left * 0.2f; // custom property
            QueueCommand queue = new QueueCommand();
            queue.Add(new DelayCommand(0.2f));
            queue.Add(new CallbackCommand(() => PlaySFX(label)));
            ParallelCommand parallel0 = new ParallelCommand();
            // Each of the two parallel halves takes Lifetime * 0.5, so after the delay the whole
            // run lasts exactly Lifetime.
            parallel0.Add(new UITextMeshProFadeCommand(Label, 1f, Lifetime * 0.5f));
            parallel0.Add(new TransformMoveCommand(Label.transform, Vector3.zero, true, Lifetime * 0.5f));
            queue.Add(parallel0);
            ParallelCommand parallel1 = new ParallelCommand();
            parallel1.Add(new UITextMeshProFadeCommand(Label, 0f, Lifetime * 0.5f));
            parallel1.Add(new TransformMoveCommand(Label.transform, Vector3.right * 0.2f, true, Lifetime * 0.5f));
            queue.Add(parallel1);
            queue.AddCompleteHandler(_ => {
                OnComplete?.Invoke(construction);
            });

            return queue;
        }
    }
}
