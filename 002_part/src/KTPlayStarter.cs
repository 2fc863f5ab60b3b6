using System;
using UnityEngine;

/// <summary>
/// The object that starts KTPlay; Complete is raised once KTPlay has started.
/// </summary>
public class KTPlayStarter : MonoBehaviour
{
    public enum OnCompleteBehaviour
    {
        None
    }

    public event Action Complete = delegate { };

    public void Init()
    {
    }
}
