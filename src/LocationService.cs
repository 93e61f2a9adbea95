/*
 * A coroutine that starts location updates at 5 m accuracy and distance, then polls once a second
 * for up to 20 tries while the service initializes. On timeout or failure it stops the service;
 * otherwise it sets Manager.instance.locationServiceReady and turns on the compass and gyroscope.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LocationService : MonoBehaviour {

    // Use this for initialization
    public IEnumerator Begin(){

		print ("Start location");

		if(!Input.location.isEnabledByUser) {
			yield break;
		}
		
		Input.location.Start(5f, 5f);

		//wait 20s or untill gps is initialize
		int maxWait = 20;
		while(Input.location.status == LocationServiceStatus.Initializing && maxWait > 0)
		{
			yield return new WaitForSeconds(1);
			maxWait--;
		}
		
		if(maxWait < 1)
		{
			print("Timed out");
			Input.location.Stop();
			yield break;
		}

		if(Input.location.status == LocationServiceStatus.Failed)
		{
			print("Unable to determine device location");
			Input.location.Stop();
			yield break;
		}

		Manager.instance.locationServiceReady = true;
		Input.compass.enabled = true;
		Input.gyro.enabled = true;
	}
}
