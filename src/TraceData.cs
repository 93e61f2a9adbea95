/*
 * Stores a trace as parallel lists of x and y values plus a separate size count. The copy
 * constructor builds new lists from the source's lists, so later changes to one object's lists do
 * not affect the other. size is copied as given and is not recomputed from the list lengths.
 */
using UnityEngine;
using System.Collections.Generic;

public class TraceData
{
    public int size;
    public List<float> xList;
    public List<float> yList;

    public TraceData()
    {
        size = 0;
        xList = new List<float>();
        yList = new List<float>();
    }

    public TraceData( TraceData _traceData)
    {
        size = _traceData.size;
        xList = new List<float>( _traceData.xList);
        yList = new List<float>( _traceData.yList);
    }
}
