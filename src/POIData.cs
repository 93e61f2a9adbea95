/*
 * Gathers everything about one point of interest: general info, GPS position, scene setup, dialogs
 * and interaction settings. The constructor creates all five, so none of them starts null,
 * although the parts inside interactionData do.
 */
using UnityEngine;
using System.Collections.Generic;

public class POIData
{
    public GeneralData general;
    public GPSData gps;
    public SceneData scene;
    public List<DialogData> dialogList;
    public InteractionData interactionData;

    public POIData() 
    {
        general = new GeneralData();
        gps = new GPSData();
        scene = new SceneData();
        dialogList = new List<DialogData>();
        interactionData = new InteractionData();
    }
}
