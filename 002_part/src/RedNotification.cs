/*
 * Badge with a text label that can be re-parented onto a UI object and placed at an anchored
 * offset inside it.
 */
using UnityEngine;

public class RedNotification : MonoBehaviour
{
	public string Text
	{
		get
		{
			return this.label.text;
		}
		set
		{
			this.label.text = value;
		}
	}

	public void Attach(GameObject parent, float x, float y)
	{
		this.rect.SetParent(parent.transform, false);
		this.rect.anchoredPosition = new Vector2(x, y);
	}

	[SerializeField]
	private TextV2 label;

	[SerializeField]
	private RectTransform rect;
}
