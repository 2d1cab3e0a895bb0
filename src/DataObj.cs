using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One value shown by a list item, e.g. the sender name of a gift.
/// </summary>
public class DataObj : MonoBehaviour {

	public Text Label;

	public void Write(string value) {
		Label.text = value;
	}
}
