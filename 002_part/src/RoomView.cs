using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// PVPMenu's room: the league's head, the player's row and a row for each rival, with the fight
/// buttons, and the player's deck on the fake cells.
/// </summary>
public class RoomView : MonoBehaviour
{
    [SerializeField]
    private PVPHeadPanel headPanel;
    [SerializeField]
    private PVPMePanel mePanel;
    [SerializeField]
    private PVPUserPanelsPool userPanelsPool;
    [SerializeField]
    private Transform usersParent;
    [SerializeField]
    private PVPMenuPlaceHolder[] fakeCells;
    [SerializeField]
    private Button fightRoomButton;
    [SerializeField]
    private Button editDeckButton;

    private List<PVPUserPanel> userPanels = new List<PVPUserPanel>();

    private IViewMediator Mediator
    {
        get { return GetComponentInParent<IViewMediator>(); }
    }

    private void Awake()
    {
        fightRoomButton.onClick.AddListener(() => Mediator.BeginFightRoom());
        editDeckButton.onClick.AddListener(() => Mediator.EditDeck());
    }

    public void Show(float duration = 0f)
    {
        gameObject.SetActive(true);
    }

    public void Hide(float duration = 0f)
    {
        gameObject.SetActive(false);
    }

    public IEnumerable<PVPUserPanel> UserPanels
    {
        get { return userPanels; }
    }

    public void ClearRoom()
    {
        foreach (PVPUserPanel panel in userPanels)
        {
            userPanelsPool.ReturnObject(panel);
        }
        userPanels.Clear();
    }

    /// <summary>
    /// A null room (no answer) leaves the view empty. A rival the player has not taken a medal
    /// from can be fought.
    /// </summary>
    public void ApplyRoom(Room room)
    {
        ClearRoom();
        if (room == null)
        {
            return;
        }
        headPanel.Init(room.League, room.League >= room.MaxLeague, true);
        for (int i = 0; i < room.UserIds.Length; ++i)
        {
            if (i == room.CurUser)
            {
                mePanel.Init(i, room.Medals[i], room.Nicks[i]);
                continue;
            }
            PVPUserPanel panel = userPanelsPool.Get();
            panel.transform.SetParent(usersParent, false);
            panel.Init(i, room.UserIds[i], room.Nicks[i], room.Medals[i], !room.CurUserMedals.Contains(i), room.DogTagsToMe.Contains(i), room.DogTagsFromMe.Contains(i), room.NewUsers.Contains(i));
            panel.CombatButtonClicked += (gcid, nick) => Mediator.BeginFightUser(gcid, nick);
            panel.SendDogTagTo(mePanel);
            mePanel.SendMedalTo(panel);
            userPanels.Add(panel);
        }
        if (room.PromotedUsers.Count > 0)
        {
            MenuManager.Instance.Present<PVPInstaPromotedPlayers>(m => m.Init(room.PromotedUsers), MenuManager.PresentMenuOptions.None);
        }
    }

    /// <summary>
    /// The deck's units stand on their cells; the other cells are empty.
    /// </summary>
    public void UpdateFakeCells(List<PVPUnit> deck)
    {
        for (int i = 0; i < fakeCells.Length; ++i)
        {
            PVPUnit unit = deck.FirstOrDefault(u => u.Position == i);
            fakeCells[i].SetValue(unit != null ? unit.CreatureType : CreatureTemplate.CreatureType.None);
        }
    }
}
