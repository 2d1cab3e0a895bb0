using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Zenject;

/// <summary>
/// The friend-farmer panel over each plot: how many friends farm it, and the button that asks
/// friends to join it. The panels show while the HUD's friend farmer toggle is on.
/// </summary>
public class FriendFarmerManager : MonoBehaviour
{
    [Inject] GameService game;
    [Inject] GameInstantiator instantiator;

    public GameObject FriendFarmerPanelPrefab;
    public Transform FriendFarmerPanelParent;

    Dictionary<int, GameObject> m_panels = new Dictionary<int, GameObject>();

    void Start()
    {
        foreach (PlotManager pm in game.PlotManagers()) {
            MakeFriendFarmerPanelObject(pm.Data.Name, pm);
        }
        ShowPanels(game.UI.FriendFarmerToggle.isOn);
    }

    public void ShowPanels(bool show)
    {
        FriendFarmerPanelParent.gameObject.SetActive(show);
    }

    public void MakeFriendFarmerPanelObject(string plotName, PlotManager pm)
    {
        int position = pm.Data.FarmPosition;
        GameObject panel = instantiator.Instantiate(FriendFarmerPanelPrefab);
        panel.name = "FriendFarmerPanel" + position;
        panel.transform.SetParent(FriendFarmerPanelParent, false);
        panel.transform.position = game.UI.OverPlot(pm.transform.position);
        m_panels[position] = panel;

        Text count = panel.GetComponentInChildren<Text>();
        pm.State.FriendFarmers.ObserveCountChanged(true)
            .Select(c => c.ToString())
            .SubscribeToText(count)
            .AddTo(panel);
        panel.GetComponentInChildren<Button>().onClick.AddListener(() => AddFriendFarmerToPlot(plotName));
    }

    public void DestroyFriendFarmerPanelObject(string plotName, int farmPosition)
    {
        GameObject panel;
        if (m_panels.TryGetValue(farmPosition, out panel)) {
            this.debug("Remove friend farmer panel of " + plotName);
            m_panels.Remove(farmPosition);
            panel.DestroyAndNotify();
        }
    }

    /// <summary>
    /// The panel's button: asks Facebook friends to farm the named plot.
    /// </summary>
    public void AddFriendFarmerToPlot(string plotName)
    {
        game.Plots[plotName].GetComponent<PlotManager>().AddFriendFarmerClicked();
    }
}
