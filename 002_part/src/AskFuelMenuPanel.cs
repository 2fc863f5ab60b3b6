/*
 * One row in the friend list, holding the friend, their name, their picture and a checkbox drawn
 * by a section selector. Init stores the friend and starts it checked. A button click flips the
 * state and raises Clicked with the new value, while setting IsChecked from code changes only the
 * visuals and state.
 */
using System;
using Button = UnityEngine.UI.Button;
using Image = UnityEngine.UI.Image;
using FacebookManager;
using UnityEngine;

public class AskFuelMenuPanel : MonoBehaviour {
    [SerializeField] private Image checkboxImage;
    [SerializeField] private SectionSelector checkboxSelector;
    [SerializeField] private Button button;
    [SerializeField] private TextV2 textFriendName;
    [SerializeField] private FbUserPicture fbUserPicture;

    /// <summary>
    /// The empty default handler lets Clicked be raised without any subscribers.
    /// </summary>
    public event Action<bool> Clicked = a => { };
    private bool isChecked;
    public bool IsChecked {
        get { return isChecked; }
        set { SetChecked(value); }
    }
    public FbFriend Friend { get; private set; }

    private void Awake() {
        button.onClick.AddListener(OnButtonClicked);
    }
   
    public void Init(FbFriend friend) {
        this.Friend = friend;
        SetChecked(true);
        textFriendName.text = friend.Name;
        fbUserPicture.Init(friend.Id);
    }

    private void SetChecked(bool isChecked) {
        this.isChecked = isChecked;
        // Section 0 is the checked look and section 1 the unchecked one.
        checkboxSelector.ActiveSectionIndex = isChecked ? 0 : 1;
    }

    private void OnButtonClicked() {
        SetChecked(!isChecked);
        Clicked(isChecked);
    }
}
