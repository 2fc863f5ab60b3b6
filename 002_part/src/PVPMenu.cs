/*
 * Main PVP window that switches between room, deck-editing and reward views and calls PVPManager
 * for them through IViewMediator. Server calls lock the window and show a waiting indicator until
 * their callback arrives, and they share one cancellation token that OnDestroy cancels. GetStatus
 * is the central path: it refreshes deck and room, then picks the next view from the returned
 * status code.
 */
using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;

public class PVPMenu : WindowMenu, IViewMediator {
	[SerializeField]
	private RoomView roomView;
	[SerializeField]
	private EditDeckView editDeckView;
	[SerializeField]
	private RewardView rewardView;
	[SerializeField]
	private WaitingIndicator waitingIndicator;

	private Sequence sequence;

	private PVPManager.CancellationToken token = new PVPManager.CancellationToken();


	protected override void OnDestroy() {
		base.OnDestroy();

		token.Cancel = true;
		token = null;
		
		// Killing the pending reward sequence keeps its delayed callback from running after the
		// menu is destroyed.
		TweenUtils.KillAndNull(ref sequence, false);
	}

	public void Init() {
		Debug.Log("PVPMenu Init");
		
		rewardView.Hide();
		editDeckView.Hide();
		roomView.Show();

		// Not forced, and with waitAfterResponse true, so status code 3 shows its reward after a 1
		// second pause.
		GetStatus(false, true, null);
	}

	private void InternalLock() {
		Lock();
		waitingIndicator.Show();
	}
	
	private void InternalUnlock() {
		Unlock();
		waitingIndicator.Hide();
	}
	
	void IViewMediator.BeginFightUser(string userId, string nick) {
		Debug.Log("PVPMenu BeginFightUser");
		
		InternalLock();
		
		PVPManager.Instance.BeginFightUser(userId, nick, token, room => {
			InternalUnlock();
			
			if (room != null) {
				roomView.ApplyRoom(room);
			}
		});
	}

	void IViewMediator.BeginFightRoom() {
		Debug.Log("PVPMenu BeginFightRoom");
		
		InternalLock();
		
		PVPManager.Instance.BeginFightRoom(token, () => {
			InternalUnlock();
		});
	}
	
	void IViewMediator.EditDeck() {
		Debug.Log("PVPMenu EditDeck");
		
		roomView.Hide(0.3f);
		editDeckView.Show(0.3f);
	}

	void IViewMediator.RewardClaimed() {
		Debug.Log("PVPMenu RewardClaimed");
		
		rewardView.Hide(0.3f);
		roomView.Show(0.3f);
	}
	
	void IViewMediator.SaveDeck() {
		Debug.Log("PVPMenu SaveDeck");
		
		GetStatus(true, false, () => {
			CloseEditDeckView();
		});
	}

	void IViewMediator.CancelSaveDeck() {
		Debug.Log("PVPMenu CancelSaveDeck");
		
		CloseEditDeckView();
	}
	
	private void CloseEditDeckView() {
		editDeckView.Hide(0.3f);
		roomView.Show(0.3f);
	}
	
	void IViewMediator.GetStatus() {
		Debug.Log("PVPMenu GetStatus");
		
		InternalLock();
		
		// Locks at once, then waits a random 1 to 3 seconds before a forced status request.
		this.CallAfter(Random.Range(1f, 3f), () => {
			GetStatus(true, false, null);
		});
	}
	
	private void GetStatus(bool force, bool waitAfterResponse, [CanBeNull]System.Action onComplete) {
		// On an inactive menu nothing is requested and onComplete is not called.
		if (! gameObject.activeInHierarchy) {
			return;
		}
		
		roomView.ClearRoom();
		InternalLock();
		
		PVPManager.Instance.GetStatus(force, token, (room, deck, statusCode, statusData) => {
			InternalUnlock();
			
			editDeckView.UpdateDeck(deck);
			roomView.UpdateFakeCells(deck);
			roomView.ApplyRoom(room);
			
			switch (statusCode) {
				case 0:
					roomView.Hide(0.3f);
					editDeckView.Show(0.3f);
					break;
				case 1:
					// Example: League 4 shows the reward for league 3 with 4 as the current
					// league.
					ShowReward(room.League - 1, room.League, room.MaxLeague);
					break;
				case 2:
					int newCurrLeague = room.League;
					// League is clamped to MaxLeague, so League 6 with MaxLeague 5 asks for the
					// league 5 reward.
					if (newCurrLeague > room.MaxLeague) {
						newCurrLeague = room.MaxLeague;
					}
					
					MenuManager.Instance.Present<PVPLeagueEndedMenu>(
						m => m.Init(PVPRewards.Instance.GetReward(PVPRewards.RewardType.SimpleReward, newCurrLeague), statusData),
						MenuManager.PresentMenuOptions.None);
					break;
				case 3:
					// Any earlier pending sequence is killed first so only one delayed reward is
					// pending; OnKill nulls the field when it ends.
					TweenUtils.KillAndNull(ref sequence, false);
					sequence = DOTween.Sequence()
						.AppendInterval(waitAfterResponse ? 1f : 0f)
						.AppendCallback(() => {
							ShowReward(room.League - 1, room.League, room.MaxLeague);
						})
						.OnKill(() => {
							sequence = null;
						});
					break;
				case 4:
					ShowReward(room.League, room.League, room.MaxLeague);
					break;
			}
			
			// Runs after the view switch, so SaveDeck closes the deck editor only once the status
			// has been applied.
			if (onComplete != null) {
				onComplete();
			}
		});
	}

	private void ShowReward(int previousLeague, int currentLeague, int maxLeague) {
		rewardView.SetData(PVPRewards.Instance.GetReward(PVPRewards.RewardType.CoolReward, previousLeague), previousLeague, currentLeague, maxLeague);
		roomView.Hide(0.3f);
		rewardView.Show(0.3f);
	}
}
