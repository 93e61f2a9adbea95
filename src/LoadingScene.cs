using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Shows a loading screen clone while a scene loads in the background.
/// </summary>
public class LoadingScene : MonoBehaviour {

	public GameObject loadingScreen;
	private GameObject loadingScreenClone;

   /// <summary>
   /// Run as a coroutine; the clone is not destroyed here, so it lives until the scene change
   /// removes it.
   /// </summary>
   public IEnumerator LoadAsync(string scene){
		AsyncOperation asyncLoad = SceneManager.LoadSceneAsync(scene);

		//creer un clone du loading screen
		loadingScreenClone = Instantiate(loadingScreen);

		loadingScreenClone.GetComponentInChildren<Text>().text = "Chargement...";

		//tant que chargement non fini(do nothing et display le chargemnt)
		while(!asyncLoad.isDone){

			// Yields one frame per check so the loading screen keeps rendering.
			yield return null;
		}
	}
}
