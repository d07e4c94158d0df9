/*
 * A sound-text animation asset. It places and swings the label at random, waits 0 to 1.5 s and
 * plays the sound. The label then pops from half size to full size while fading in, and keeps
 * growing to 1.5 while fading out.
 */
using Tokyo.Command;
using Tokyo.Math;
using UnityEngine;

namespace CALLENEX.SoundText
{
    [CreateAssetMenu(fileName = "SplashSoundTextAnimation", menuName = "CALLENEX/Data/SoundTextAnimation/SplashSoundTextAnimation", order = 1)]
    public class SplashSoundTextAnimation : BasicSoundTextAnimation
    {
        public override QueueCommand GetSequence()
        {
            // Kept for this item: the next Init sets the shared asset's Label and construction.
            var label = Label;
            var construction = _baseConstruction;
            AddRandomPosition();
            AddRandomSwingRotation();

            // The start scale is reset each run, so a reused label does not begin at the previous
            // run's scale of 1.5.
            Label.transform.localScale = Vector3.one * 0.5f;

            QueueCommand queue = new QueueCommand();
            queue.Add(new DelayCommand(Random.Range(0f, 1.5f)));
            queue.Add(new CallbackCommand(() => PlaySFX(label)));

            ParallelCommand parallel0 = new ParallelCommand();
            // The pop takes 10% of Lifetime and the grow-and-fade 90%, which adds up to Lifetime
            // after the delay.
            parallel0.Add(new UITextMeshProFadeCommand(Label, 1f, Lifetime * 0.1f, EaseType.EaseInOutSine));
            parallel0.Add(new TransformScaleCommand(Label.transform, Vector3.one, Lifetime * 0.1f, EaseType.EaseInOutExpo));

            queue.Add(parallel0);

            ParallelCommand parallel1 = new ParallelCommand();
            parallel1.Add(new UITextMeshProFadeCommand(Label, 0f, Lifetime * 0.9f, EaseType.EaseOutCubic));
            parallel1.Add(new TransformScaleCommand(Label.transform, Vector3.one * 1.5f, Lifetime * 0.9f, EaseType.EaseInOutExpo));

            queue.Add(parallel1);
            queue.AddCompleteHandler(_ => {
                OnComplete?.Invoke(construction);
            });

            return queue;
        }

    }
}
