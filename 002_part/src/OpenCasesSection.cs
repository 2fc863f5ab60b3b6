using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The shop's section of unopened packs: a CasePanel for each box type, in Shop.Box order.
/// </summary>
public class OpenCasesSection : MonoBehaviour
{
    [SerializeField]
    private CasePanel prefabCasePanel;
    [SerializeField]
    private LayoutGroup groupPanels;

    private readonly List<CasePanel> casePanels = new List<CasePanel>();

    public Action<Shop.Box> ButtonOpenClicked
    {
        get;
        set;
    }

    private void Awake()
    {
        for (Shop.Box box = Shop.Box.Shop_Box1; box < Shop.Box.Count; ++box)
        {
            var panel = Instantiate(prefabCasePanel, groupPanels.transform, false);
            panel.gameObject.SetActive(true);
            var boxType = box;
            panel.ButtonOpenClicked = () => ButtonOpenClicked(boxType);
            panel.ToggleInfoClicked = OnToggleInfoClicked;
            panel.Init(box);
            casePanels.Add(panel);
        }
    }

    /// <summary>
    /// One info balloon at a time: opening one closes the others'.
    /// </summary>
    private void OnToggleInfoClicked(CasePanel clicked)
    {
        foreach (var panel in casePanels)
        {
            if (panel != clicked)
            {
                panel.CloseAllBalloons();
            }
        }
    }

    public Image GetBoxImage(Shop.Box boxType)
    {
        return casePanels.Find(p => p.BoxType == boxType).ImageBox;
    }
}
