/// <summary>
/// Engine type of an aircraft type, as in ICAO Doc 8643 (J, T, P, E, R).
/// </summary>
public enum AircraftEngineType
{
    Jet,
    Turboprop,
    Piston,
    Electric,
    Rocket
}
