using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Zenject;

/// <summary>
/// A friend on the send list, shown while their gift cooldown is over. A sent gift puts the friend
/// on cooldown and removes the item through GiftingService.GiftSentToID.
/// </summary>
public class SendGiftMenuItem : MonoBehaviour {

	[Inject] private GameService game;
	[Inject] private GiftingService gifting;
	[Inject] private FacebookService facebook;
	[Inject] private LocalizationService loc;

	public Text FriendName;

	public Gift GiftItm;

	public void Setup(Gift gift) {
		GiftItm = gift;
		FriendName.text = gift.ToName;
	}

	/// <summary>
	/// The item's own button: sends a gift to this friend only.
	/// </summary>
	public void SendGift() {
		gifting.BlockingState.Value = true;

		// Skip(1) drops the current value so only the result of this send is taken, once.
		facebook.GiftsSent
			.Skip(1)
			.Take(1)
			.Subscribe(success => {
				if (success && !string.IsNullOrEmpty(facebook.GiftsSentIDs.Value)) {
					game.UI.MakeNotificationBannerObject(loc.Text("mailbox.ListItem.SentAFreeGift"));
					GiftSent(GiftSendType.Single);
				} else {
					if (!game.InternetConnectionAvailable.Value)
						game.UI.MakeNotificationBannerObject(loc.Text("mailbox.ListItem.NoNetwork.Desc"));
					gifting.BlockingState.Value = false;
				}
			}).AddTo(this);

		gifting.SendGiftsFB(GiftItm.ToID);
	}

	/// <summary>
	/// The gift reached this friend: reports it, starts the friend's cooldown, lifts the blocking
	/// state and takes the item off the list.
	/// </summary>
	public void GiftSent(GiftSendType type) {
		this.debug("Gift sent to " + GiftItm.ToID + " (" + type + ")");
		gifting.GiftSent.Value = new GiftSent(type);
		gifting.GiftSentToPlayer(GiftItm.ToID);
		gifting.BlockingState.Value = false;
		gifting.GiftSentToID.SetValueAndForceNotify(GiftItm.ToID);
	}
}
