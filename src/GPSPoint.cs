/*
 * Holds one latitude and longitude pair as floats; [Serializable] lets Unity serialize it.
 */
using System;
using UnityEngine;

[Serializable]
public struct GPSPoint {
    public float latitude;
    public float longitude;
}
