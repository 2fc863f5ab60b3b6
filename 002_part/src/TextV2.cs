using UnityEngine.UI;

/// <summary>
/// The game's UI text.
/// </summary>
public class TextV2 : Text
{
}
