/*
 * Shows or hides a badge for one unit type, instantiated from a prefab as a child of this object.
 * The badge is needed while the current discount is a coins-unit discount aimed at that unit, or,
 * when new-unit checking is on, while the unit still counts as new. CheckDiscount recomputes this
 * on Init, on enable, on each discount change and when the tracked unit is first shown. Disabling
 * destroys the badge, so the next enable rebuilds it.
 */
using System;
using UnityEngine;

public class OfferIndicator : MonoBehaviour
{
	public void Init(CreatureTemplate.CreatureType creature, bool checkNewUntits)
	{
		this.creature = creature;
		this.checkNewUntits = checkNewUntits;
		this.CheckDiscount();
	}

	private void OnEnable()
	{
		DiscountsManager.Instance.DiscountChanged += this.CheckDiscount;
		UnitsManager.Instance.UnitShowedFirstTime += this.OnUnitShowedFirstTime;
		this.CheckDiscount();
	}

	private void OnDisable()
	{
		DiscountsManager.Instance.DiscountChanged -= this.CheckDiscount;
		UnitsManager.Instance.UnitShowedFirstTime -= this.OnUnitShowedFirstTime;
		this.DeleteInstance();
	}

	private void OnUnitShowedFirstTime(CreatureTemplate.CreatureType unitID)
	{
		if (!this.checkNewUntits || unitID != this.creature)
		{
			return;
		}
		this.CheckDiscount();
	}

	private void CheckDiscount()
	{
		DiscountCoinsUnit discountCoinsUnit = null;
		if (DiscountsManager.Instance.CurrentDiscount != null)
		{
			discountCoinsUnit = (DiscountsManager.Instance.CurrentDiscount.Element as DiscountCoinsUnit);
		}
		bool discountActive = discountCoinsUnit != null && discountCoinsUnit.Target == this.creature;
		bool appearByNewUnit = this.checkNewUntits && UnitsManager.Instance.IsNewHumanUnit(this.creature);
		// The badge is created or destroyed only when the need differs from whether an instance
		// exists; otherwise only the label is refreshed.
		bool needBadge = discountActive || appearByNewUnit;
		bool hasBadge = this.instance != null;
		if (needBadge != hasBadge)
		{
			if (needBadge)
			{
				this.instance = UnityEngine.Object.Instantiate<GameObject>(this.prefab);
				this.instance.transform.SetParent(base.transform, false);
				// With textIsDiscount off, no label is looked up, and CheckText leaves the badge
				// as the prefab made it.
				if (this.textIsDiscount)
				{
					this.discount = this.instance.GetComponentInChildren<TextV2>();
				}
				this.CheckText(discountActive, appearByNewUnit);
			}
			else
			{
				this.DeleteInstance();
			}
		}
		else
		{
			this.CheckText(discountActive, appearByNewUnit);
		}
	}

	private void CheckText(bool discountActive, bool appearByNewUnit)
	{
		if (this.discount == null)
		{
			return;
		}
		// A discount takes precedence over the new-unit text when both apply.
		if (discountActive)
		{
			this.discount.text = DiscountsManager.Instance.DiscountPercentText;
		}
		else if (appearByNewUnit)
		{
			this.discount.text = "New!";
		}
		else
		{
			this.discount.text = string.Empty;
		}
	}

	private void DeleteInstance()
	{
		this.discount = null;
		UnityEngine.Object.Destroy(this.instance);
		this.instance = null;
	}

	[SerializeField]
	private GameObject prefab;

	private GameObject instance;

	private CreatureTemplate.CreatureType creature;

	[SerializeField]
	private bool textIsDiscount = true;

	private TextV2 discount;

	private bool checkNewUntits;
}
