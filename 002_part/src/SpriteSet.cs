/*
 * Stores two serialized sprite lists, common and front, and returns a random sprite from the list
 * that is asked for.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class SpriteSet
{
	public enum GroundType
	{
		Foreground,
		Background
	}

	public enum GroundSpriteType
	{
		Common,
		Front
	}

	[SerializeField]
	private List<Sprite> spriteListCommon;

	[SerializeField]
	private List<Sprite> spriteListFront;

	public void AddSpriteList(GroundSpriteType type, List<Sprite> sprites)
	{
		switch (type)
		{
		case GroundSpriteType.Common:
			// A new list is built from the given one, so later changes to the caller's list do not
			// affect this set.
			spriteListCommon = new List<Sprite>(sprites);
			break;
		case GroundSpriteType.Front:
			spriteListFront = new List<Sprite>(sprites);
			break;
		}
	}

	public Sprite GetRandomSprite(GroundSpriteType spriteType)
	{
		switch (spriteType)
		{
		case GroundSpriteType.Common:
			// Random.Range excludes its upper bound for ints, so with 3 sprites the index is 0, 1
			// or 2. An empty list gives null.
			return (spriteListCommon.Count != 0) ? spriteListCommon[UnityEngine.Random.Range(0, spriteListCommon.Count)] : null;
		case GroundSpriteType.Front:
			return (spriteListFront.Count != 0) ? spriteListFront[UnityEngine.Random.Range(0, spriteListFront.Count)] : null;
		default:
			return null;
		}
	}
}
