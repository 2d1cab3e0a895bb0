/*
 * Presses this object's Button when the Android back key, read as Escape, is released.
 */
using UnityEngine.UI;
using UnityEngine;

public class AndroidBackButton : MonoBehaviour {

    void Update() {
        if (Input.GetKeyUp (KeyCode.Escape)) {
            gameObject.GetComponent<Button>().onClick.Invoke();
        }
    }
}
