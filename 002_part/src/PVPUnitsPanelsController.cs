/*
 * Pages through pooled unit panels of hire buttons using three slot transforms under a sliding
 * content object. FillPanels packs buttons into as many panels as needed and opens page 0; the
 * arrows rotate the slots, reparent panels so the current page sits in the middle slot with its
 * neighbours beside it, and slide the content back to centre. EmptyPanels returns every panel to
 * the pool.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class PVPUnitsPanelsController : MonoBehaviour {
	private const float SwitchTime = 0.3f;
	private const int PanelsOffsetX = 400;

	[SerializeField]
	private Button rightButton;
	[SerializeField]
	private Button leftButton;
	[SerializeField]
	private Transform content;
	[SerializeField]
	private Transform leftContent;
	[SerializeField]
	private Transform middleContent;
	[SerializeField]
	private Transform rightContent;
	[SerializeField]
	private Transform panelsParking;
	[SerializeField]
	private PVPUnitsPanelsPool pvpUnitsPanelsPool;

	private int currentPage;
	private List<PVPUnitsPanel> activePanels = new List<PVPUnitsPanel>();

	private void Awake() {
		rightButton.onClick.AddListener(OnRightButtonClicked);
		leftButton.onClick.AddListener(OnLeftButtonClicked);
	}

	private void OnLeftButtonClicked() {
		Transform tempPanel = leftContent;
		leftContent = rightContent;
		rightContent = middleContent;
		middleContent = tempPanel;

		// The old left slot becomes middle; content jumps to x -400 so that slot stays where it
		// was on screen, then slides to 0 to bring it to the centre.
		content.localPosition = new Vector3(-PanelsOffsetX, -13, 0f);
		leftContent.localPosition = new Vector3(-PanelsOffsetX, 0, 0f);
		middleContent.localPosition = Vector3.zero;
		rightContent.localPosition = new Vector3(PanelsOffsetX, 0f, 0f);

		currentPage--;
		OnPageChanged();
		
		content.DOLocalMoveX(0f, SwitchTime)
			.OnStart(() => {
				FpsManager.Instance.PushHighFps(GetType() + "left");
				leftButton.interactable = false;
				rightButton.interactable = false;
			})
			.OnKill(() => {
				FpsManager.Instance.PopFps(GetType() + "left");
				leftButton.interactable = true;
				rightButton.interactable = true;
			});
	}

	private void OnRightButtonClicked() {
		Transform tempPanel = rightContent;
		rightContent = leftContent;
		leftContent = middleContent;
		middleContent = tempPanel;

		content.localPosition = new Vector3(PanelsOffsetX, -13, 0f);
		leftContent.localPosition = new Vector3(-PanelsOffsetX, 0, 0f);
		middleContent.localPosition = Vector3.zero;
		rightContent.localPosition = new Vector3(PanelsOffsetX, 0f, 0f);

		currentPage++;
		OnPageChanged();
		
		content.DOLocalMoveX(0f, SwitchTime)
			.OnStart(() => {
				FpsManager.Instance.PushHighFps(GetType().Name + "right");
				leftButton.interactable = false;
				rightButton.interactable = false;
			})
			.OnKill(() =>  {
				FpsManager.Instance.PopFps(GetType().Name + "right");
				leftButton.interactable = true;
				rightButton.interactable = true;
			});
	}

	private void OnPageChanged() {
		// Arrows hide at the first and last page, which keeps currentPage inside the list.
		leftButton.gameObject.SetActive(currentPage > 0);
		rightButton.gameObject.SetActive(currentPage < activePanels.Count - 1);
		foreach (PVPUnitsPanel panel in activePanels) {
			panel.transform.SetParent(panelsParking, false);
		}

		// Example: with 3 panels on page 1, panel 0 goes left, panel 1 middle and panel 2 right;
		// the rest stay parked.
		activePanels[currentPage].transform.SetParent(middleContent, false);
		if (currentPage > 0) {
			activePanels[currentPage - 1].transform.SetParent(leftContent, false);
		}

		if (currentPage < activePanels.Count - 1) {
			activePanels[currentPage + 1].transform.SetParent(rightContent, false);
		}
	}

	public void FillPanels(IEnumerable<PVPHireButton> buttons) {
		// One panel is always taken first, so even no buttons give a page 0 for OnPageChanged.
		PVPUnitsPanel unitsPanel = pvpUnitsPanelsPool.Get();
		activePanels.Add(unitsPanel);
		foreach (PVPHireButton b in buttons) {
			// When a panel is full a fresh one is taken and the same button retried; this relies
			// on an empty panel accepting any button.
			while (!unitsPanel.TryAddButton(b)) {
				unitsPanel = pvpUnitsPanelsPool.Get();
				activePanels.Add(unitsPanel);
			}
		}
		
		currentPage = 0;
		OnPageChanged();
	}

	/// <summary>
	/// FillPanels appends to activePanels, so call this before filling again.
	/// </summary>
	public void EmptyPanels() {
		foreach (PVPUnitsPanel activePanel in activePanels) {
			pvpUnitsPanelsPool.ReturnObject(activePanel);
		}
		activePanels.Clear();
	}
}
