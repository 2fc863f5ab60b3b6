/*
 * Plays the Animator state that matches SyncManager's sync state and follows state changes while
 * enabled.
 */
using UnityEngine;

public class SyncIndicator : MonoBehaviour
{
	private void Awake()
	{
		this.animator = base.GetComponent<Animator>();
	}

	private void OnEnable()
	{
		SyncManager.Instance.SyncStateChanged += this.OnSyncStateChanged;
		SyncManager.SyncState syncState = SyncManager.Instance.State;
		// An Ok or Failed state present on enable is shown as Idle, so those clips play only for
		// results that arrive while the indicator is enabled.
		if (syncState == SyncManager.SyncState.Failed || syncState == SyncManager.SyncState.Ok)
		{
			syncState = SyncManager.SyncState.Idle;
		}
		this.OnSyncStateChanged(syncState);
	}

	private void OnDisable()
	{
		SyncManager.Instance.SyncStateChanged -= this.OnSyncStateChanged;
	}

	private void OnSyncStateChanged(SyncManager.SyncState state)
	{
		this.PlayAnimation(state);
	}

	private void PlayAnimation(SyncManager.SyncState state)
	{
		switch (state)
		{
		case SyncManager.SyncState.Idle:
			this.animator.Play(ClipData.HashIdle);
			break;
		case SyncManager.SyncState.Stage1:
			// Stages 1 and 2 play the same white clip and differ only in the speed parameter, 1
			// versus 2. The other states leave that parameter as it was.
			this.animator.SetFloat("speed", 1f);
			this.animator.Play(ClipData.HashWhite);
			break;
		case SyncManager.SyncState.Stage2:
			this.animator.SetFloat("speed", 2f);
			this.animator.Play(ClipData.HashWhite);
			break;
		case SyncManager.SyncState.Stage3:
			this.animator.Play(ClipData.HashGreen);
			break;
		case SyncManager.SyncState.Ok:
			this.animator.Play(ClipData.HashOk);
			break;
		case SyncManager.SyncState.Failed:
			this.animator.Play(ClipData.HashFailed);
			break;
		}
	}

	private Animator animator;
}
