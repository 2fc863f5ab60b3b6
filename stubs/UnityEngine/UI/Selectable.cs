// Stand-ins for UnityEngine.UI's controls: Selectable, Navigation, Button, Toggle, ToggleGroup and
// InputField. Their events are working UnityEvents: a host or test clicks a button with
// button.onClick.Invoke() (IsInteractable() tells whether a player could).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[Serializable]
	public struct Navigation
	{
		public enum Mode { None = 0, Horizontal = 1, Vertical = 2, Automatic = 3, Explicit = 4 }

		public Mode mode { get; set; }

		public static Navigation defaultNavigation { get { return new Navigation { mode = Mode.Automatic }; } }
	}

	public class Selectable : UIBehaviour
	{
		public enum Transition { None, ColorTint, SpriteSwap, Animation }

		[SerializeField] bool m_Interactable = true;
		[SerializeField] Transition m_Transition = Transition.ColorTint;
		[SerializeField] Navigation m_Navigation = Navigation.defaultNavigation;

		public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }

		public Transition transition { get { return m_Transition; } set { m_Transition = value; } }

		public Navigation navigation { get { return m_Navigation; } set { m_Navigation = value; } }

		/// <summary>Interactable itself and not blocked by a CanvasGroup above it.</summary>
		public virtual bool IsInteractable() { return m_Interactable && CanvasGroup.AllowsInteraction(transform); }
	}

	public class Button : Selectable
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent { }

		[SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

		public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }
	}

	public class Toggle : Selectable
	{
		[Serializable]
		public class ToggleEvent : UnityEvent<bool> { }

		[SerializeField] ToggleGroup m_Group;
		[SerializeField] bool m_IsOn;
		public ToggleEvent onValueChanged = new ToggleEvent();

		/// <summary>Setting a new value raises onValueChanged; in a group, turning one on turns the others off.</summary>
		public bool isOn { get { return m_IsOn; } set { Set(value, true); } }

		public ToggleGroup group
		{
			get { return m_Group; }
			set { SetToggleGroup(value, true); }
		}

		internal void SetIsOnWithoutNotify(bool value) { Set(value, false); }

		protected override void OnEnable()
		{
			base.OnEnable();
			SetToggleGroup(m_Group, false);
		}

		protected override void OnDisable()
		{
			SetToggleGroup(null, false);
			base.OnDisable();
		}

		void SetToggleGroup(ToggleGroup newGroup, bool setMemberValue)
		{
			if (m_Group != null) m_Group.UnregisterToggle(this);
			if (setMemberValue) m_Group = newGroup;
			if (newGroup != null && IsActive()) newGroup.RegisterToggle(this);
			if (newGroup != null && isOn && IsActive()) newGroup.NotifyToggleOn(this);
		}

		void Set(bool value, bool sendCallback)
		{
			if (m_IsOn == value) return;
			// Unity also requires the group to be active and enabled, but this stub checks only
			// the toggle's IsActive(), so a disabled ToggleGroup still turns the others off or
			// keeps the last one on.
			m_IsOn = value;
			// The last toggle on in a group that doesn't allow switching off stays on.
			if (m_Group != null && IsActive() && (m_IsOn || !m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff))
			{
				m_IsOn = true;
				m_Group.NotifyToggleOn(this, sendCallback);
			}
			if (sendCallback) onValueChanged.Invoke(m_IsOn);
		}
	}

	public class ToggleGroup : UIBehaviour
	{
		[SerializeField] bool m_AllowSwitchOff;
		readonly List<Toggle> toggles = new List<Toggle>();

		public bool allowSwitchOff { get { return m_AllowSwitchOff; } set { m_AllowSwitchOff = value; } }

		internal void RegisterToggle(Toggle toggle)
		{
			if (!toggles.Contains(toggle)) toggles.Add(toggle);
		}

		internal void UnregisterToggle(Toggle toggle) { toggles.Remove(toggle); }

		/// <summary>Turns the group's other toggles off (raising their events when sendCallback).</summary>
		public void NotifyToggleOn(Toggle toggle, bool sendCallback = true)
		{
			// Unity throws an ArgumentException when the toggle is null or not in the group, but
			// this stub skips that check.
			foreach (var t in toggles.ToArray())
			{
				if (t == toggle) continue;
				if (sendCallback) t.isOn = false; else t.SetIsOnWithoutNotify(false);
			}
		}

		internal bool AnyTogglesOn() { return toggles.Any(t => t.isOn); }

		public void SetAllTogglesOff(bool sendCallback = true)
		{
			var oldAllowSwitchOff = m_AllowSwitchOff;
			m_AllowSwitchOff = true;
			foreach (var t in toggles.ToArray())
			{
				if (sendCallback) t.isOn = false; else t.SetIsOnWithoutNotify(false);
			}
			m_AllowSwitchOff = oldAllowSwitchOff;
		}
	}

	public class InputField : Selectable
	{
		[Serializable]
		public class OnChangeEvent : UnityEvent<string> { }

		[SerializeField] string m_Text = string.Empty;
		[SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();

		/// <summary>A new value raises onValueChanged.</summary>
		public string text
		{
			get { return m_Text; }
			set
			{
				value = value ?? string.Empty;
				if (m_Text == value) return;
				m_Text = value;
				m_OnValueChanged.Invoke(m_Text);
			}
		}

		public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
	}
}
