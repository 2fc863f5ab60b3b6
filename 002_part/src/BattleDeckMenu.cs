using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Popup listing an opponent's battle deck, with an arrow that points down by default and flips up
/// when the popup would sit too high.
/// </summary>
public class BattleDeckMenu : CommonMenu
{
	[SerializeField]
	private BattleDeckMenuUnit unitButtonPrefab; // Inspector.
	[SerializeField]
	private HorizontalLayoutGroup battleDeckGroup; // Inspector.
	[SerializeField]
	private HorizontalLayoutGroup mainContent; // Inspector.
	[SerializeField]
	private Corners corners; // Inspector.
	[SerializeField]
	private CanvasGroup canvasGroup; // Inspector.
	[SerializeField]
	private Button closeButton; // Inspector.

	private BattleDeckMenuUnit[] units;

	protected override void Awake()
	{
		base.Awake();
		closeButton.onClick.AddListener(RaiseMenuClosed);
		// Fixed pool of six unit views built once; Init only shows, hides and refills them.
		units = new BattleDeckMenuUnit[6];

		for (var i = 0; i < units.Length; i++)
		{
			units[i] = Instantiate(unitButtonPrefab);
			units[i].transform.SetParent(battleDeckGroup.transform, false);
		}

		// Hide whole menu upon any event state change.
		WeeklyEventManager.Instance.EventData.EventStateChanged += OnEventStateChanged;
	}

	private void OnEventStateChanged(WeeklyEventData.EventStates state)
	{
		if (IsShowing)
			Hide();
	}

	private void OnDestroy()
	{
		WeeklyEventManager.Instance.EventData.EventStateChanged -= OnEventStateChanged;
	}

	// Its position can vary as it has different arrow directions based on where it appears.
	public void Init(int[] battleDeckInfo, Vector3 arrowPosition)
	{
		mainContent.transform.localPosition = arrowPosition;

		// Arrow is set to point down first, so that the corners measured below are for the
		// downward layout.
		corners.Init(Corners.CornerType.bottom, mainContent, false, true); // Make sure arrow is down.

		var cornersUpCoords = new Vector3[4];
		((RectTransform)gameObject.transform).GetWorldCorners(cornersUpCoords); // BattleDeck circle.
		var arrowCoords = new Vector3[4];
		((RectTransform)corners.gameObject.transform).GetWorldCorners(arrowCoords); // Arrow.

		// GetWorldCorners index 1 is the top-left corner. If the menu's top is below the arrow's
		// top, the arrow is flipped up.
		if (cornersUpCoords[1].y < arrowCoords[1].y) // Up-side...
		{
			corners.Init(Corners.CornerType.top, mainContent, false, false); // Arrow up.
			mainContent.transform.localPosition = arrowPosition + new Vector3(0, -15, 0); // Shift down a little to keep arrow standing on envelopes' line border.
		}

		foreach (var unit in units)
			unit.gameObject.SetActive(false);

		// Entry 0 is skipped and pairs of (type, level) start at index 1. A length of 13 gives 6
		// pairs, read from indices 1..12. A length of 0 or 1 gives no pairs.
		for (var i = 0; i < (battleDeckInfo.Length - 1) / 2; i++)
		{
			var creatureType = (CreatureTemplate.CreatureType)battleDeckInfo[i * 2 + 1];

			// Entries that are neither a human person nor a human item leave their slot hidden, so
			// later units keep their own slot index.
			if (!UnitsManager.IsHumanPerson(creatureType) && !UnitsManager.IsHumanItem(creatureType))
				continue;

			units[i].gameObject.SetActive(true);
			units[i].Init(creatureType, battleDeckInfo[i * 2 + 2]);
		}
	}

	public override void Show()
	{
		base.Show();
		// Restart from transparent so every Show fades in fully.
		canvasGroup.alpha = 0;
		canvasGroup.DOFade(1, 0.1f);
	}

	public override void Hide()
	{
		base.Hide();
		canvasGroup.DOFade(0, 0.1f).OnKill(() => gameObject.SetActive(false));
	}
}
