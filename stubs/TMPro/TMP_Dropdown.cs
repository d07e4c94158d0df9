// Stand-in for TextMesh Pro's dropdown: options and value kept, onValueChanged fired on a change.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
	public class TMP_Dropdown : Selectable
	{
		[Serializable]
		public class OptionData
		{
			[SerializeField] private string m_Text;

			public OptionData(string text)
			{
				m_Text = text;
			}

			public string text { get => m_Text; set => m_Text = value; }
		}

		[Serializable]
		public class DropdownEvent : UnityEvent<int>
		{
		}

		[SerializeField] private int m_Value;
		[SerializeField] private List<OptionData> m_Options = new List<OptionData>();
		[SerializeField] private DropdownEvent m_OnValueChanged = new DropdownEvent();

		public List<OptionData> options { get => m_Options; set => m_Options = value; }
		public DropdownEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }

		// Clamped to the options; listeners hear only a change, and nothing while there are no options.
		public int value
		{
			get => m_Value;
			set
			{
				if (value == m_Value || m_Options.Count == 0)
				{
					return;
				}

				m_Value = Mathf.Clamp(value, 0, m_Options.Count - 1);
				m_OnValueChanged.Invoke(m_Value);
			}
		}
	}
}
