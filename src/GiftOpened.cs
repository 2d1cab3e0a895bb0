/*
 * Records how a received gift was opened and flattens its reward type and amount, open type,
 * sender type and source into a string dictionary.
 */
using System.Collections.Generic;
using System;

public class GiftOpened
{
	public Gift Gift;
	public GiftOpenType OpenType;
	public GiftSenderType SenderType;
	public string ReceivedIn;

	public GiftOpened(Gift g, GiftOpenType openType, string receivedIn = "Inbox") {
		Gift = g;
		OpenType = openType;
		SenderType = g.SenderType;
		ReceivedIn = receivedIn;
	}

	public Dictionary<string, string> asDictionary() {
		Dictionary <string, string> dict = new Dictionary<string, string> ();
		try {
			dict.Add ("RewardType", Gift.data.reward.RewardType.ToString());
			dict.Add ("RewardAmount", Gift.data.reward.RewardAmount.ToString());
			dict.Add ("OpenType", OpenType.ToString());
			dict.Add ("SenderType", SenderType.ToString());
			dict.Add ("ReceivedIn", ReceivedIn);
		} catch (Exception e) {
			// A failure, such as a gift without data or reward, keeps the entries added so far and
			// adds an Error entry.
			dict.Add ("Error", e.Message);
		}
		return dict;
	}
}
