/*
 * Warning popup shown before a purchase. Setting a cash upgrade clears any gem item and the
 * reverse, each with its own warning text. confirm() buys whichever one is set and closes the
 * popup with a matching label, or only logs if neither is set.
 */
using UnityEngine;
using UnityEngine.UI;
using FarmAway;
using Zenject;

public class DangerousSeedsPopupMgr : MonoBehaviour 
{
	[Inject]
	private GameService game;
	[Inject]
	private GemShopManager gemShopManager;
	[Inject]
	private LocalizationService loc;

	private UpgradeItem cashItemToBePurchased;

	private GemItem gemItemToBePurchased;

	public Text WarningText;
	
	public void setItemToBePurchased(UpgradeItem itm)
	{
		cashItemToBePurchased = itm;
		gemItemToBePurchased = null;
		WarningText.text = loc.Text("boots.purchaseWarningText01");
	}

	public void setGemItemToBePurchased(GemItem itm)
	{
		gemItemToBePurchased = itm;
		cashItemToBePurchased = null;
		WarningText.text = loc.Text("boots.purchaseWarningText02");
	}
	
	public void confirm()
	{
		if (cashItemToBePurchased != null)
		{
			game.BuySeedUpgrade (cashItemToBePurchased, plotManager());
			game.UI.CloseDangerousSeedsPopup("DangerousSeedItemPurchased");
			return;
		}

		if (gemItemToBePurchased != null)
		{
			gemShopManager.BuyGemItem(gemItemToBePurchased, true);
			game.UI.CloseDangerousSeedsPopup("DangerousGemItemPurchased");
			return;
		}
		Debug.Log("Dangerous Seed Item Not Recognized");
	}
	
	/// <summary>
	/// Looks up the upgrade's plot by name and returns null when no plot matches; it is called only
	/// while a cash item is set.
	/// </summary>
	private PlotManager plotManager()
	{
		GameObject plotObj;
		if (game.Plots.TryGetValue (cashItemToBePurchased.PlotName (), out plotObj))
		{
			return plotObj.GetComponent<PlotManager>();
		}		
		return null;
	}
}
