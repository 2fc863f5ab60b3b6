/*
 * Holds the map's cell and tile containers and its shadow object, and empties the map by
 * destroying every child of those containers and of the controller's map GUI.
 */
using UnityEngine;

public class Map : MonoBehaviour
{
	[SerializeField]
	private Transform cells;

	[SerializeField]
	private Transform tiles;

	[SerializeField]
	private ShadowBehindTile shadowBehindTile;

	public Transform Cells
	{
		get
		{
			return cells;
		}
	}

	public Transform Tiles
	{
		get
		{
			return tiles;
		}
	}

	public ShadowBehindTile ShadowBehindTile
	{
		get
		{
			return shadowBehindTile;
		}
	}

	/// <summary>
	/// Object.Destroy takes effect at the end of the frame, so childCount stays fixed while each
	/// loop runs and every child is reached.
	/// </summary>
	public void Clear()
	{
		for (int i = 0; i < cells.childCount; i++)
		{
			Object.Destroy(cells.GetChild(i).gameObject);
		}
		for (int j = 0; j < tiles.childCount; j++)
		{
			Object.Destroy(tiles.GetChild(j).gameObject);
		}
		for (int k = 0; k < MapController.Instance.MapGUI.childCount; k++)
		{
			Object.Destroy(MapController.Instance.MapGUI.GetChild(k).gameObject);
		}
	}
}
