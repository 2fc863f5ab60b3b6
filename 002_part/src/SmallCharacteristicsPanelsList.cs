/*
 * Exposes an inspector-assigned array of small characteristic panels.
 */
using UnityEngine;

public class SmallCharacteristicsPanelsList : MonoBehaviour
{
	public SmallCharacteristicPanel[] Panels
	{
		get
		{
			return this.panels;
		}
	}

	[SerializeField]
	private SmallCharacteristicPanel[] panels;
}
