using System.Collections;
using UnityEngine;

/// <summary>
/// A panel of the map's quests. There are no quests, so nothing to animate.
/// </summary>
public class QuestsPanel : MonoBehaviour
{
    public IEnumerator CoAnimateCompletedAndNewQuests()
    {
        yield break;
    }
}
