using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The upgrade panels (one a stat) that the current card of CardMenu shows; made from the prefab
/// as needed and kept for the next card.
/// </summary>
public class UnitUpgradePanelPool : MonoBehaviour
{
    [SerializeField]
    private TextV2 prefab;

    private readonly List<TextV2> panels = new List<TextV2>();

    /// <summary>
    /// count panels, moved under the parent.
    /// </summary>
    public List<TextV2> Take(int count, Transform parent)
    {
        while (panels.Count < count)
        {
            panels.Add(Instantiate(prefab));
        }
        var taken = panels.GetRange(0, count);
        foreach (var panel in taken)
        {
            panel.transform.SetParent(parent, false);
        }
        return taken;
    }
}
