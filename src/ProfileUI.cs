/*
 * Forwards profile-screen actions to the Profile component on the Main Camera: menu, login,
 * register, my profile, password reset and validation. Awake sets the French texts of buttons and
 * labels. Every action, including Escape as a return to the menu, passes through waitAndStart,
 * which plays a click, briefly enlarges the pressed button and dispatches after 0.2 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ProfileUI : MonoBehaviour {

    public Button menuButton;
    public Button loginButton;
    public Button registerButton;
    public Button myProfileButton;
    public Button resetPasswordButton;
    public Button validatebutton;
    public Image validatebuttonImage;
    public Text nicknameText;
    public Text passwordText;
    public Text emailText;
    public Text validatedText;
    public Image validatedImage;
    public Canvas formCanvas;
    public InputField nickNameInputField;
    public InputField passwordInputField;
    public InputField emailInputField;

    public AudioSource buttonAudioSource;

    private Profile profile;

    void Awake () {
        profile = GameObject.Find("Main Camera").GetComponent<Profile>();

        menuButton.GetComponentInChildren<Text>().text = "Menu";
        loginButton.GetComponentInChildren<Text>().text = "Utiliser un existant";
        registerButton.GetComponentInChildren<Text>().text = "Creer un nouveau";
        resetPasswordButton.GetComponentInChildren<Text>().text = "Mot-de-passe perdu?";
        // GetComponent<Text> on a Text field looks for a Text on that same GameObject. Since a
        // GameObject holds only one Graphic, this is the field's own component.
        nicknameText.GetComponent<Text>().text = "Pseudo";
        passwordText.GetComponent<Text>().text = "Mot-de-passe";
        emailText.GetComponent<Text>().text = "Email";
        validatebutton.GetComponentInChildren<Text>().text = "OK";
        myProfileButton.GetComponentInChildren<Text>().text = "Mon profil";
        validatedText.GetComponentInChildren<Text>().text = "Profil non-validé";
    }

    void Update () {
        // For standalone build ESCAPE is like BACK
        if(Input.GetKeyDown(KeyCode.Escape)){
            // Escape passes no button, so there is no scale pulse. Holding the key does not repeat
            // the action, because GetKeyDown is true only on the frame the key goes down.
            StartCoroutine(waitAndStart("openMenu"));
        }
    }

    public void nickNameEndEditing () {
    }

    public void passwordEndEditing () {
    }

    public void emailEndEditing () {
    }

    public void menuButtonClicked () {
        StartCoroutine(waitAndStart("openMenu", menuButton));
    }

	public void loginButtonClicked () {
        StartCoroutine(waitAndStart("login", loginButton));
    }

    public void registerButtonClicked () {
        StartCoroutine(waitAndStart("register", registerButton));
    }

    public void myProfileButtonClicked () {
        StartCoroutine(waitAndStart("myProfile", myProfileButton));
    }

	public void resetPasswordButtonClicked () {
        StartCoroutine(waitAndStart("resetPassword", resetPasswordButton));
    }

	public void validateButtonClicked () {
        StartCoroutine(waitAndStart("validate", validatebutton));
    }

    /// <summary>
    /// Plays the click sound, scales the given button to 1.1 on x and y, waits 0.2 s, restores
    /// scale 1 and calls the Profile method for action. An unmatched string does nothing.
    /// </summary>
    private IEnumerator waitAndStart(string action, Button button = null) {
        buttonAudioSource.Play();
        if(button != null) button.transform.localScale = new Vector3(1.1f, 1.1f, 1.0f);
        yield return new WaitForSeconds(0.2f);
        if(button != null) button.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

        switch (action)
        {

            case "openMenu": profile.openMenu(); break;
            case "validate": profile.validate(); break;
            case "myProfile": profile.myProfile(); break;
            case "login": profile.login(); break;
            case "register": profile.register(); break;
            case "resetPassword": profile.resetPassword(); break;

            default: break;

        }

    }

}
