using System.Collections.Generic;

/// <summary>
/// Holds one gift: the first constructor fills the sender side for a received gift, the second only
/// the recipient side for a send-list entry.
/// </summary>
public class Gift
{
	public GiftData data;

	/// <summary>
	/// Set only by the sender-side constructor; null for send-list entries.
	/// </summary>
	public string FromID; //user who sent the gift to user id
	public string FromName; 
	public string ToID;
	public string ToName;

	public List<string> GiftIDs;
	public GiftSenderType SenderType;

	//sent gifts to
	public Gift(GiftData gd, string fromid, string fromname, string giftID, GiftSenderType senderType = GiftSenderType.GameService) {
		data = gd;
		FromID = fromid;
		FromName = fromname;
		GiftIDs = new List<string>();
		GiftIDs.Add (giftID);
		SenderType = senderType;
	}

	//received gifts from
	public Gift(string toID, string toName) {
		ToID = toID;
		ToName = toName;
	}
}
