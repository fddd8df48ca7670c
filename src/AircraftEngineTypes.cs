/*
 * A plain record of a value string, an engine type and an engine count.
 */
using UnityEngine;

public class AircraftEngineTypes
{
    public string Value;
    public AircraftEngineType Type;
    public long Engines;

}
