/*
 * Shows one battle deck entry as a unit icon that cannot be clicked, with a localized level
 * caption. The UnitButton comes from a prefab instance that is fetched lazily, so Awake and every
 * Init share the same instance.
 */
using UnityEngine;
using UnityEngine.UI;

public class BattleDeckMenuUnit : MonoBehaviour
{
	[SerializeField]
	private TextV2 levelText; // Inspector.
	[SerializeField]
	private PrefabInstance prefabInstanceUnitButton; // Inspector.

	private UnitButton unitButton;

	private string levelTextPrefix = string.Empty;

	private void Awake()
	{
		GetUnitButton().GetComponent<Button>().enabled = false;
		levelTextPrefix = LocalizationManager.Instance.Get("weeklyevent.menu.battleDeckUnitLevelPrefix");
	}

	public void Init(CreatureTemplate.CreatureType creatureType, int level)
	{
		GetUnitButton().Init(creatureType, UnitButton.ButtonType.Simple, UnitButton.BackgroundType.Light, null, false);
		levelText.text = string.Format("{0} {1}", levelTextPrefix, level);
	}

	private UnitButton GetUnitButton()
	{
		// Fetches the instance only on the first call, stores it in the field, and returns the
		// cached one on every later call.
		return unitButton ?? (unitButton = prefabInstanceUnitButton.GetInstance<UnitButton>());
	}
}
