using UnityEngine;
using System.Linq;
using FarmAway;
using Zenject;
using UniRx;
using UnityEngine.UI;

/// <summary>
/// Crop selection manager. Handles first time selecting a plot and changing a plot's crops later
/// </summary>
public class CropSelectionManager : MonoBehaviour
{
    [Inject]
    private GameService game;
    [Inject]
    private PlayerData player;
    [Inject]
    private GameInstantiator instantiator;
    [Inject]
    private PlotDatas plotDatas;

    /// <summary>
    /// plot card for choosing a plot already been activated
    /// </summary>
    public GameObject cardPrefab;
    /// <summary>
    /// plot card for an unactivated plot
    /// </summary>
    public GameObject selectableCardPrefab;
    public GameObject cardContainer;

    [Inject]
    private void Init()
    {
    }

    void OnEnable()
    {
        // Cleanup
        foreach (Transform child in cardContainer.transform)
        {
            child.gameObject.DestroyAndNotify();
        }

        PlotManager plot = game.SelectCropForPlot.Value;
        // The default crop is looked up by farm position, the same key used for the candidate list
        // below.
        string defaultCropName = plotDatas.getDefaultPlotNameForPosition(plot.Data.FarmPosition);

		// Candidates are the crops allowed at this plot's farm position, with the default crop
		// first and the rest sorted by name; First throws if the player has no card data for a
		// listed crop.
		var cardData = plotDatas.getPlotNamesForPosition(plot.Data.FarmPosition).Select(c => player.CardDatas.First(d => d.IngredientName == c)).OrderByDescending(c => c.IngredientName == defaultCropName).ThenBy(c => c.IngredientName).ToList();
		cardData.ForEach(candidateCardData =>
		{
			// show a different card prefab for not unlocked plots
			bool selectable = candidateCardData.CardLevels.Value != CardLevel.Locked;
			GameObject prefab = selectable ? selectableCardPrefab : cardPrefab;
			
			// instantiate the card
			var card = instantiator.Instantiate(prefab);
			var cardManager = card.GetComponent<CardManager>();
			cardManager.data = candidateCardData;
			cardManager.name = "Card" + candidateCardData.IngredientName;
			card.transform.SetParent(cardContainer.transform, false);
			cardManager.Init();
			
			if (selectable)
			{
				// Only unlocked crops get a button; the lambda captures this iteration's card
				// data, so each button selects its own crop.
				card.AddComponent<Button>().onClick.AddListener(() => SelectCrop(plot, candidateCardData.IngredientName));
			}
		});
    }

    void SelectCrop(PlotManager plot, string crop)
    {
        Debuggable.debug(this, "SelecCrop " + plot.Data.Name + " " + crop);
        foreach (Transform child in cardContainer.transform)
        {
            child.gameObject.DestroyAndNotify();
        }

        game.ActivateAndUnlockPlotWithCrop(plot, crop);
        
        // Closing waits one frame so the destroyed cards are gone and the new plot instances are
        // in place before the menu refresh.
        Observable.NextFrame().Subscribe(_ =>
        {
            // needs to be refreshed for the volatile card data panel, but only after the instances are properly in place
            game.UI.CloseChooseCropMenu();
        }).AddTo(this);
    }
}
