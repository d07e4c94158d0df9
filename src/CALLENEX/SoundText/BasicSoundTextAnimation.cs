using CALLENEX.Audio;
using System;
using TMPro;
using Tokyo.Command;
using Tokyo.Math;
using UnityEngine;

namespace CALLENEX.SoundText
{
	/// <summary>
	/// Base data asset for a label animation, shared by every item that shows it. Init must run
	/// before GetSequence, which keeps that item's Label and construction for its own sequence.
	/// </summary>
	public class BaseSoundTextAnimation : BaseDataSO
	{
		public Action<BaseConstruction> OnComplete;

		[SerializeField] private AudioClip _clip;

		protected BaseConstruction _baseConstruction;

		[field: SerializeField] public float Lifetime { get; protected set; } = 1.5f;
		[field: SerializeField] public AudioBridge AudioBridge { get; private set; }

		public TextMeshPro Label { get; private set; }

		public override void OnValidate()
		{
			// The ID comes from the asset name in lower case, so renaming the asset changes the ID
			// and the localization term.
			ID = "soundtextanimation." + name.ToLower();
		}
		public override string LocTerm() => "SoundTextAnimation/" + ID;


		public virtual void Init(BaseConstruction baseConstruction, TextMeshPro label)
		{
			_baseConstruction = baseConstruction;
			Label = label;

			Label.alpha = 0f;
			Label.transform.localPosition = Vector3.zero;
			Label.transform.localScale = Vector3.one;
			// Rotation is reset on the parent, which is also where AddRandomSwingRotation applies
			// its tilt.
			Label.transform.parent.localRotation = Quaternion.identity;
		}
		/// <summary>
		/// Returns null in the base class. Only subclasses build a sequence.
		/// </summary>
		public virtual QueueCommand GetSequence() => null;

		protected void PlaySFX(TextMeshPro label)
		{
			AudioBridge.Play(_clip,label.transform.position);
		}
		protected void AddRandomPosition()
		{
			// Adds an offset of up to 0.1 units from the position set in Init.
			Label.transform.localPosition += (Vector3)UnityEngine.Random.insideUnitCircle * 0.1f;
		}
		protected void AddRandomSwingRotation()
		{
			var euler = Quaternion.identity.eulerAngles;
			// Euler angles of identity are zero, so the result is a random Z tilt between −10° and
			// 10°.
			Label.transform.parent.localRotation = Quaternion.Euler(new Vector3(euler.x, euler.y, euler.z + UnityEngine.Random.Range(-10f, 10f)));
		}
	}

	[CreateAssetMenu(menuName = "CALLENEX/Data/SoundTextAnimation/BasicSoundTextAnimation", fileName = "BasicSoundTextAnimation", order = 0)]
	public class BasicSoundTextAnimation : BaseSoundTextAnimation
	{
		/// <summary>
		/// After a random delay of up to 1 s, plays the sound, then fades in for half of Lifetime
		/// and out for the other half.
		/// </summary>
		public override QueueCommand GetSequence()
		{
			// Kept for this item: the next Init sets the shared asset's Label and construction.
			var label = Label;
			var construction = _baseConstruction;
			// Command
			var queueCommand = new QueueCommand();
			queueCommand.Add(new DelayCommand(UnityEngine.Random.Range(0f, 1f)));
			queueCommand.Add(new CallbackCommand(() => PlaySFX(label)));
			queueCommand.Add(new UITextMeshProFadeCommand(Label, 1f, Lifetime * 0.5f));
			queueCommand.Add(new UITextMeshProFadeCommand(Label, 0f, Lifetime * 0.5f));

			// Callbacks
			queueCommand.AddCompleteHandler(_ => OnComplete?.Invoke(construction));

			return queueCommand;
		}
	}
}
