using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

/// <summary>
/// The December gift: once every RudolfTime seconds the player may open it for a free puzzle
/// piece, once the farm mastery is unlocked (nine plots).
/// </summary>
public class RudolfManager : MonoBehaviour
{
    [Inject] private GameService game;
    [Inject] private GachaService gacha;
    [Inject] private TimeService timeService;
    [Inject] private LocalizationService localization;

    public GameObject GiftButton;

    ReactiveProperty<bool> GiftAvailable;

    void Start()
    {
        // While away the timer runs down in GameService.OnLoad; here it runs down each second.
        Observable.Interval(TimeSpan.FromSeconds(1f))
            .Where(_ => game.Player.RudolfTimer.Value > 0)
            .Subscribe(_ => game.Player.RudolfTimer.Value = Mathf.Max(0, game.Player.RudolfTimer.Value - 1f))
            .AddTo(this);

        GiftAvailable = game.Player.RudolfTimer
            .CombineLatest(game.Player.MostPlotsUnlocked, (timer, plots) => timer <= 0 && plots >= 9 && timeService.NowUTC().Month == 12)
            .ToReactiveProperty();

        GiftAvailable
            .Subscribe(available => GiftButton.SetActive(available))
            .AddTo(this);
    }

    public void OpenGift()
    {
        if (!GiftAvailable.Value)
        {
            this.debug("No seasonal gift to open");
            return;
        }
        game.Player.RudolfTimer.Value = game.settings.RudolfTime;
        gacha.OpenGachaBox(true);
    }

    /// <summary>
    /// Fills the texts of the seasonal piece effect.
    /// </summary>
    public void SetTexts(GameObject effect)
    {
        effect.transform.Find("parent/Text").GetComponent<Text>().text = localization.Text("CODE.FarmMastery.SeasonalPieceFound.text");
    }
}
