/*
 * Plays an intro video before moving on. On the very first launch it plays the bundled intro from
 * streaming assets and then opens the menu. Later launches play the track's downloaded intro movie
 * if the track names one and then load the map asynchronously, or load the map at once when none
 * is named. Reaching the end of the video and pressing skip both go through skipVideo, and a touch
 * shows the skip button, which hides again 1.5 seconds after the last touch.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.Video;
using UnityEngine.UI;

public class Intro : MonoBehaviour
{
    private VideoPlayer videoPlayer;
    private AudioSource audioSource;
	private GameObject movieVideoPlane;
    private IntroUI introUI;

	/// <summary>
	/// Seconds since the last touch; compared against hideSkipButtonCount to hide the skip button.
	/// </summary>
	private float timer = 0.0f;
	private float hideSkipButtonCount = 1.5f;
	private bool canHideSkipButton = false;
    /// <summary>
    /// Decides both which video plays and which scene follows it.
    /// </summary>
    private bool playGeneralIntro = false;

	void Awake()
	{
		introUI = GameObject.Find("IntroUI").GetComponent<IntroUI>();

        // The first-launch flag is cleared at once, so the general intro plays only one time even
        // if the player skips it.
        if (Player.instance.isFirstLaunch())
        {
            playGeneralIntro = true;
            Player.instance.setFirstLaunch(false);
        }

        Manager.instance.stopMusic();

        movieVideoPlane = GameObject.Find("MovieVideoPlane");

        // factor is the short side divided by the long side, so it is at most 1; a 1920x1080
        // screen gives 0.5625, shrinking the plane's width to that fraction.
        float factor;
        if (Screen.width > Screen.height)
        {
            factor = (float)Screen.height / (float) Screen.width;
        }
        else
        {
            factor = (float)Screen.width / (float) Screen.height;
        }

        movieVideoPlane.transform.localScale = new Vector3(movieVideoPlane.transform.localScale.x * factor, movieVideoPlane.transform.localScale.y, movieVideoPlane.transform.localScale.z);

        videoPlayer = movieVideoPlane.GetComponent<VideoPlayer>();
        audioSource = movieVideoPlane.GetComponent<AudioSource>();

        // Sends audio track 0 of the video to the plane's AudioSource, which PlayVideo and
        // skipVideo then start and stop.
        videoPlayer.SetTargetAudioSource(0, audioSource);
        // Reaching the end of playback is handled exactly like pressing skip.
        videoPlayer.loopPointReached += VideoPlayerEndReached;
	}

    void Start()
    {
		introUI.videoCameraCanvas.enabled = true;

		UIUtility.hideButton(introUI.videoCameraSkipButton);

        if (playGeneralIntro)
        {
            videoPlayer.url = Application.streamingAssetsPath + "/intro.mp4";
            StartCoroutine(PlayVideo());
        }
        else
        {
            if (Manager.instance.trackData.movieIntro != null)
            {
                // The intro movie is read from the downloaded track data under persistentDataPath,
                // named by movieIntro plus .mp4.
                videoPlayer.url = Application.persistentDataPath + "/Track/POI/data/video/" + Manager.instance.trackData.movieIntro + ".mp4";
                StartCoroutine(PlayVideo());
            }
            else
			{
				StartCoroutine(GetComponent<LoadingScene>().LoadAsync("map"));
			}
        }
    }

	void Update()
	{
		timer += Time.deltaTime;

        // canHideSkipButton makes the hide run once per reveal; since every touch resets timer,
        // holding a finger down keeps the button shown.
        if (timer >= hideSkipButtonCount && canHideSkipButton == true)
        {
			canHideSkipButton = false;
			UIUtility.hideButton(introUI.videoCameraSkipButton);
		}

        // Only a single touch counts; two or more fingers do not show the button.
        if (Input.touchCount == 1)
        {
			showDisableSkipButton();
		}
	}

	private void showDisableSkipButton()
	{
		UIUtility.showButton(introUI.videoCameraSkipButton, Color.white);
		canHideSkipButton = true;
		timer = 0.0f;
	}

    IEnumerator PlayVideo()
    {
        // Prepare loads asynchronously; if it is not ready yet, the loop waits one second once and
        // then calls Play.
        videoPlayer.Prepare();

        while (!videoPlayer.isPrepared)
        {
			yield return new WaitForSeconds(1);
            break;
        }

        videoPlayer.Play();
        audioSource.Play();
    }

    void VideoPlayerEndReached(VideoPlayer vp)
    {
		skipVideo();
    }

	public void skipVideo()
	{
        // Stops picture and sound before the scene changes.
        videoPlayer.Stop();
        audioSource.Stop();

        if (playGeneralIntro)
        {
            SceneManager.LoadScene("menu");
        }
        else
        {
			StartCoroutine(GetComponent<LoadingScene>().LoadAsync("map"));
        }
	}
}
