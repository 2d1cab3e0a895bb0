using System.Collections.Generic;
using UniRx;
using UnityEngine;

/// <summary>
/// The player's level, following the experience in PlayerData. Experience comes with play: every
/// stack planted, every plot unlocked (PlotManager), every upgrade bought and every harvest done.
/// </summary>
public class PlayerXp
{
	public const float XpPerStack = 1f;
	public const float XpPerUnlock = 10f;
	public const float XpPerUpgrade = 5f;
	public const float XpPerHarvest = 50f;

	public List<PlayerXpLevel> levels;

	/// <summary>
	/// 1-based; changes only when a level threshold is passed.
	/// </summary>
	public ReactiveProperty<int> PlayerLevel;
	public ReactiveProperty<PlayerXpLevel> CurrentLevel;

	private PlayerData player;

	public PlayerXp(PlayerData player, List<PlayerXpLevel> levels)
	{
		this.player = player;
		this.levels = levels;

		PlayerLevel = player.Experience.Select(_ => PlayerData.GetXpLevel(player, levels)).ToReactiveProperty();
		CurrentLevel = PlayerLevel.Select(l => levels[Mathf.Clamp(l - 1, 0, levels.Count - 1)]).ToReactiveProperty();

		player.CashUpgradeItems.ObserveAdd()
			.Merge(player.SeedUpgradeItems.ObserveAdd())
			.Subscribe(_ => AddExperience(XpPerUpgrade));

		// Skip(1) drops the count loaded from the save.
		player.HarvestsDone.Skip(1).Subscribe(_ => AddExperience(XpPerHarvest));
	}

	public void AddExperience(float xp)
	{
		player.Experience.Value += xp;
	}
}
