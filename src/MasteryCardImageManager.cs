/*
 * Builds a preview of one ingredient's card as it would look after gaining extra pieces or card
 * levels, without writing to the player's own card data. Each public entry point first copies the
 * player's card into a fresh CardData with GetTempCardData, then advances that copy with
 * AddCardPieces or AddCardLevels. The result is either rendered through a short-lived card object
 * into a texture shown on a new Image object, or returned as a live, initialized card object.
 * Every call instantiates new objects, which the caller then owns.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Big;

public class MasteryCardImageManager : MonoBehaviour
{
    [Inject] GameInstantiator instantiator;
    [Inject] GameService game;
    [Inject] GachaService gacha;
    
    public RenderToTexture cardRenderer;
    public GameObject CardPrefab;
    public GameObject CardImagePrefab;

    public GameObject GetPlotImageObjectWithPiecesAdded(string ingredient, int pieces)
    {
        var newCardData = AddCardPieces(GetTempCardData(ingredient), pieces);
        return GetPlotImageObject(GetPlotTextureFromCardData(newCardData), ingredient);
    }
    
    public GameObject GetPlotImageObjectWithCardLevelsAdded(string ingredient, int levels)
    {
        var newCardData = AddCardLevels(GetTempCardData(ingredient), levels);
        return GetPlotImageObject(GetPlotTextureFromCardData(newCardData), ingredient);
    }

    public GameObject GetOriginalPlotGameObjectWithPiecesAdded(string ingredient, int pieces)
    {
        var newCardData = AddCardPieces(GetTempCardData(ingredient), pieces);
        return GetOrigCardGameObject(newCardData);
    }
    
    public GameObject GetOriginalPlotGameObjectWithLevelsAdded(string ingredient, int levels)
    {
        var newCardData = AddCardLevels(GetTempCardData(ingredient), levels);
        return GetOrigCardGameObject(newCardData);
    }

    /// <summary>
    /// Each step moves the level up by one with Next() until Platinum is reached, then adds
    /// platinum levels instead; for example, one step below Platinum with levels = 3 gives Platinum
    /// plus 2 platinum levels.
    /// </summary>
    private CardData AddCardLevels(CardData cd, int levels)
    {
        for (var i = 0; i < levels; i++)
        {
            if (cd.CardLevels.Value != CardLevel.Platinum)
                cd.CardLevels.Value = cd.CardLevels.Value.Next();
            else
            {
                // The level stays Platinum, but it is re-emitted so subscribers are notified even
                // though the value did not change.
                cd.CardLevels.SetValueAndForceNotify(CardLevel.Platinum);
                cd.PlatinumLevels.Value++;
            }
        }
        
        return cd;
    }
    
    /// <summary>
    /// Adds one piece at a time and calls UpdateCardLevels after each one, so the next piece is
    /// chosen with the grid size for whatever level that call leaves.
    /// </summary>
    private CardData AddCardPieces(CardData cd, int pieces)
    {
        for (var i = 0; i < pieces; i++)
        {
            cd.UnlockedPieces.Add(GiveNextPiece(cd));
            gacha.UpdateCardLevels(cd);
        }

        return cd;
    }

    /// <summary>
    /// The card object exists only long enough to render: its data is set, it is drawn through
    /// cardRenderer, and then it is destroyed, leaving only the texture.
    /// </summary>
    public Texture GetPlotTextureFromCardData(CardData cd)
    {
        var cgo = instantiator.Instantiate(CardPrefab);
        var cgc = cgo.GetComponent<CardManager>();
        cgc.data = cd;
        cgc.name = "Card" + cd.IngredientName;
        // Get texture
        var texture = cgc.GetTexture(cardRenderer);
        // Destroy object
        cgo.DestroyAndNotify();

        return texture;
    }
    
    public GameObject GetPlotImageObject(Texture tex, string ingredient)
    {
        // Instantiate object
        var imgObj = instantiator.Instantiate(CardImagePrefab);
        imgObj.name = "Card" + ingredient;
        // Set image
        var image = imgObj.GetComponent<Image>();
        // Instantiate material (so we don't modify asset)
        var mat = new Material(image.material);
        // _MainTex is the standard main texture slot of Unity shaders.
        mat.SetTexture("_MainTex", tex);
        image.material = mat;

        return imgObj;
    }

    private GameObject GetOrigCardGameObject(CardData cd)
    {
        // Instantiate card
        var cgo = instantiator.Instantiate(CardPrefab);
        var cgc = cgo.GetComponent<CardManager>();
        cgc.data = cd;
        cgc.name = "Card" + cd.IngredientName;
        
        // Init runs after data and name are set, so it builds the card from the advanced copy.
        cgc.Init();

        return cgo;
    }

    private CardData GetTempCardData(string ing)
    {
        var cd = new CardData
        {
            IngredientName = ing
        };
        
        // First throws InvalidOperationException if the player has no card for this ingredient.
        var origCardData = game.Player.CardDatas.First(d => d.IngredientName == ing);
        cd.CardLevels.Value = origCardData.CardLevels.Value;
        cd.PlatinumLevels.Value = origCardData.PlatinumLevels.Value;
        
        // Copy data to new object
        for (var k = 0; k < origCardData.UnlockedPieces.Count; k++)
            cd.UnlockedPieces.Add(origCardData.UnlockedPieces[k]);
        
        return cd;
    }
    
    // Gives a piece that the player doesn't already have
    private int GiveNextPiece(CardData cd)
    {
        // Returns the lowest index below the grid maximum for the current level that is not yet
        // unlocked; for example, with a maximum of 4 and pieces {0,1,3} it returns 2. On a full
        // grid it returns 0.
        for (var i = 0; i < gacha.cardGridMaxAmount(cd.CardLevels.Value); i++)
            if (!cd.UnlockedPieces.Contains(i))
                return i;

        return 0;
    }
}
