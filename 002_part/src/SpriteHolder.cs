using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A set of sprites looked up by name.
/// </summary>
public class SpriteHolder : ScriptableObject
{
    [SerializeField]
    private List<Sprite> sprites = new List<Sprite>();

    /// <summary>
    /// Null when no sprite has the name.
    /// </summary>
    public Sprite GetSprite(string spriteName)
    {
        return sprites.Find(s => s.name == spriteName);
    }
}
