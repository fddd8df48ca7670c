/*
 * A serializable grid cell: a center point, latitude and longitude bounds, and a counter.
 */
using System;

[Serializable]

public class GeoGrid
{
    public double latCtr;
    public double lonCtr;

    public double latMin;
    public double latMax;
    public double lonMin;
    public double lonMax;

    public int counter;


}
