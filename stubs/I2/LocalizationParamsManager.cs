// Stand-in for I2 Localization: a component holding parameter values for the Localize components on its object.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace I2.Loc
{
	public class LocalizationParamsManager : MonoBehaviour, ILocalizationParamsManager
	{
		[Serializable]
		public struct ParamValue
		{
			public string Name;
			public string Value;
		}

		public List<ParamValue> _Params = new List<ParamValue>();

		public string GetParameterValue(string Param)
		{
			foreach (var param in _Params)
			{
				if (param.Name == Param)
				{
					return param.Value;
				}
			}

			return null;
		}

		/// <summary>
		/// With localize, the Localize components on this object are localized again at once.
		/// </summary>
		public void SetParameterValue(string ParamName, string ParamValue, bool localize = true)
		{
			var index = _Params.FindIndex(p => p.Name == ParamName);
			var param = new ParamValue { Name = ParamName, Value = ParamValue };
			if (index >= 0)
			{
				_Params[index] = param;
			}
			else
			{
				_Params.Add(param);
			}

			if (localize)
			{
				foreach (var localizeComponent in GetComponents<Localize>())
				{
					localizeComponent.OnLocalize(true);
				}
			}
		}
	}
}
