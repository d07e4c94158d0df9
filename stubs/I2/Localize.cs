// Stand-in for I2 Localization: the Localize component, writing its term's translation into the TextMesh Pro text beside it.
using System;
using TMPro;
using UnityEngine;

namespace I2.Loc
{
	/// <summary>
	/// Localizes when enabled, when its term is set and when LocalizeAll runs: the term's
	/// translation goes to MainTranslation, the callback (if set) may change it, then parameters
	/// are filled and TermSuffix is added. An unknown term leaves the text as it is.
	/// </summary>
	public class Localize : MonoBehaviour
	{
		/// <summary>The translation being built, readable and writable by the callback.</summary>
		public static string MainTranslation;
		public static string CallBackTerm;
		public static Localize CurrentLocalizeComponent;

		public string mTerm = string.Empty;
		public string TermSuffix = string.Empty;
		public EventCallback LocalizeCallBack = new EventCallback();

		[NonSerialized] public ILocalizeTarget mLocalizeTarget;

		public string Term
		{
			get => mTerm;
			set => SetTerm(value);
		}

		public void SetTerm(string primary)
		{
			if (!string.IsNullOrEmpty(primary))
			{
				mTerm = primary;
			}

			OnLocalize(true);
		}

		private void OnEnable()
		{
			OnLocalize();
		}

		/// <summary>
		/// Without Force, a disabled component or inactive object is skipped.
		/// </summary>
		public void OnLocalize(bool Force = false)
		{
			if (!Force && (!enabled || !gameObject.activeInHierarchy))
			{
				return;
			}

			if (string.IsNullOrEmpty(mTerm))
			{
				return;
			}

			FindTarget();
			MainTranslation = LocalizationManager.GetTranslation(mTerm);
			if (LocalizeCallBack.HasCallback())
			{
				CallBackTerm = mTerm;
				CurrentLocalizeComponent = this;
				LocalizeCallBack.Execute(this);
			}

			var translation = LocalizationManager.ApplyLocalizationParams(MainTranslation, gameObject);
			if (translation != null)
			{
				mLocalizeTarget?.DoLocalize(translation + TermSuffix);
			}
		}

		private void FindTarget()
		{
			if (mLocalizeTarget != null && mLocalizeTarget.IsValid)
			{
				return;
			}

			var ugui = GetComponent<TextMeshProUGUI>();
			if (ugui != null)
			{
				mLocalizeTarget = new LocalizeTarget_TextMeshPro_UGUI { mTarget = ugui };
				return;
			}

			var label = GetComponent<TextMeshPro>();
			mLocalizeTarget = label != null ? new LocalizeTarget_TextMeshPro_Label { mTarget = label } : null;
		}
	}

	public abstract class ILocalizeTarget
	{
		internal abstract bool IsValid { get; }

		internal abstract void DoLocalize(string translation);
	}

	public abstract class LocalizeTarget<T> : ILocalizeTarget where T : TMP_Text
	{
		public T mTarget;

		internal override bool IsValid => mTarget != null;

		internal override void DoLocalize(string translation) => mTarget.text = translation;
	}

	public class LocalizeTarget_TextMeshPro_UGUI : LocalizeTarget<TextMeshProUGUI>
	{
	}

	public class LocalizeTarget_TextMeshPro_Label : LocalizeTarget<TextMeshPro>
	{
	}
}
