/*
 * A sound-text animation asset. It places and swings the label at random and waits 0 to 1.5 s.
 * Then it plays the sound and grows the label from 1.2 to 2 times scale over Lifetime, while the
 * label flashes in and slowly fades out.
 */
using Tokyo.Command;
using Tokyo.Math;
using UnityEngine;

namespace CALLENEX.SoundText
{
    [CreateAssetMenu(fileName = "KnockSoundTextAnimation", menuName = "CALLENEX/Data/SoundTextAnimation/KnockSoundTextAnimation", order = 1)]
    public class KnockSoundTextAnimation : BaseSoundTextAnimation
    {
        public override QueueCommand GetSequence()
        {
            // Kept for this item: the next Init sets the shared asset's Label and construction.
            var label = Label;
            var construction = _baseConstruction;
            AddRandomPosition();
            AddRandomSwingRotation();

            // The start scale is reset on every GetSequence, so a reused label does not begin at
            // the previous run's scale of 2.
            Label.transform.localScale = Vector3.one * 1.2f;

            QueueCommand queue = new QueueCommand();
            queue.Add(new DelayCommand(Random.Range(0f, 1.5f)));
            queue.Add(new CallbackCommand(() => PlaySFX(label)));

            ParallelCommand parallel0 = new ParallelCommand();
            parallel0.Add(new TransformScaleCommand(Label.transform, Vector3.one * 2, Lifetime, EaseType.EaseInOutExpo));

            // The fade-in (7.5% of Lifetime) and fade-out (92.5%) run in their own sub-queue.
            // Together they take exactly Lifetime and end with the scale tween.
            QueueCommand sub0 = new QueueCommand();
            sub0.Add(new UITextMeshProFadeCommand(Label, 1f, Lifetime * 0.075f, EaseType.EaseInOutSine));
            sub0.Add(new UITextMeshProFadeCommand(Label, 0f, Lifetime * 0.925f, EaseType.EaseOutCubic));
            parallel0.Add(sub0);

            queue.Add(parallel0);
            queue.AddCompleteHandler(_ => {
                OnComplete?.Invoke(construction);
            });

            return queue;
        }

    }
}
