/*
 * Shows a modal dialog. A setMessage overload fills the text and button labels, shows the canvas
 * and may subscribe a callback. Update grows the dialog from zero scale. A button click plays a
 * sound, briefly enlarges the button, waits 0.2 s, raises messageEvent with ok true or false, and
 * destroys the dialog object. Awake reads its parts from the last object tagged "Message" rather
 * than from its own transform.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Carries which button was pressed: true for OK, false for Cancel.
/// </summary>
public class MessageHandlerArgs : System.EventArgs
{

    public MessageHandlerArgs(bool ok)
    {
        this.ok = ok;
    }

    public bool ok {get; private set;}
}


public class Message : MonoBehaviour {

    private Canvas messageCanvas;
    private Image messageDialogImage;
    private Button messageOKButton, messageCancelButton;
    private Text messageText;
    private AudioSource buttonAudioSource;
        
    /// <summary>
    /// Starts at 0 and grows by 0.2 per frame, reaching about 1 after five frames.
    /// </summary>
    private float messageScale;
    private float messageScaleSpeed = 0.2f;
    /// <summary>
    /// Each overload that takes a callback adds a handler, so repeated calls on one dialog
    /// subscribe several.
    /// </summary>
    public event OnMessageHandler messageEvent;

    private void Awake(){

        GameObject[] messages = GameObject.FindGameObjectsWithTag("Message");
        GameObject message = messages[messages.Length-1];

        messageCanvas = message.transform.Find("messageCanvas").GetComponent<Canvas>();
        messageDialogImage = messageCanvas.GetComponentsInChildren<Image>()[1];
        messageText = messageDialogImage.transform.Find("messageText").GetComponent<Text>();
        messageOKButton = messageDialogImage.transform.Find("messageOKButton").GetComponent<Button>();
        messageCancelButton = messageDialogImage.transform.Find("messageCancelButton").GetComponent<Button>();
        buttonAudioSource = message.transform.Find("messageButtonAudioSource").GetComponent<AudioSource>();

        // The dialog stays invisible until a setMessage call enables the canvas.
        messageCanvas.enabled = false;
    }

    // Use this for initialization
    void Start() {

        // Applies the starting scale of 0 so the dialog opens collapsed.
        messageDialogImage.transform.localScale = new Vector3(messageScale, messageScale, 1);

    }

    // Update is called once per frame
    void Update() {

        if (messageScale < 1)
        {
            messageScale += messageScaleSpeed;
            messageDialogImage.transform.localScale = new Vector3(messageScale, messageScale, 1);
        }

    }

    /// <summary>
    /// Single-button variant: Cancel is hidden, and with no callback, closing only destroys the
    /// dialog.
    /// </summary>
    public void setMessage(string text, string OKButton) {
        messageCanvas.enabled = true;
        UIUtility.hideButton(messageCancelButton);
        messageOKButton.GetComponentInChildren<Text>().text = OKButton;
        messageText.text = text;
    }

    public void setMessage(string text, string OKButton, OnMessageHandler _messageEvent) {
        messageCanvas.enabled = true;
        UIUtility.hideButton(messageCancelButton);
        messageOKButton.GetComponentInChildren<Text>().text = OKButton;
        messageText.text = text;

        this.messageEvent += _messageEvent;

    }

    /// <summary>
    /// Two-button variant leaves Cancel visible for the handler to receive ok false.
    /// </summary>
    public void setMessage(string text, string OKButton, string cancelButton, OnMessageHandler _messageEvent) {
        messageCanvas.enabled = true;
        messageOKButton.GetComponentInChildren<Text>().text = OKButton;
        messageCancelButton.GetComponentInChildren<Text>().text = cancelButton;
        messageText.text = text;

        this.messageEvent += _messageEvent;

    }


    public void OKButtonClicked()
    {
        StartCoroutine(waitAndStart("ok", messageOKButton));
    }

    public void cancelButtonClicked()
    {
        StartCoroutine(this.waitAndStart("cancel", messageCancelButton));
    }


    /// <summary>
    /// The handler runs before Destroy, so it can open another dialog or load a scene. Any value of
    /// action other than "ok" or "cancel" leaves the dialog in place.
    /// </summary>
    IEnumerator waitAndStart(string action, Button button = null)
    {

        if (buttonAudioSource != null){
            this.buttonAudioSource.Play();
        }

        if (button != null)
        {
            button.transform.localScale = new Vector3(1.1f, 1.1f, 1f);
        }

        yield return new WaitForSeconds(0.2f);

        if (button != null)
        {
            button.transform.localScale = new Vector3(1f, 1f, 1f);
        }

        switch (action)
        {
            case "ok":
                if (messageEvent != null)
                {
                    messageEvent(this, new MessageHandlerArgs(true));
                }

                Destroy(this.gameObject);
                break;
            case "cancel":
                if (messageEvent != null)
                {
                    messageEvent(this, new MessageHandlerArgs(false));
                }
                
                Destroy(this.gameObject);
                break;
        }
    }

}
