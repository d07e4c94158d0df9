/*
 * One on-screen sound word that can be reused. Init binds a shared animation asset to this item's
 * text and construction, then starts the asset's command sequence. When that sequence finishes on
 * its own, Init's callback reports back. Stopping the sequence through DisposeItem or destruction
 * skips that report.
 */
using System;
using I2.Loc;
using Tokyo.Command;
using TMPro;
using UnityEngine;

namespace CALLENEX.SoundText
{
    public class SoundTextItem : MonoBehaviour
    {
        [SerializeField] private TextMeshPro _text;
        [SerializeField] private Localize _localize;

        private QueueCommand _sequence;
        public BaseSoundTextAnimation AnimationCommand { get; private set; }
        public BaseConstruction Construction { get; private set; }

        public void Init(BaseSoundTextAnimation baseSoundTextAnimation, BaseConstruction baseConstruction, Action<SoundTextItem> onSequenceCompleted = null)
        {
            AnimationCommand = baseSoundTextAnimation;
            Construction = baseConstruction;

            _text.color = baseConstruction.Config.BodyColor;
            // The colour comes from the construction's body colour, scaled by 0.65 on every
            // channel including alpha.
            _text.color *= 0.65f;
            gameObject.SetActive(true);

            // The term is assigned only when it differs, so a reused item with the same term is
            // left as it is.
            if (_localize.Term != baseSoundTextAnimation.LocTerm())
            {
                _localize.Term = baseSoundTextAnimation.LocTerm();    
            }
            
            // The asset is shared, so this call must come before GetSequence: it points the
            // asset's Label at this item's text.
            baseSoundTextAnimation.Init(baseConstruction, _text);
            gameObject.name = AnimationCommand.Label.text;

            // Ends any sequence still running from an earlier use before a new one is built.
            DisposeItem();
            
            _sequence = baseSoundTextAnimation.GetSequence();
            _sequence.AddCompleteHandler(cmd => {
                // Terminated runs skip the callback, so an item stopped by DisposeItem is not
                // handed back to the manager.
                if (!cmd.Terminated)
                {
                    onSequenceCompleted?.Invoke(this);
                }
            });
            _sequence.Execute();
        }

        private void OnDestroy()
        {
            DisposeItem();
        }

        public void DisposeItem()
        {
            _sequence?.TerminateCommand();
            _sequence = null;
        }
    }
}
