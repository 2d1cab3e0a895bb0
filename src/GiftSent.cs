/*
 * Records how and why a gift was sent and flattens both into a string dictionary, falling back to
 * an Error entry if that throws.
 */
using System.Collections.Generic;
using System;

public class GiftSent
{
	public GiftSendType SendType;	
	public string ReasonSent;

	public GiftSent(GiftSendType sendType, string reason = "FromMole") {
		SendType = sendType;
		ReasonSent = reason;
	}

	public Dictionary<string, string> asDictionary() {
		Dictionary <string, string> dict = new Dictionary<string, string> ();
		try {
			dict.Add ("SendType", SendType.ToString());
			dict.Add ("ReasonSent", ReasonSent);
		} catch (Exception e) {
			dict.Add ("Error", e.Message);
		}
		return dict;
	}
}
