using UnityEngine;
using UniRx;
using Zenject;

/// <summary>
/// A received gift in the mailbox. Opening gives its reward once: a friend's gift only after its
/// app requests are consumed on Facebook, a developer gift at once. The opened item is removed
/// through GiftingService.GiftOpenedFromID.
/// </summary>
public class GiftMenuItem : MonoBehaviour {

	[Inject] private GameService game;
	[Inject] private GiftingService gifting;
	[Inject] private FacebookService facebook;
	[Inject] private LocalizationService loc;

	/// <summary>
	/// Shows the sender's name.
	/// </summary>
	public DataObj dataObjName;

	public Gift Gift;

	/// <summary>
	/// True from the start of opening until the reward is given or opening failed; the open-all
	/// run waits on it.
	/// </summary>
	public bool Opening;

	private SlerpManager m_slerp;

	/// <summary>
	/// The slerp manager flies the reward to the HUD; null shows no effect.
	/// </summary>
	public void Setup(Gift gift, SlerpManager slerp) {
		Gift = gift;
		m_slerp = slerp;
		dataObjName.Write(gift.FromName);
	}

	/// <summary>
	/// Opened by the open-all run of GiftingService.
	/// </summary>
	public void OpenGift() {
		Open(GiftOpenType.OpenAll);
	}

	/// <summary>
	/// The item's own button.
	/// </summary>
	public void OpenSingleGift() {
		Open(GiftOpenType.Single);
	}

	private void Open(GiftOpenType openType) {
		if (Opening) {
			return;
		}
		Opening = true;
		this.debug("Opening gift from " + Gift.FromID + " (" + Gift.SenderType + "), " + Gift.GiftIDs.Count + " request(s)");

		if (Gift.SenderType != GiftSenderType.FBFriend) {
			GiveReward(openType);
			return;
		}

		// Input stays blocked until Facebook answers; Skip(1) drops the current value so only the
		// result of this consumption is taken.
		gifting.BlockingState.Value = true;
		facebook.GiftsConsumed
			.Skip(1)
			.Take(1)
			.Subscribe(consumed => {
				gifting.BlockingState.Value = false;
				if (consumed) {
					GiveReward(openType);
				} else {
					this.debug("Could not consume gift requests of " + Gift.FromID);
					if (!game.InternetConnectionAvailable.Value)
						game.UI.MakeNotificationBannerObject(loc.Text("mailbox.ListItem.NoNetwork.Desc"));
					Opening = false;
				}
			}).AddTo(this);

		facebook.ConsumeGifts(Gift.GiftIDs);
	}

	private void GiveReward(GiftOpenType openType) {
		game.GiftOpened(Gift);
		gifting.GiftOpened.Value = new GiftOpened(Gift, openType);

		if (m_slerp != null) {
			m_slerp.SlerpFromHud(transform.position);
		}

		Opening = false;
		// Forced, so the same sender id notifies again (developer gifts share one id).
		gifting.GiftOpenedFromID.SetValueAndForceNotify(Gift.FromID);
	}
}
