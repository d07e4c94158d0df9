/*
 * A sound-text animation asset. It places and swings the label at random, waits 1 to 3 s, plays
 * the sound, then fades the label in and out over half of Lifetime each.
 */
using Tokyo.Command;
using Tokyo.Math;
using UnityEngine;

namespace CALLENEX.SoundText
{
    [CreateAssetMenu(fileName = "MeeeSoundTextAnimation", menuName = "CALLENEX/Data/SoundTextAnimation/MeeeSoundTextAnimation", order = 1)]
    public class MeeeSoundTextAnimation : BasicSoundTextAnimation
    {
        public override QueueCommand GetSequence()
        {
            // Kept for this item: the next Init sets the shared asset's Label and construction.
            var label = Label;
            var construction = _baseConstruction;
            AddRandomPosition();
            AddRandomSwingRotation();

            QueueCommand queue = new QueueCommand();
            queue.Add(new DelayCommand(Random.Range(1f, 3f)));
            queue.Add(new CallbackCommand(() => PlaySFX(label)));
            // The two fades run one after the other, not in parallel, so the run lasts exactly
            // Lifetime after the delay.
            queue.Add(new UITextMeshProFadeCommand(Label, 1f, Lifetime * 0.5f));
            queue.Add(new UITextMeshProFadeCommand(Label, 0f, Lifetime * 0.5f));
            queue.AddCompleteHandler(_ => {
                OnComplete?.Invoke(construction);
            });

            return queue;
        }
    }
}
