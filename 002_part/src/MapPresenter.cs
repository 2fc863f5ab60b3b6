using UnityEngine;

/// <summary>
/// What the map shows over itself while it waits, e.g. for a KTPlay deeplink to open.
/// </summary>
public class MapPresenter : MonoBehaviour
{
    [SerializeField]
    private WaitingIndicator view;

    public WaitingIndicator View
    {
        get { return view; }
    }
}
