/*
 * Shows a unit's level and whether it can be upgraded. The level comes from the upgrade record for
 * persons or from the item upgrade manager for items. The icon hides when the unit is at level 0
 * and no upgrade is available.
 */
using UnityEngine;
using UnityEngine.UI;

public class UnitLevelIcon : MonoBehaviour
{
	public void Init(CreatureTemplate.CreatureType unitId)
	{
		int level = 0;
		if (UnitsManager.IsHumanPerson(unitId))
		{
			UnitUpgradeManager.UnitUpgradeRecord record = UnitUpgradeManager.Instance.GetRecord(unitId);
			if (record != null)
			{
				level = record.CurrentRank;
			}
		}
		else if (UnitsManager.IsHumanItem(unitId))
		{
			level = BattleItemUpgradeManager.Instance.GetCurrentLevel(unitId);
		}
		bool canUpgrade = UnitsManager.Instance.CanUpgradeHumanUnit(unitId);
		if (!canUpgrade && level == 0)
		{
			base.gameObject.SetActive(false);
			return;
		}
		base.gameObject.SetActive(true);
		// Section 1 with the move tween marks an upgradable unit; section 0 with the tween off
		// shows a plain level.
		this.selectorLevelIcon.ActiveSectionIndex = ((!canUpgrade) ? 0 : 1);
		this.tweenMoveLevelGroup.enabled = canUpgrade;
		if (level == 0)
		{
			this.lvlText.gameObject.SetActive(false);
		}
		else
		{
			this.lvlText.gameObject.SetActive(true);
			this.lvlText.text = level.ToString();
			OutlineV2 outline = this.lvlText.GetComponent<OutlineV2>();
			outline.EffectColor = ((!canUpgrade) ? new Color32(0, 136, 189, 128) : (Color32)Colors.DarkOutlineText);
		}
	}

	[SerializeField]
	private RectTransform groupLevelIcon;

	[SerializeField]
	private SectionSelector selectorLevelIcon;

	[SerializeField]
	private TextV2 lvlText;

	[SerializeField]
	private DOAnchorPos tweenMoveLevelGroup;
}
