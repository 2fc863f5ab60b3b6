/*
 * Draws a unit's health and shield as segmented bars, one segment per HealthPoints source, each as
 * wide as that source's current fraction. Init sizes the root, builds the segments through
 * InstatiateBarParts into barPartsList, and subscribes Refresh to every source's Changed event.
 * Refresh resizes the segments and decides whether each CanvasGroup should show. It starts a
 * DOTween fade only when that decision differs from the cached isHealthVisible or isShieldVisible
 * flag. Init must run before Start or any Refresh, because Refresh indexes barPartsList.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class FxHealthBar : BaseBattleUI
{
	const float FadeDuration = 0.3f;

	/// <summary>
	/// Ties one segment image to one HealthPoints source and the value type it reads.
	/// </summary>
	sealed class BarPartInfo
	{
		public HealthPoints HP { get; set; }
		public float MaxSize { get; set; }
		public RectTransform ResizeTransform { get; set; }
		public HealthPoints.ValueType LogicalType { get; set; }
        public RawImage Image { get; set; }

		public void Refresh()
		{
			// Width is the current fraction times the segment's full width, so a half-full source
			// with MaxSize 8 becomes 4 wide; the height is kept.
			ResizeTransform.sizeDelta =
				new Vector2(HP.GetCurrentInFraction(LogicalType) * MaxSize, ResizeTransform.sizeDelta.y);
		}

		public bool IsEmpty()
		{
		    return HP.GetCurrentValue(LogicalType) == 0;
		}

		public bool IsMax()
		{
		    // Uses exact equality, so the segment counts as full only when the current value has
		    // reached the maximum.
		    return HP.GetMaxValue(LogicalType) == HP.GetCurrentValue(LogicalType);
		}
	}

    [SerializeField] CanvasGroup health;
    [SerializeField] RawImage healthBar;
	[SerializeField] CanvasGroup shield;
	[SerializeField] RawImage shieldBar;
	[SerializeField] PrefabInstance pvpBadgeInstance;

	/// <summary>
	/// Always holds exactly the HP and Shield keys once Init has run, so Refresh can index both
	/// without checks.
	/// </summary>
	Dictionary<HealthPoints.ValueType, List<BarPartInfo>> barPartsList;
	int barWidth;

	bool isHealthVisible;
	bool isShieldVisible;
	Tweener healthTween;
	Tweener shieldTween;
	Sequence healthPulseSequence;
	bool hiddenByPreparing;
	bool hiddenBySpecial;

	FxPVPBadge pvpBadge;

	/// <summary>
	/// Setting true leaves the bar as it is and only makes Refresh return early; clearing it
	/// catches up with a Refresh straight away.
	/// </summary>
	public bool HiddenByPreparing
	{
		set
		{
			hiddenByPreparing = value;
			if (!value)
			{
				Refresh();
			}
		}
	}

	public bool HiddenBySpecial
	{
		set
		{
			// Repeating the same value is a no-op, so it does not restart fades.
			if (hiddenBySpecial == value)
			{
				return;
			}
			hiddenBySpecial = value;
			Refresh();
		}
	}

    //если хп полные но есть щит
	public bool ShowHealthWhenFull { get; set; }
    //не показывать хп если нет щита
    public bool HideHealthWithoutShield { get; set; }

    public void Init(HealthPoints hp, bool big = false, bool isLeftPVPTeamUnit = false)
	{
		// Passes the same source to both lists, so the health and shield bars each get a single
		// segment reading the HP and Shield values of one unit.
		Init(new List<HealthPoints>() { hp }, new List<HealthPoints>() { hp }, HealthPoints.ValueType.HP, HealthPoints.ValueType.Shield, big, isLeftPVPTeamUnit);
	}

	public void Init(IEnumerable<HealthPoints> healthBarParts, IEnumerable<HealthPoints> shieldBarParts, 
                     HealthPoints.ValueType healthBarLogicalType, HealthPoints.ValueType shieldBarLogicalType, bool big, bool isLeftPVPTeamUnit = false)
    {
        int width = big ? 60 : 20;
		// One unit less on each side of the root width gives the drawable width: 60 gives 58 and
		// 20 gives 18.
		barWidth = width - 2;

		var rt = (RectTransform)transform;
		var size = rt.sizeDelta;
		size.x = width;
		rt.sizeDelta = size;

        if(isLeftPVPTeamUnit)
        {
            healthBar.color = new Color32((byte)0, (byte)136, (byte)189, (byte)255);
        }

		health.alpha = 0.0f;
		shield.alpha = 0.0f;

		barPartsList = new Dictionary<HealthPoints.ValueType, List<BarPartInfo>>();
		barPartsList[HealthPoints.ValueType.HP] = new List<BarPartInfo>();
		barPartsList[HealthPoints.ValueType.Shield] = new List<BarPartInfo>();

		InstatiateBarParts(healthBarParts, healthBar, health.transform, 
                           HealthPoints.ValueType.HP, healthBarLogicalType);
		InstatiateBarParts(shieldBarParts, shieldBar, shield.transform, 
                           HealthPoints.ValueType.Shield, shieldBarLogicalType);

		foreach (var e in healthBarParts)
		{
			e.Changed += OnHealthChanged;
		}

		// Except skips sources already subscribed above; in the single-source overload this leaves
		// nothing, so each Changed raise causes one Refresh, not two.
		foreach (var e in shieldBarParts.Except(healthBarParts))
		{
			e.Changed += OnHealthChanged;
		}
	}

    public void CreatePVPBadge(CreatureTemplate.CreatureType creatureType, UnitTeam unitTeam)
    {
        pvpBadge = pvpBadgeInstance.GetInstance<FxPVPBadge>();
        pvpBadge.Init(creatureType, unitTeam);
    }

	void InstatiateBarParts(IEnumerable<HealthPoints> healthsList, RawImage template, Transform putTo, 
                            HealthPoints.ValueType visualType, HealthPoints.ValueType logicalType)
	{
		var minX = template.rectTransform.offsetMin.x;
		var minY = template.rectTransform.offsetMin.y;
		var maxY = template.rectTransform.offsetMax.y;

		// Takes the root height minus the template's bottom offset plus its top offset, so the
		// segments keep the template's vertical insets.
		var heigth = ((RectTransform)transform).sizeDelta.y - minY + maxY;

		int partsCount = healthsList.Count();
		// Reserves a one-unit gap between neighbouring segments: with barWidth 18 and 3 sources,
		// 16 units are shared out.
		float maxSizeSum = barWidth - (partsCount - 1);

		float totalMaxValue = healthsList.Sum(h => h.GetMaxValue(logicalType));

		float x = minX;

		for (int i = 0; i < partsCount; i++)
		{
			var go = UnityEngine.Object.Instantiate(CommonUIPrefabs.Instance.Empty, putTo, false);

			go.name = visualType + "_Part_" + i;

			go.anchorMin = go.anchorMax = go.pivot = Vector2.zero;
			var hp = healthsList.ElementAt(i);

			// Each segment's share follows its maximum value: maxima 100, 100 and 200 over 16
			// units give widths 4, 4 and 8, starting at minX, minX+5 and minX+10.
			var maxSize = hp.GetMaxValue(logicalType) / totalMaxValue * maxSizeSum;

			go.sizeDelta = new Vector2(0, heigth);
			go.anchoredPosition = new Vector2(x, minY);

			x += maxSize + 1.0f; // 1.0 - it is a gap between parts

			var image = go.gameObject.AddComponent<RawImage>();
			image.color = template.color;
			image.raycastTarget = false;

			go.gameObject.SetActive(true);

			var info = new BarPartInfo();
			info.HP = hp;
			info.MaxSize = maxSize;
			info.ResizeTransform = go;
		    info.LogicalType = logicalType;
			info.Image = image;

			info.Refresh();

			barPartsList[visualType].Add(info);
		}

		// The template is used only for its offsets and color and is then hidden, leaving only the
		// generated segments visible.
		template.gameObject.SetActive(false);
	}

	void OnHealthChanged()
	{
		Refresh();
	}

	public void ChangeColor(Color color)
	{
		// Recolors only segments that read the HP value, so a health bar built from other value
		// types keeps its color.
		foreach (var p in barPartsList[HealthPoints.ValueType.HP].Where(bpi => bpi.LogicalType == HealthPoints.ValueType.HP))
		{
			p.Image.color = color;
		}
	}

	public void Pulse(float pulseDuration)
	{
	    // Marking health visible stops a later Refresh that also wants it visible from fading it
	    // in again over the pulse.
	    isHealthVisible = true;
		health.alpha = 1;

		// Killing the old pulse and any pending fade keeps two tweens from fighting over the same
		// alpha.
		TweenUtils.KillAndNull(ref healthPulseSequence);
		TweenUtils.KillAndNull(ref healthTween);

		healthPulseSequence = DOTween.Sequence();
		foreach (var p in barPartsList[HealthPoints.ValueType.HP].Where(bpi => bpi.LogicalType == HealthPoints.ValueType.HP))
		{
			p.Image.SetAlpha(1f);
			// Every segment fades from 1 to 0 in parallel, because each is inserted at time 0.
			healthPulseSequence.Insert(0f, p.Image.DOFade(0f, pulseDuration));
		}

		healthPulseSequence.OnKill(() => healthPulseSequence = null);
	}

	void Start()
	{
		Refresh();
	}

	void Refresh()
	{
		if (GameController.Instance == null)
		{
			return;
		}
		if (hiddenByPreparing)
		{
			return;
		}

		// All returns true on an empty list, so a bar with no shield segments counts as an empty
		// shield.
		bool healthIsEmpty = barPartsList[HealthPoints.ValueType.HP].All(p => p.IsEmpty());
		bool healthIsFull = barPartsList[HealthPoints.ValueType.HP].All(p => p.IsMax());
		bool shieldIsEmpty = barPartsList[HealthPoints.ValueType.Shield].All(p => p.IsEmpty());

		if (healthIsEmpty)
		{
			Hide();
			return;
		}

		foreach (var p in barPartsList[HealthPoints.ValueType.HP])
		{
			p.Refresh();
		}
		// An emptied shield keeps its last segment widths while its group fades out.
		if (!shieldIsEmpty)
		{
			foreach (var p in barPartsList[HealthPoints.ValueType.Shield])
			{
				p.Refresh();
			}
		}

		var visibleShield = !shieldIsEmpty && !hiddenBySpecial;
		// Any shield forces health to show. Without one, health shows only if it is not full, or
		// ShowHealthWhenFull is set, and HideHealthWithoutShield and hiddenBySpecial are both
		// false.
		var visibleHealth = visibleShield || 
                            (!hiddenBySpecial && (!healthIsFull || ShowHealthWhenFull) && 
                             !healthIsEmpty && !HideHealthWithoutShield);

		if (visibleHealth != isHealthVisible)
		{
			TweenUtils.KillAndNull(ref healthTween);
			// Event missions with a barricade fade health to 1 even when visibleHealth is false,
			// but the cached flag still records false.
			healthTween = health.DOFade(visibleHealth || 
                                        (GameController.Settings.Mission.IsEvent && GameController.Settings.Mission.WithBarricade) ? 1f : 0f, FadeDuration)
				.OnKill(() => healthTween = null);
			isHealthVisible = visibleHealth;
		}

		if (visibleShield != isShieldVisible)
		{
			TweenUtils.KillAndNull(ref shieldTween);
			shieldTween = shield
				.DOFade(visibleShield ? 1f : 0f, FadeDuration)
				.OnKill(() => shieldTween = null);
			isShieldVisible = visibleShield;
		}
	}
}
