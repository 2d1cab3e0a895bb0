// Engine stand-in: UI controls (Selectable, Button, Toggle, Slider)
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Selectable : MonoBehaviour
	{
		[SerializeField] bool m_Interactable = true;

		public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
		/// <summary>
		/// Only the control's own flag counts here, while Unity also requires parent CanvasGroups
		/// to allow interaction.
		/// </summary>
		public virtual bool IsInteractable() { return m_Interactable; }
	}

	public class Button : Selectable, EventSystems.IPointerClickHandler
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }
		[SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
		public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

		/// <summary>A press on the button: clicks when active and interactable.</summary>
		public virtual void OnPointerClick(EventSystems.PointerEventData eventData)
		{
			// Any pointer button clicks here, while Unity's Button reacts only to the left button.
			if (isActiveAndEnabled && IsInteractable()) m_OnClick.Invoke();
		}
	}

	public class Toggle : Selectable
	{
		[Serializable] public class ToggleEvent : UnityEvent<bool> { }
		public ToggleEvent onValueChanged = new ToggleEvent();
		[SerializeField] bool m_IsOn = true;

		public bool isOn
		{
			get { return m_IsOn; }
			set
			{
				if (m_IsOn == value) return;
				m_IsOn = value;
				onValueChanged.Invoke(value);
			}
		}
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
	}
}
