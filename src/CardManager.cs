using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

/// <summary>
/// Shows a crop's mastery card: the crop's name, the frame of its level, the pieces found (the
/// children "fgMask/pos1" and on, one per grid cell) and the platinum level.
/// </summary>
public class CardManager : MonoBehaviour
{
    [Inject] private GachaService gacha;
    [Inject] private PlotDatas plotDatas;
    [Inject] private LocalizationService localization;

    public CardData data;

    public Text NameText;
    public Text PlatinumLevelText;
    public GameObject FrameLocked, FrameBronze, FrameSilver, FrameGold, FramePlatinum;

    /// <summary>
    /// data must be set first. Later changes of the card show at once.
    /// </summary>
    public void Init()
    {
        NameText.text = localization.Text(plotDatas.NameToData[data.IngredientName].NameKey());

        data.CardLevels
            .Subscribe(level =>
            {
                FrameLocked.SetActive(level == CardLevel.Locked);
                FrameBronze.SetActive(level == CardLevel.Bronze);
                FrameSilver.SetActive(level == CardLevel.Silver);
                FrameGold.SetActive(level == CardLevel.Gold);
                FramePlatinum.SetActive(level == CardLevel.Platinum);
                showPieces();
            })
            .AddTo(this);

        data.UnlockedPieces.ObserveCountChanged()
            .Subscribe(_ => showPieces())
            .AddTo(this);

        data.PlatinumLevels
            .Subscribe(level =>
            {
                PlatinumLevelText.gameObject.SetActive(level > 0);
                PlatinumLevelText.text = level.ToString();
            })
            .AddTo(this);
    }

    /// <summary>
    /// A cell shows when its piece of the current grid is found; cells beyond the grid hide.
    /// </summary>
    void showPieces()
    {
        Transform mask = transform.Find("fgMask");

        int largestGrid = CardLevelExt.AllLevels.Max(level => gacha.cardGridMaxAmount(level));
        for (int position = 0; position < largestGrid; position++)
        {
            Transform cell = mask.FindDeepChild("pos" + (position + 1));
            if (cell != null)
            {
                cell.gameObject.SetActive(data.UnlockedPieces.Contains(position));
            }
        }
    }

    /// <summary>
    /// The card as a picture, for previews.
    /// </summary>
    public Texture GetTexture(RenderToTexture cardRenderer)
    {
        Init();
        return cardRenderer.Render(gameObject);
    }
}
