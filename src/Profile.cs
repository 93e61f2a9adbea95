/*
 * Runs a profile screen where the player logs in, registers, views the stored profile or asks for
 * a password reset. Local state lives in the Player singleton, and server calls go through the
 * HttpConnection on the same object. On Awake, a filled local player is checked against the
 * server, and the reply updates the Player flags before refreshState redraws the status badge. The
 * mode buttons set the state, validate checks the form for that state, and a Message dialog's OK
 * callback sends the request, whose reply writes back into Player and restyles the badge.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// Needs an HttpConnection on the same GameObject and a scene object named ProfileUI. Awake's
/// lookups throw a NullReferenceException if either is missing.
/// </summary>
public class Profile : MonoBehaviour {

    /// <summary>
    /// Chooses which branch validate and showNextStep take; only login, register and myProfile
    /// assign it.
    /// </summary>
    private enum State {
        Login, Register, MyProfile
    }

    private ProfileUI profileUI;
    /// <summary>
    /// Prefab cloned for every dialog; each clone must carry a Message component, which is fetched
    /// right after Instantiate.
    /// </summary>
    public GameObject message;
    private HttpConnection httpConnection;

    /// <summary>
    /// Starts as Login, the enum's zero value, until a mode button is pressed.
    /// </summary>
    private State state;
    
    // Use this for initialization
    void Awake () {
        this.httpConnection = this.GetComponent<HttpConnection>();

        this.profileUI = GameObject.Find("ProfileUI").GetComponent<ProfileUI>();
        this.profileUI.emailInputField.keyboardType = TouchScreenKeyboardType.EmailAddress;
        this.profileUI.passwordInputField.shouldHideMobileInput = true;
        // The form stays hidden until showNextStep enables it after a mode is chosen.
        this.profileUI.formCanvas.enabled = false;

        // With no filled local player there is nothing to check or show, so the my-profile entry
        // is hidden instead.
        if (Player.instance.isFilled())
        {
            getPlayerValidationState();
        }
        else
        {
            UIUtility.hideButton(profileUI.myProfileButton);
        }
    }

    /// <summary>
    /// Sends the stored nickname and email and, on an OK reply, copies the server's validated and
    /// passwordReady flags into Player. refreshState runs after every reply, whatever its status,
    /// so on NOK the red badge set first is redrawn from the unchanged local flags.
    /// </summary>
    public void getPlayerValidationState() {
        if (Manager.instance.checkInternetStatus())
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>()
            {
                { "nickName", Player.instance.getNickName() },
                { "email", Player.instance.getEmail() }
            };

            httpConnection.StartCoroutine(this.httpConnection.getPlayerValidationState(parameters, (responseData) =>
            {
                if (responseData.status == "OK")
                {
                    // TryGetValue leaves the string null when the key is absent, so the null check
                    // keeps the local flag; a present value must be an integer string for
                    // int.Parse.
                    string validated; responseData.parameters.TryGetValue("validated", out validated);
                    if (validated != null)
                    {
                        Player.instance.setValidated(int.Parse(validated));
                    }

                    string passwordReady; responseData.parameters.TryGetValue("passwordReady", out passwordReady);
                    if (passwordReady != null)
                    {
                        Player.instance.setPasswordReady(int.Parse(passwordReady));
                    }
                }
                else if (responseData.status == "NOK")
                {
                    this.displayProfileValidated(false);
                }

                this.refreshState();
            }));
        }
        else {
            // Offline, the badge is hidden and the local flags are left untouched.
            this.hideProfileValidated();
        }
    }

    /// <summary>
    /// Fills the form for the current state and then reveals it. In MyProfile the stored nickname
    /// and email are shown and the password is blanked, and the validate button appears only while
    /// the password is not ready. In Login or Register the badge is hidden and the button is always
    /// shown.
    /// </summary>
    private void showNextStep() {
        if (this.state == State.MyProfile)
        {
            this.profileUI.nickNameInputField.text = Player.instance.getNickName();
            this.profileUI.passwordInputField.text = string.Empty;
            // GetComponentInChildren returns the first Text under the input field in hierarchy
            // order, so the child order decides which label gets this string.
            this.profileUI.passwordInputField.GetComponentInChildren<Text>().text = "Caché";
            this.profileUI.emailInputField.text = Player.instance.getEmail();
            
            if (!Player.instance.isPasswordReady())
            {
                UIUtility.showButton(profileUI.validatebutton, Color.white);
                UIUtility.showImage(profileUI.validatebuttonImage);
            }
            else
            {
                UIUtility.hideButton(profileUI.validatebutton);
                UIUtility.hideImage(profileUI.validatebuttonImage);
            }
        }
        else
        {
            this.hideProfileValidated();
            UIUtility.showButton(profileUI.validatebutton, Color.white);
            UIUtility.showImage(profileUI.validatebuttonImage);
        }
        this.profileUI.formCanvas.enabled = true;
    }

    /// <summary>
    /// Draws the validated badge first, then overwrites its text and colour with the red password
    /// message if the password is not ready. The order matters because the password helper only
    /// restyles; it relies on displayProfileValidated having made the badge visible.
    /// </summary>
    private void refreshState() {

        if (!Player.instance.isValidated())
        {
            displayProfileValidated(false);
        }
        else
        {
            displayProfileValidated(true);
        }

        if (!Player.instance.isPasswordReady())
        {
            displayProfilePasswordNotReady();
        }
        
    }

    /// <summary>
    /// Always makes the badge visible before setting the text and colour, unlike the password
    /// helpers, which leave visibility as it is.
    /// </summary>
    private void displayProfileValidated(bool isValidated) {

        UIUtility.showImage(profileUI.validatedImage);
        profileUI.validatedText.enabled = true;
        if (isValidated)
        {
            profileUI.validatedText.GetComponentInChildren<Text>().text = "Profil validé";
            profileUI.validatedImage.color = Color.green;
        }
        else
        {
            profileUI.validatedText.GetComponentInChildren<Text>().text = "Profil non-validé";
            profileUI.validatedImage.color = Color.red;
        }
    }

    private void hideProfileValidated()
    {
        UIUtility.hideImage(profileUI.validatedImage);
        profileUI.validatedText.enabled = false;
    }

    private void displayProfilePasswordNotReady()
    {
        profileUI.validatedText.GetComponentInChildren<Text>().text = "Mot-de-passe non-validé";
        profileUI.validatedImage.color = Color.red;
    }

    /// <summary>
    /// Yellow variant shown after a reset request; like the red one it does not change visibility.
    /// </summary>
    private void displayPasswordWainting()
    {
        profileUI.validatedText.GetComponentInChildren<Text>().text = "Mot-de-passe en attente";
        profileUI.validatedImage.color = Color.yellow;
    }

    public void openMenu() {
        SceneManager.LoadScene("menu");
    }

    /// <summary>
    /// Checks the form for the current state before any network call. Login needs three non-empty
    /// fields and asks for confirmation only when a validated profile would be replaced. Register
    /// checks minimum lengths and always confirms. MyProfile logs in directly when the fields are
    /// filled, and does nothing if the player is not validated.
    /// </summary>
    public void validate() {

        if (this.state == State.Login)
        {
            if (this.profileUI.nickNameInputField.text != string.Empty && this.profileUI.passwordInputField.text != string.Empty && this.profileUI.emailInputField.text != string.Empty)
            {
                if (Player.instance.isValidated())
                {
                    string warning = "Changer de profil vous fera perdre votre progression locale.\nVoulez-vous changer de profil?";
                    GameObject messageObject = Instantiate(this.message);
                    Message messageScript = messageObject.GetComponent<Message>();
                    messageScript.setMessage(warning, "OK", "Annuler", this.loginConfirmed);
                }
                else
                {
                    // No validated profile is at stake, so the confirm callback runs at once with
                    // an OK argument and no dialog is shown.
                    this.loginConfirmed(this, new MessageHandlerArgs(true));
                }
            }
            else
            {
                string warning = "Remplissez tous les champs, svp.";
                GameObject messageObject = Instantiate(this.message);
                Message messageScript = messageObject.GetComponent<Message>();
                messageScript.setMessage(warning, "OK");
            }
        }
        else if (this.state == State.Register)
        {
            // Only nickname and password lengths are checked here; an empty email passes and is
            // caught later in registerConfirmed. If minSizeNickName were 4, "abc" (length 3) would
            // stop here.
            if (this.profileUI.nickNameInputField.text.Length < Constants.minSizeNickName)
            {
                // Inserts the literal field name and the minimum, for example "Votre nickName doit
                // faire au minimum 4 caractères." when the minimum is 4.
                string warning = string.Format("Votre {0} doit faire au minimum {1} caractères.", "nickName", Constants.minSizeNickName);
                GameObject messageObject = Instantiate(this.message);
                Message messageScript = messageObject.GetComponent<Message>();
                messageScript.setMessage(warning, "OK");
            }
            else if (this.profileUI.passwordInputField.text.Length < Constants.minSizePassword)
            {
                string warning = string.Format("Votre {0} doit faire au minimum {1} caractères.", "password", Constants.minSizePassword);
                GameObject messageObject = Instantiate(this.message);
                Message messageScript = messageObject.GetComponent<Message>();
                messageScript.setMessage(warning, "OK");
            }
            else
            {
                string warning = "Vous allez recevoir un email de validation pour terminer l'inscription. Confirmer l'envoi à cette adresse email?";
                // A validated local profile would be replaced, so the prompt switches to the
                // warning about losing local progress.
                if (Player.instance.isValidated())
                {
                    warning = "Changer de profil vous fera perdre votre progression locale.\nVoulez-vous confirmer l'envoi à cette adresse email pour la création du profil?";
                }
                GameObject messageObject = Instantiate(this.message);
                Message messageScript = messageObject.GetComponent<Message>();
                messageScript.setMessage(warning, "OK", "Annuler", this.registerConfirmed);
            }
        } 
        else if (this.state == State.MyProfile)
        {
            if (this.profileUI.nickNameInputField.text != string.Empty && this.profileUI.passwordInputField.text != string.Empty && this.profileUI.emailInputField.text != string.Empty)
            {
                if (Player.instance.isValidated())
                {
                    this.loginConfirmed(this, new MessageHandlerArgs(true));
                }
            }
            else
            {
                string warning = "Remplissez tous les champs, svp.";
                GameObject messageObject = Instantiate(this.message);
                Message messageScript = messageObject.GetComponent<Message>();
                messageScript.setMessage(warning, "OK");
            }
        }
    }

    /// <summary>
    /// Dialog callback that does nothing unless OK was chosen. It sends the typed nickname, clear
    /// password and email, and an OK reply stores them in Player with both flags set to 1. The
    /// password-ready flag, read when the reply arrives, picks the branch. Ready means a normal
    /// login that first resets a validated profile's save. Not ready means the login completes a
    /// reset, so the save is kept.
    /// </summary>
    public void loginConfirmed(object sender, MessageHandlerArgs e)
    {
            if (e.ok == true)
            {
            Dictionary<string, string> parameters = new Dictionary<string, string>()
            {
                { "nickName", this.profileUI.nickNameInputField.text },
                { "clearPassword", this.profileUI.passwordInputField.text },
                { "email", this.profileUI.emailInputField.text }
            };
            httpConnection.StartCoroutine(this.httpConnection.loginPlayer(parameters, (responseData) =>
                {
                    if (responseData.status == "OK")
                    {
                        if (Player.instance.isPasswordReady())
                        {
                            if (Player.instance.isValidated())
                            {
                                // Runs before the setters, so whatever it clears cannot wipe the
                                // nickname, password and email written just after.
                                Player.instance.resetPlayerSave();
                            }
                            Player.instance.setNickName(this.profileUI.nickNameInputField.text);
                            Player.instance.setPassword(this.profileUI.passwordInputField.text);
                            Player.instance.setEmail(this.profileUI.emailInputField.text);
                            Player.instance.setValidated(1);
                            Player.instance.setPasswordReady(1);
                            displayProfileValidated(true);

                            string success = "Login réussi. Si vous avez déjà réalisé une progression sur un parcours, vous pouvez télécharger cet avancement depuis le menu 'parcours'.";
                            GameObject messageObject = Instantiate(this.message);
                            Message messageScript = messageObject.GetComponent<Message>();
                            // loginFinished loads the menu scene once this dialog is closed with
                            // OK.
                            messageScript.setMessage(success, "OK", this.loginFinished);
                        }
                        else {
                            Player.instance.setNickName(this.profileUI.nickNameInputField.text);
                            Player.instance.setPassword(this.profileUI.passwordInputField.text);
                            Player.instance.setEmail(this.profileUI.emailInputField.text);
                            Player.instance.setValidated(1);
                            Player.instance.setPasswordReady(1);
                            displayProfileValidated(true);

                            string success = "Nouveau mot-de-passe enregistré. Merci.";
                            GameObject messageObject = Instantiate(this.message);
                            Message messageScript = messageObject.GetComponent<Message>();
                            messageScript.setMessage(success, "OK", this.loginFinished);
                        }
                    }
                    else if (responseData.status == "NOK")
                        {
                            // The server's error text is shown under an "Erreur" line; only NOK is
                            // handled, so other statuses show nothing.
                            string error = string.Format("Erreur\n{0}", responseData.error);
                            GameObject messageObject = Instantiate(this.message);
                            Message messageScript = messageObject.GetComponent<Message>();
                            messageScript.setMessage(error, "OK");
                        }
                    }));
        }
    }

    /// <summary>
    /// Each mode button sets the state before showNextStep, which reads it to choose what to fill
    /// in.
    /// </summary>
    public void login() {
        this.state = State.Login;
        this.showNextStep();
    }

    public void register() {
        this.state = State.Register;
        this.showNextStep();
    }

    public void myProfile() {
        this.state = State.MyProfile;
        this.showNextStep();
    }

    /// <summary>
    /// Dialog callback; anything other than OK keeps the player on this screen.
    /// </summary>
    public void loginFinished(object sender, MessageHandlerArgs e) {
        if (e.ok == true)
        {
            SceneManager.LoadScene("menu");
        }
    }

    /// <summary>
    /// Re-checks that all three fields are filled, since validate checked only two lengths. An OK
    /// reply stores the credentials with validated 0 and passwordReady 1, because the account still
    /// awaits email confirmation, and then switches to MyProfile. Cancel does nothing.
    /// </summary>
    public void registerConfirmed(object sender, MessageHandlerArgs e) {
        if (e.ok == true)
        {
            if (this.profileUI.nickNameInputField.text != string.Empty && this.profileUI.passwordInputField.text != string.Empty && this.profileUI.emailInputField.text != string.Empty)
            {
                Dictionary<string, string> parameters = new Dictionary<string, string>()
                {
                    { "nickName", this.profileUI.nickNameInputField.text },
                    { "clearPassword", this.profileUI.passwordInputField.text },
                    { "email", this.profileUI.emailInputField.text }
                };
                this.httpConnection.StartCoroutine(this.httpConnection.registerPlayer(parameters, (responseData) =>
                {
                    if (responseData.status == "OK")
                    {
                        if (Player.instance.isValidated())
                        {
                            // Clears the old validated profile's save before the new credentials
                            // are written over it.
                            Player.instance.resetPlayerSave();
                        }
                        Player.instance.setNickName(this.profileUI.nickNameInputField.text);
                        Player.instance.setPassword(this.profileUI.passwordInputField.text);
                        Player.instance.setEmail(this.profileUI.emailInputField.text);
                        Player.instance.setValidated(0);
                        Player.instance.setPasswordReady(1);
                        displayProfileValidated(false);

                        string success = "Merci pour votre enregistrement.\nVeuillez cliquez sur le lien dans l'email que vous avez reçu pour valider votre profil. Une fois fait, vous pourrez vous connecter.";
                        GameObject messageObject = Instantiate(this.message);
                        Message messageScript = messageObject.GetComponent<Message>();
                        messageScript.setMessage(success, "OK");
                        // myProfile refills the form from the Player values just set, so it has to
                        // come after the setters.
                        this.myProfile();
                    }
                    else if (responseData.status == "NOK")
                    {
                        string error = string.Format("Erreur\n{0}", responseData.error);
                        GameObject messageObject = Instantiate(this.message);
                        Message messageScript = messageObject.GetComponent<Message>();
                        messageScript.setMessage(error, "OK");
                    }
                }));
            }
            else
            {
                string warning = "Remplissez tous les champs, svp.";
                GameObject messageObject = Instantiate(this.message);
                Message messageScript = messageObject.GetComponent<Message>();
                messageScript.setMessage(warning, "OK");
            }
        }
    }

    /// <summary>
    /// The password field is not required here, since a reset only needs nickname and email to find
    /// the account.
    /// </summary>
    public void resetPassword() {
        if (this.profileUI.nickNameInputField.text != string.Empty && this.profileUI.emailInputField.text != string.Empty)
        {
            string confirm = "Voulez-vous vraiment ré-initialiser votre mot-de-passe?";
            GameObject messageObject = Instantiate(this.message);
            Message messageScript = messageObject.GetComponent<Message>();
            messageScript.setMessage(confirm, "OK", "Annuler", this.resetPasswordConfirmed);
        }
        else
        {
            string warning = "Veuillez remplir tous les champs, excepté évidemment le champ du mot de passe...";
            GameObject messageObject = Instantiate(this.message);
            Message messageScript = messageObject.GetComponent<Message>();
            messageScript.setMessage(warning, "OK");
        }
    }

    /// <summary>
    /// On an OK reply, passwordReady becomes 0, so the next login takes loginConfirmed's not-ready
    /// branch and saves the new password without resetting progress. Unlike the other callbacks,
    /// every status except OK shows the error dialog.
    /// </summary>
    public void resetPasswordConfirmed(object sender, MessageHandlerArgs e)
    {
        if (e.ok == true)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>()
            {
                { "nickName", this.profileUI.nickNameInputField.text },
                { "email", this.profileUI.emailInputField.text },
            };
            this.httpConnection.StartCoroutine(this.httpConnection.resetPassword(parameters, (responseData) =>
            {
                if (responseData.status == "OK")
                {
                    Player.instance.setPasswordReady(0);
                    // Shows the validate button again so the new password can be submitted once
                    // the email link has been followed.
                    UIUtility.showButton(profileUI.validatebutton, Color.white);
                    UIUtility.showImage(profileUI.validatebuttonImage);

                    displayPasswordWainting();
                    
                    string info = "Un email vous a été envoyé. Cliquez sur le lien reçu pour réinitialiser votre mot-de-passe.\nC'est seulement après cela que vous pourrez entrer votre nouveau mot-de-passe.";
                    GameObject messageObject = Instantiate(this.message);
                    Message messageScript = messageObject.GetComponent<Message>();
                    messageScript.setMessage(info, "OK");
                }
                else
                {
                    string error = string.Format("Erreur\n{0}", responseData.error);
                    GameObject messageObject = Instantiate(this.message);
                    Message messageScript = messageObject.GetComponent<Message>();
                    messageScript.setMessage(error, "OK");
                }
            }));
        }
    }

    
}
