/*
 * Fills the info screen when its scene wakes. If the manager flags a reached score event that is
 * still to be shown, it shows that event's message, with <br> tags turned into newlines, points
 * the second button at the event's link and clears the flag so the message appears only once.
 * Otherwise it shows the app version and the credits as rich text. The two website methods open
 * whichever URLs Awake stored, and openMenu returns to the menu scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Info : MonoBehaviour 
{
	private InfoUI infoUI;
    /// <summary>
    /// Link targets set in Awake and read by openwebsite1 and openwebsite2.
    /// </summary>
    private string url1;
    private string url2;

	void Awake () 
	{
        // Needs a scene object named InfoUI that carries an InfoUI component.
        infoUI = GameObject.Find("InfoUI").GetComponent<InfoUI>();

        // Both flags must be true; once a reached event has been shown, checkScoreEvent is false
        // and the credits appear instead.
        if (Manager.instance.checkScoreEvent == true && Manager.instance.scoreEventReached == true)
        {
            ScoreEventData scoreEventData = Manager.instance.scoreEventData;

            // The stored message uses <br> for line breaks, which the UI Text component does not
            // treat as a newline.
            string scoreEventMessage = scoreEventData.message.Replace("<br>", "\n");

            infoUI.linkText.GetComponentInChildren<Text>().text = string.Empty;
            infoUI.webSite2Button.GetComponentInChildren<Text>().text = ">";
            infoUI.infoText.text = scoreEventMessage;
            url1 = string.Empty;
            url2 = scoreEventData.urlLink;
        
            // There is no first link for a score event, so its button is hidden.
            UIUtility.hideButton(infoUI.webSite1Button);

            // Cleared here so that returning to this screen later shows the credits, not the same
            // event again.
            Manager.instance.checkScoreEvent = false;
        }
        else
        {
            infoUI.webSite1Button.GetComponentInChildren<Text>().text = string.Empty;
            infoUI.webSite2Button.GetComponentInChildren<Text>().text = "Besso";

            // The color and b tags are rich text read by the UI Text component; the version is
            // read from Application.version at run time.
            infoUI.infoText.text = "\n" +
                                    "<color=red>Version " + Application.version + "</color>" +
                                    "\n\n\n" +
                                    "<b>CREDITS</b>" +
                                    "\n\n\n" +
                                    "<b>- Production -</b>" +
                                    "\n\n" +
                                    "Jalnolix Tourisme" +
                                    "\n<color=grey>Marc Dupont" +
                                    "\nLuc Bernard</color>" +
                                    "\n\n" +
                                    "Telrevio SA" +
                                    "\n<color=grey>Pierre Lambert" +
                                    "\nJulien Favre</color>" +
                                    "\n\n\n\n" +
                                    "<b>- Conception -</b>" +
                                    "\n\n" +
                                    "Jalnolix Tourisme" +
                                    "\n<color=grey>Luc Bernard" +
                                    "\nThomas Roux</color>" +
                                    "\n\n" +
                                    "Telrevio SA" +
                                    "\n<color=grey>Jean-Marc Girard</color>" +
                                    "\n\n\n\n" +
                                    "<b>- Illustrations -</b>" +
                                    "\n\n" +
                                    "<color=grey>Dulac" +
                                    "\nHugo Morel</color>" +
                                    "\n\n\n\n" +
                                    "<b>- Vidéos d'animations -</b>" +
                                    "\n\n" +
                                    "<color=grey>Alex Perrin</color>" +
                                    "\n\n\n\n" +
                                    "<b>- Développement -</b>" +
                                    "\n\n" +
                                    "Telrevio SA" +
                                    "\n<color=grey>Jean-Marc Girard</color>" +
                                    "\n\n\n\n" +
                                    "<color=navy>Made with Unity3D</color>" +
                                    "\n\n";

            infoUI.linkText.GetComponentInChildren<Text>().text = string.Empty;
            url1 = string.Empty;
            url2 = "http://www.trail-adventures.example";

            // url1 has just been set to empty, so the first button is hidden in this branch as
            // well.
            if (url1 == string.Empty)
            {
                UIUtility.hideButton(infoUI.webSite1Button);
            }

            if (url2 == string.Empty)
            {
                UIUtility.hideButton(infoUI.webSite2Button );
            }
        }
    }

    void Start()
    {
		// Runs after Awake has filled the text and moves the scrollbar to 1.0, the far end of its
		// 0 to 1 range.
		infoUI.textScrollBar.GetComponent<Scrollbar>().value = 1.0f;
    }

	public void openMenu()
	{
		SceneManager.LoadScene("menu");
	}

    public void openwebsite1()
    {
        // url1 is empty in both Awake branches.
        Application.OpenURL(url1);
    }

    public void openwebsite2()
    {
        Application.OpenURL(url2);
    }
}
