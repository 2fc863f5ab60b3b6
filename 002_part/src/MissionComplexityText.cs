/*
 * Label for a mission's complexity. The text comes from localization and the colour from a
 * per-complexity table, while the Format picks the alignment and outline colour for the screen it
 * appears on.
 */
using System;
using UnityEngine;

public class MissionComplexityText : MonoBehaviour
{
	private void Awake()
	{
		// Both components must be on this object for InitForMission to work.
		this.complexityLabel = base.gameObject.GetComponent<TextV2>();
		this.outline = base.gameObject.GetComponent<OutlineV2>();
	}

	public void SetActive(bool isOn)
	{
		base.gameObject.SetActive(isOn);
	}

	public void InitForMission(MissionInfo missionInfo, MissionComplexityText.Format format)
	{
		this.SetActive(true);
		switch (format)
		{
		case MissionComplexityText.Format.EnterTheBattle:
			this.complexityLabel.alignment = TextAnchor.UpperLeft;
			this.outline.EffectColor = Colors.GrayOutlineText;
			break;
		case MissionComplexityText.Format.BattleMenus:
			this.complexityLabel.alignment = TextAnchor.UpperCenter;
			this.outline.EffectColor = Colors.DarkOutlineText;
			break;
		// Format.None and any other value are rejected, so callers must pass one of the two screen
		// formats.
		default:
			throw new Exception("Unexpected format for MissionComplexityText: " + format);
		}
		this.complexityLabel.text = LocalizationManager.Instance.Get(string.Format("quest.complexity.{0}", missionInfo.MissionComplexity));
		this.complexityLabel.color = Colors.MissionComplexitiesColors[missionInfo.MissionComplexity];
	}

	private TextV2 complexityLabel;

	private OutlineV2 outline;

	public enum Format
	{
		None,
		EnterTheBattle,
		BattleMenus
	}
}
