/*
 * Fills a player statistics panel by binding each text field to a value in Start. Every
 * subscription is tied to this component through AddTo and ends when it is destroyed. Some values
 * are reactive properties, while others are polled each frame with ObserveEveryValueChanged.
 */
using Big;
using System;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;

using UniRx;

using Zenject;

public class UIPlayerStats : MonoBehaviour
{
	[Inject]
	private GameService game;

	[Inject]
	private GachaService gacha;

	[Inject]
	private TimeService timeService;

	[Inject]
	private LocalizationService localization;

	[SerializeField]
	private Text harvestsDone;

	[SerializeField]
	private Text lifetimeEarnings;

	[SerializeField]
	private Text lifetimeSeeds;

	[SerializeField]
	private Text goalsCompleted;

	[SerializeField]
	private Text lifetimeShoeboxes;

	[SerializeField]
	private Text giftsSent;

	[SerializeField]
	private Text giftsOpened;

	[SerializeField]
	private Text hoursPlayed;

	[SerializeField]
	private Text plotsUnlocked;

	[SerializeField]
	private Text playerExp;

	[SerializeField]
	private Text lifetimeTaps;

	[SerializeField]
	private Text playerTitle;

	[SerializeField]
	private Text playerLvl;

	private void Start()
	{
		this.game.Player.HarvestsDone.SubscribeToText(this.harvestsDone).AddTo(this);
		(from earnings in this.game.Player.LifetimeEarnings
		select BigString.ToString(earnings, 3)).SubscribeToText(this.lifetimeEarnings).AddTo(this);
		this.game.Player.PlayerGoalsCompleted.SubscribeToText(this.goalsCompleted).AddTo(this);
		(from seeds in this.game.Player.ObserveEveryValueChanged(p => p.CumulativePrestigePoints)
		select BigString.ToString(seeds, 3)).SubscribeToText(this.lifetimeSeeds).AddTo(this);
		this.game.Player.ObserveEveryValueChanged(p => p.LifeTimeGiftsOpened).SubscribeToText(this.giftsOpened).AddTo(this);
		// Gifts sent is polled like gifts opened; the shoebox binding that follows shows "N/A"
		// instead of 0.
		this.game.Player.ObserveEveryValueChanged(p => p.LifeTimeGiftsSent).SubscribeToText(this.giftsSent).AddTo(this);
		(from s in this.game.Player.LifetimeShoeboxes
		select (s != 0) ? s.ToString() : "N/A").SubscribeToText(this.lifetimeShoeboxes).AddTo(this);
		this.gacha.UnlockedIngredients.SubscribeToText(this.plotsUnlocked).AddTo(this);
		this.game.Player.Experience.SubscribeToText(this.playerExp).AddTo(this);
		// After taps, hours played is stored MinutesInGame plus whole minutes since
		// LastSessionStart, measured against TimeService's UTC now, then integer-divided by 60.
		// For example, 100 stored minutes plus 45 this session gives 145 minutes, shown as 2.
		// StartWith(0) fills the value at once rather than after the first 60-second tick.
		this.game.Player.ObserveEveryValueChanged(p => p.TapsInLifetime).SubscribeToText(this.lifetimeTaps).AddTo(this);
		(from time in from _ in Observable.Interval(TimeSpan.FromSeconds(60.0)).StartWith(0L)
			select this.game.Player.MinutesInGame + (int)new TimeSpan(this.timeService.NowUTC().Ticks - this.game.Player.LastSessionStart.Value).TotalMinutes
		select (int)(time / 60L)).SubscribeToText(this.hoursPlayed).AddTo(this);
		(from lvl in this.game.PlayerXp.CurrentLevel
		select this.localization.Text(lvl.titleKey, new object[0])).SubscribeToText(this.playerTitle).AddTo(this);
		// Level number and the localized title above both come from PlayerXp; the title is
		// re-localized whenever CurrentLevel emits.
		this.game.PlayerXp.PlayerLevel.SubscribeToText(this.playerLvl).AddTo(this);
	}
}
