using System;
using UniRx;

/// <summary>
/// The saved state of one crop's plot. A new state is locked and holds startingProduction stacks,
/// which it gets back at every harvest; a non-empty friendFarmer is the id of a friend farming on
/// it.
/// </summary>
public class PlotState
{
	public ReactiveProperty<bool> Locked;
	public ReactiveProperty<bool> Farmer;
	public ReactiveCollection<string> FriendFarmers;
	public ReactiveProperty<float> ProductionAmount;
	/// <summary>
	/// Ripe crop not yet collected, in rounds of the plot's production.
	/// </summary>
	public ReactiveProperty<float> AccumulatedCrop;
	/// <summary>
	/// When the round now growing started.
	/// </summary>
	public ReactiveProperty<DateTime> FarmingStarted;

	private float startingProduction;

	public PlotState(string friendFarmer, float startingProduction)
	{
		this.startingProduction = startingProduction;
		Locked = new ReactiveProperty<bool>(true);
		Farmer = new ReactiveProperty<bool>(false);
		FriendFarmers = new ReactiveCollection<string>();
		if (!string.IsNullOrEmpty(friendFarmer)) {
			FriendFarmers.Add(friendFarmer);
		}
		ProductionAmount = new ReactiveProperty<float>(startingProduction);
		AccumulatedCrop = new ReactiveProperty<float>(0f);
		FarmingStarted = new ReactiveProperty<DateTime>(DateTime.UtcNow);
	}

	/// <summary>
	/// The harvest locks the plot again with its starting stacks and no farmer. Friend farmers stay.
	/// </summary>
	public void DoPrestige()
	{
		Locked.Value = true;
		Farmer.Value = false;
		ProductionAmount.Value = startingProduction;
		AccumulatedCrop.Value = 0f;
		FarmingStarted.Value = DateTime.UtcNow;
	}
}
