/*
 * Asks the player to choose between a local and a remote save after a sync conflict. Init loads
 * each SaveData into its SaveView and stores two callbacks. The toggles' change events call
 * Refresh, which updates the prompt text, the confirm button's grey state and each view's style.
 * Confirming with exactly one save on passes true for local or false for remote to the resolution
 * callback, then closes the menu. Quitting the application calls the other callback with two false
 * values.
 */
using System;
using static AWSCognito;
using UnityEngine;
using UnityEngine.UI;

public class ConflictSaveMenu : WindowMenu
{
    [SerializeField]
    private ToggleGroup saveToggleGroup;

    [SerializeField]
    private PrefabInstance saveLocalInstance;
    [SerializeField]
    private PrefabInstance saveRemoteInstance;

    [SerializeField]
    private Button buttonConfirm;

    [SerializeField]
    private TextV2 textTitle;

    /// <summary>
    /// Filled once in Awake from localization keys; Refresh then swaps them into textConfirm.
    /// </summary>
    private string stringWarn;
    private string stringConfirmNoSelected;
    private string stringConfirmSelectedLocal;
    private string stringConfirmSelectedRemote;
    [Tooltip("Uses textConfirmNoSelected, stringConfirmSelectedLocal and stringConfirmSelectedRemote for input")]
    [SerializeField]
    private TextV2 textConfirm;
    [SerializeField]
    private TextV2 textConfirmButton;

    private Action<bool> onConfirmPressed;
    private OnDelayedSyncConflictResolved onConflictResolved;

    private SaveView saveLocal;
    private SaveView saveRemote;

    protected override void Awake()
    {
        base.Awake();

        LoadLocalization();

        buttonConfirm.onClick.AddListener(OnConfirmButtonClicked);

        // Init and Show use these views, so they depend on Awake having run first.
        saveLocal = saveLocalInstance.GetInstance<SaveView>();
        saveRemote = saveRemoteInstance.GetInstance<SaveView>();

        saveLocal.OnValueChanged.AddListener(Refresh);
        saveRemote.OnValueChanged.AddListener(Refresh);
    }

    private void LoadLocalization()
    {
        textTitle.text = LocalizationManager.Instance.Get("gui.conflictmenu.title");
        stringWarn = LocalizationManager.Instance.Get("gui.conflictmenu.btnconfirmwarn");
        stringConfirmNoSelected = LocalizationManager.Instance.Get("gui.conflictmenu.confirmnoselect");
        stringConfirmSelectedLocal = LocalizationManager.Instance.Get("gui.conflictmenu.confirmselectlocal");
        stringConfirmSelectedRemote = LocalizationManager.Instance.Get("gui.conflictmenu.confirmselectremote");
        textConfirmButton.text = LocalizationManager.Instance.Get("gui.conflictmenu.btnconfirm");
    }

    public void Init(SaveData local, SaveData remote, Action<bool> conflictResolution, OnDelayedSyncConflictResolved conflictResolved)
    {
        saveLocal.Init(saveToggleGroup);
        saveLocal.LoadData(SaveView.Type.Local, local);

        saveRemote.Init(saveToggleGroup);
        saveRemote.LoadData(SaveView.Type.Remote, remote);

        onConfirmPressed = conflictResolution;
        onConflictResolved = conflictResolved;

        // Refresh does not read its argument; its signature matches the toggle listeners'.
        Refresh(true);
    }

    private void Refresh(bool isOn)
    {
        // Neither or both selected counts as no choice: the prompt asks the player to choose and
        // the confirm button is greyed.
        if ((!saveLocal.IsOn && !saveRemote.IsOn) || (saveLocal.IsOn && saveRemote.IsOn))
        {
            textConfirm.text = stringConfirmNoSelected;
            Disabler.SetUIElementGrayscale(buttonConfirm.transform, true);
        }
        else if (saveLocal.IsOn)
        {
            textConfirm.text = stringConfirmSelectedLocal;

            // SetDisableStyle(true) gives the normal look, while false greys the view and shows
            // its warning, so the save not chosen is the one marked.
            saveLocal.SetDisableStyle(true);
            saveRemote.SetDisableStyle(false);

            Disabler.SetUIElementGrayscale(buttonConfirm.transform, false);
        }
        else if (saveRemote.IsOn)
        {
            textConfirm.text = stringConfirmSelectedRemote;

            saveRemote.SetDisableStyle(true);
            saveLocal.SetDisableStyle(false);

            Disabler.SetUIElementGrayscale(buttonConfirm.transform, false);
        }
    }

    public override void Show()
    {
        base.Show();

        // Every show starts with nothing selected and both views in their normal style.
        saveToggleGroup.SetAllTogglesOff();

        saveRemote.SetDisableStyle(true);
        saveLocal.SetDisableStyle(true);

        Disabler.SetUIElementGrayscale(buttonConfirm.transform, true);
    }

    private void OnConfirmButtonClicked()
    {
        // Same no-choice test as Refresh, but here it shows a warning instead of confirming.
        if ((!saveLocal.IsOn && !saveRemote.IsOn) || (saveLocal.IsOn && saveRemote.IsOn))
        {
            WarningMessageManager.Instance.ShowMessage(stringWarn);
        }
        else if (saveLocal.IsOn)
        {
            // true means keep the local save.
            onConfirmPressed(true);
            RaiseMenuClosed();
        }
        else if (saveRemote.IsOn)
        {
            onConfirmPressed(false);
            RaiseMenuClosed();
        }
    }

    private void OnEnable()
    {
        // Paired with the removal in OnDisable, so the handler is attached only while the menu is
        // enabled.
        Game.Instance.ApplicationQuitting += OnApplicationQuitting;
    }

    private void OnDisable()
    {
        Game.Instance.ApplicationQuitting -= OnApplicationQuitting;
    }

    private void OnApplicationQuitting()
    {
        // We don't use YES here because those who quit do not want to use cloudsave.
        onConflictResolved(false, false);
    }
}
