/*
 * A sound-text animation asset. It starts the label half a unit right of its random spot and fades
 * it in while moving it toward zero. Only after that does it play the sound, hold, and fade out.
 */
using Tokyo.Command;
using Tokyo.Math;
using UnityEngine;

namespace CALLENEX.SoundText
{
    [CreateAssetMenu(fileName = "ThawkSoundTextAnimation", menuName = "CALLENEX/Data/SoundTextAnimation/ThawkSoundTextAnimation", order = 1)]
    public class ThawkSoundTextAnimation : BaseSoundTextAnimation
    {
        public override QueueCommand GetSequence()
        {
            // Kept for this item: the next Init sets the shared asset's Label and construction.
            var label = Label;
            var construction = _baseConstruction;
            AddRandomPosition();
            AddRandomSwingRotation();

            // Added after AddRandomPosition, so it shifts the random spot instead of replacing it.
            Label.transform.localPosition += Vector3.right * 0.5f; // custom property
            QueueCommand queue = new QueueCommand();
            queue.Add(new DelayCommand(Random.Range(0f, 1.5f)));

            ParallelCommand parallel0 = new ParallelCommand();
            parallel0.Add(new UITextMeshProFadeCommand(Label, 1f, Lifetime * 0.15f, EaseType.EaseInOutSine));
            // The move ends at 0.1 of Lifetime, before the 0.15 fade-in does, so this parallel
            // step lasts 0.15.
            parallel0.Add(new TransformMoveCommand(Label.transform, Vector3.zero, true, Lifetime * 0.1f, EaseType.EaseOutBack));
            queue.Add(parallel0);
            
            queue.Add(new CallbackCommand(() => PlaySFX(label)));
            // The hold of 0.25 and the fade of 0.6, after the 0.15 entry, add up to exactly
            // Lifetime after the random delay.
            queue.Add(new DelayCommand(Lifetime * 0.25f, false));
            queue.Add(new UITextMeshProFadeCommand(Label, 0f, Lifetime * 0.6f, EaseType.EaseOutCubic));
            queue.AddCompleteHandler(_ => {
                OnComplete?.Invoke(construction);
            });

            return queue;
        }
    }
}
