/*
 * Sets the splash screen's initialization message once, when the component awakes.
 */
using UnityEngine;
using UnityEngine.UI;

public class SplashUI : MonoBehaviour {

    public Text initializationText;

    void Awake () {
          initializationText.GetComponent<Text>().text = "Initialisation...\nMerci pour votre patience.";
    }

}
