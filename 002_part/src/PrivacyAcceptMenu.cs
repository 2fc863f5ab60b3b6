/*
 * Awake wires the accept button; a click records acceptance through PrivacyManager, then closes
 * the menu when the mode is CloseMenuOnAccept.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Asks the player to accept the privacy terms.
/// </summary>
public class PrivacyAcceptMenu : WindowMenu
{
    public enum Mode
    {
        CloseMenuOnAccept
    }

    [SerializeField]
    private Button acceptButton;

    /// <summary>
    /// If Init is never called, this keeps the enum's default, CloseMenuOnAccept, its only member.
    /// </summary>
    private Mode mode;

    protected override void Awake()
    {
        base.Awake();
        acceptButton.onClick.AddListener(OnAcceptClicked);
    }

    public void Init(Mode mode)
    {
        this.mode = mode;
    }

    private void OnAcceptClicked()
    {
        PrivacyManager.Instance.Accept();
        if (mode == Mode.CloseMenuOnAccept)
        {
            RaiseMenuClosed();
        }
    }
}
