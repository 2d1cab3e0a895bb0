// Engine stand-in: UI controls (Selectable, Button, Toggle, ToggleGroup, Slider)
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Selectable : MonoBehaviour
	{
		[SerializeField] bool m_Interactable = true;
		public Graphic targetGraphic;

		public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
		public Image image { get { return targetGraphic as Image; } set { targetGraphic = value; } }
		/// <summary>Interactable, and no CanvasGroup above forbids it.</summary>
		public virtual bool IsInteractable()
		{
			if (!m_Interactable) return false;
			for (var t = transform; t != null; t = t.parent)
			{
				var g = t.GetComponent<CanvasGroup>();
				if (g != null && g.enabled && !g.interactable) return false;
				if (g != null && g.ignoreParentGroups) break;
			}
			return true;
		}
		public virtual void Select() { }
	}

	public class Button : Selectable, EventSystems.IPointerClickHandler
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }
		[SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
		public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

		/// <summary>A press on the button: clicks when active and interactable.</summary>
		public virtual void OnPointerClick(EventSystems.PointerEventData eventData)
		{
			if (isActiveAndEnabled && IsInteractable()) m_OnClick.Invoke();
		}
	}

	public class Toggle : Selectable
	{
		[Serializable] public class ToggleEvent : UnityEvent<bool> { }
		public ToggleEvent onValueChanged = new ToggleEvent();
		[SerializeField] ToggleGroup m_Group;
		[SerializeField] bool m_IsOn = true;
		public Graphic graphic;

		public ToggleGroup group
		{
			get { return m_Group; }
			set { m_Group = value; if (value != null && m_IsOn) value.NotifyToggleOn(this); }
		}
		internal void SwitchOff() { if (!m_IsOn) return; m_IsOn = false; onValueChanged.Invoke(false); }
		public bool isOn
		{
			get { return m_IsOn; }
			set
			{
				if (m_IsOn == value) return;
				if (!value && m_Group != null && !m_Group.allowSwitchOff && m_Group.ActiveToggles().Count() == 1) return;
				m_IsOn = value;
				if (value && m_Group != null) m_Group.NotifyToggleOn(this);
				onValueChanged.Invoke(value);
			}
		}
	}

	public class ToggleGroup : MonoBehaviour
	{
		public bool allowSwitchOff;
		internal void NotifyToggleOn(Toggle on)
		{
			foreach (var t in Toggles().Where(t => t != on && t.isOn).ToList()) { t.SwitchOff(); }
		}
		IEnumerable<Toggle> Toggles() { return Object.FindObjectsOfType<Toggle>().Where(t => t.group == this); }
		public IEnumerable<Toggle> ActiveToggles() { return Toggles().Where(t => t.isOn); }
		public bool AnyTogglesOn() { return ActiveToggles().Any(); }
		public void SetAllTogglesOff() { foreach (var t in ActiveToggles().ToList()) t.SwitchOff(); }
	}

	public class Slider : Selectable
	{
		[Serializable] public class SliderEvent : UnityEvent<float> { }
		public SliderEvent onValueChanged = new SliderEvent();
		public float minValue = 0f;
		public float maxValue = 1f;
		public bool wholeNumbers;
		[SerializeField] float m_Value;

		public float value
		{
			get { return m_Value; }
			set
			{
				var v = Mathf.Clamp(value, minValue, maxValue);
				if (wholeNumbers) v = Mathf.Round(v);
				if (v == m_Value) return;
				m_Value = v;
				onValueChanged.Invoke(v);
			}
		}
		public float normalizedValue
		{
			get { return maxValue == minValue ? 0f : Mathf.InverseLerp(minValue, maxValue, m_Value); }
			set { this.value = Mathf.Lerp(minValue, maxValue, value); }
		}
	}
}
