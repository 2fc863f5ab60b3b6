/*
 * Displays one save's summary inside a toggle that joins the menu's toggle group. LoadData writes
 * the SaveData values into the labels. SetDisableStyle is also wired to the toggle's change event
 * and switches the whole view between its normal look and a greyed look with a warning.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Toggle))]
public class SaveView : MonoBehaviour
{
    public enum Type
    {
        Local,
        Remote
    }

    [SerializeField]
    private Toggle toggle;

    [SerializeField]
    private Image imgArrowUp;

    [SerializeField]
    private TextV2 textSaveWarn;

    [Header("Missions Unlocked")]
    [SerializeField]
    private TextV2 textMissions;
    private string stringMissions;

    [Header("Units Unlocked")]
    [SerializeField]
    private TextV2 textUnits;
    private string stringUnits;

    [Header("Player Rank")]
    [SerializeField]
    private Image gainedBg;
    [SerializeField]
    private TextV2 textRankVal;

    [Header("Stars")]
    [SerializeField]
    private TextV2 textStarsVal;

    [Header("Coins")]
    [SerializeField]
    private TextV2 textCoinsVal;

    /// <summary>
    /// True while the greyed style is applied; it starts false, matching the normal look.
    /// </summary>
    private bool isStyleEnabled;

    public bool IsOn
    {
        get { return toggle.isOn; }
        set { toggle.isOn = value; }
    }

    public Toggle.ToggleEvent OnValueChanged
    {
        get { return toggle.onValueChanged; }
    }

    private void Awake()
    {
        isStyleEnabled = false;

        toggle.onValueChanged.AddListener(SetDisableStyle);
    }

    public void Init(ToggleGroup group)
    {
        LoadLocalization();

        toggle.group = group;

        // Brings the style in line with the toggle's current state.
        SetDisableStyle(toggle.isOn);
    }

    private void LoadLocalization()
    {
        textSaveWarn.text = LocalizationManager.Instance.Get("gui.conflictmenu.warning");
        stringMissions = LocalizationManager.Instance.Get("gui.conflictmenu.missions");
        stringUnits = LocalizationManager.Instance.Get("gui.conflictmenu.units");
    }

	public void SetDisableStyle(bool isOn)
    {
        // Acts only on a change. With isOn false, every child except the warning is greyed and the
        // warning is shown; with isOn true, both are undone.
        if (isStyleEnabled != !isOn)
        {
            isStyleEnabled = !isOn;

            foreach(Transform t in transform)
            {
                if (t.gameObject != textSaveWarn.gameObject)
                {
                    Disabler.SetUIElementGrayscale(t, isStyleEnabled);
                }
            }

            textSaveWarn.gameObject.SetActive(isStyleEnabled);
        }
    }

    public void LoadData(Type type, SaveData data)
    {
        // The up arrow is shown only on the local save.
        imgArrowUp.enabled = type == Type.Local;

        textCoinsVal.text = FxMoneyFormatter.FormatMoney(data.Coins);
        textRankVal.text = data.PlayerLevel.ToString();
        gainedBg.fillAmount = data.RankPercent;
        textStarsVal.text = data.Stars.ToString();

        // The localized strings are format patterns that receive the count as text.
        textMissions.text = string.Format(stringMissions, data.Missions.ToString());
        textUnits.text = string.Format(stringUnits, data.Units.ToString());
    }
}
