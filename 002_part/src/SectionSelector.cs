/*
 * Shows one child of this transform at a time, chosen by index.
 */
using UnityEngine;

public class SectionSelector : MonoBehaviour
{
	public int ActiveSectionIndex
	{
		get
		{
			// Returns the first active child's index, or -1 when this object is inactive in the
			// hierarchy or no child is active.
			if (base.transform.gameObject.activeInHierarchy)
			{
				for (int i = 0; i < base.transform.childCount; i++)
				{
					if (base.transform.GetChild(i).gameObject.activeSelf)
					{
						return i;
					}
				}
			}
			return -1;
		}
		set
		{
			if (!this.enabled)
			{
				return;
			}
			// Indices past the last child are ignored; a negative index hides every child.
			if (value >= base.transform.childCount)
			{
				return;
			}
			for (int i = 0; i < base.transform.childCount; i++)
			{
				base.transform.GetChild(i).gameObject.SetActive(i == value);
			}
		}
	}

	private void OnEnable()
	{
	}
}
