/*
 * A route as an ordered list of GPS points, starting empty.
 */
using UnityEngine;
using System.Collections.Generic;

public class RouteData
{
    public List<GPSPoint> gpsPointList;

    public RouteData()
    {
        gpsPointList = new List<GPSPoint>();
    }
}
