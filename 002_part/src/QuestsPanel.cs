using System.Collections;
using UnityEngine;

/// <summary>
/// A panel of the map's quests. The quests come with their issue; until then there are none to
/// animate.
/// </summary>
public class QuestsPanel : MonoBehaviour
{
    public IEnumerator CoAnimateCompletedAndNewQuests()
    {
        yield break;
    }
}
