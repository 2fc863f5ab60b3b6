/*
 * Slot image for a chosen unit type: None clears and hides it, any other type loads the sprite
 * named after the enum value at native size and shows it.
 */
using UnityEngine;
using UnityEngine.UI;

public class PVPMenuPlaceHolder : MonoBehaviour {
	[SerializeField]
	private Image image;
	[SerializeField]
	private SpriteHolder unitsImages;

	public CreatureTemplate.CreatureType SelectedUnit {get; private set;}
	
	public void SetValue(CreatureTemplate.CreatureType creatureType) {
		if (creatureType == CreatureTemplate.CreatureType.None) {
			SelectedUnit = CreatureTemplate.CreatureType.None;

			image.sprite = null;
			gameObject.SetActive(false);
		}
		else {
			SelectedUnit = creatureType;

			image.sprite = unitsImages.GetSprite(creatureType.ToString());
			image.SetNativeSize();
			gameObject.SetActive(true);
		}
	}
}
