// Engine stand-in: UI text entry (InputField) and choice list (Dropdown)
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class InputField : Selectable
	{
		[Serializable] public class OnChangeEvent : UnityEvent<string> { }
		public OnChangeEvent onValueChanged = new OnChangeEvent();
		[SerializeField] string m_Text = "";

		public string text
		{
			get { return m_Text; }
			set
			{
				var v = value ?? "";
				if (v == m_Text) return;
				m_Text = v;
				onValueChanged.Invoke(v);
			}
		}
	}

	public class Dropdown : Selectable
	{
		[Serializable]
		public class OptionData
		{
			public string text;
			public OptionData() { }
			public OptionData(string text) { this.text = text; }
		}
		[Serializable] public class DropdownEvent : UnityEvent<int> { }

		public DropdownEvent onValueChanged = new DropdownEvent();
		public List<OptionData> options = new List<OptionData>();
		[SerializeField] Text m_CaptionText;
		[SerializeField] int m_Value;

		/// <summary>The label showing the chosen option (a "Label" child is made when none was wired).</summary>
		public Text captionText
		{
			// This makes a "Label" child when none is wired, while Unity's captionText simply
			// returns null.
			get
			{
				if (m_CaptionText == null)
				{
					var label = new GameObject("Label");
					label.transform.SetParent(transform, false);
					m_CaptionText = label.AddComponent<Text>();
					RefreshShownValue();
				}
				return m_CaptionText;
			}
			set { m_CaptionText = value; RefreshShownValue(); }
		}

		public int value
		{
			get { return m_Value; }
			set
			{
				var v = options.Count == 0 ? 0 : Mathf.Clamp(value, 0, options.Count - 1);
				if (v == m_Value) return;
				m_Value = v;
				RefreshShownValue();
				onValueChanged.Invoke(v);
			}
		}

		public void RefreshShownValue()
		{
			if (m_CaptionText != null) m_CaptionText.text = m_Value < options.Count ? options[m_Value].text ?? "" : "";
		}
		public void AddOptions(List<string> texts) { foreach (var t in texts) options.Add(new OptionData(t)); RefreshShownValue(); }
	}
}
