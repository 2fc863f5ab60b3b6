// Stand-in for DOAnchorPos, an outside tween component (global namespace) that UnitLevelIcon holds
// and only enables or disables. What it animates is not known here: it is an inert component.
using UnityEngine;

public class DOAnchorPos : MonoBehaviour
{
}
