using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

/// <summary>
/// The part of the save every game of ours keeps: who and where the player is, sessions and
/// time played, ads, purchases, review and notification answers, language and sound choices.
/// Times are device ticks.
/// </summary>
public class BaseData
{
	public const long CurrentSaveFileVersion = 2L;

	public enum ReviewStates
	{
		NotAsked,
		Pending,
		Reviewed,
		NeedsImprovement
	}

	public long SaveFileVersion;
	/// <summary>Made once per install; saves from other installs carry another one.</summary>
	public string originatorId;
	public string playerId;
	public string DeviceName;

	/// <summary>Zero until the first start stamps it.</summary>
	public long InstallTime;
	/// <summary>Zero until the first save.</summary>
	public long LastSaved;
	/// <summary>When this install last saved, as the cloud knew it (set on cloud loads).</summary>
	public long OriginatorLastSaveCloud;

	public ReactiveProperty<int> SessionNumber;
	public ReactiveProperty<long> LastSessionStart;
	/// <summary>Ticks played in the sessions before this one.</summary>
	public ReactiveProperty<long> SumOfPreviousSessionTimes;
	/// <summary>Minutes played in the sessions before this one.</summary>
	public long MinutesInGame;
	public ReactiveProperty<int> DaysRetained;

	public ReactiveProperty<int> PurchasesMade;
	public int AdsInSession;
	public int AdsInLifetime;
	public List<AdHistory> AdsWatched;

	public ReactiveProperty<ReviewStates> ReviewState;
	public ReactiveProperty<bool> HasReviewed;
	public ReactiveProperty<bool> NotificationDecision;
	/// <summary>
	/// Raised when the cloud holds other progress than this device; a signal of this run, not
	/// saved (the next start's auto sync finds the conflict again).
	/// </summary>
	public ReactiveProperty<bool> CloudSyncConflict;

	public ReactiveProperty<string> FBId;
	/// <summary>The language the player picked; null or empty follows the device.</summary>
	public string Language;
	public ReactiveProperty<bool> SoundsOn;
	public ReactiveProperty<bool> MusicOn;

	public BaseData(long nowTicks)
	{
		SaveFileVersion = CurrentSaveFileVersion;
		originatorId = Guid.NewGuid().ToString();
		playerId = Guid.NewGuid().ToString();
		DeviceName = SystemInfo.deviceModel;
		InstallTime = 0L;
		LastSaved = 0L;
		OriginatorLastSaveCloud = 0L;
		SessionNumber = new ReactiveProperty<int>(0);
		LastSessionStart = new ReactiveProperty<long>(nowTicks);
		SumOfPreviousSessionTimes = new ReactiveProperty<long>(0L);
		MinutesInGame = 0L;
		DaysRetained = new ReactiveProperty<int>(0);
		PurchasesMade = new ReactiveProperty<int>(0);
		AdsInSession = 0;
		AdsInLifetime = 0;
		AdsWatched = new List<AdHistory>();
		ReviewState = new ReactiveProperty<ReviewStates>(ReviewStates.NotAsked);
		HasReviewed = new ReactiveProperty<bool>(false);
		// Android asks no permission for local notifications, so reminders start allowed.
		NotificationDecision = new ReactiveProperty<bool>(true);
		CloudSyncConflict = new ReactiveProperty<bool>(false);
		FBId = new ReactiveProperty<string>(string.Empty);
		Language = null;
		SoundsOn = new ReactiveProperty<bool>(true);
		MusicOn = new ReactiveProperty<bool>(true);
	}
}
