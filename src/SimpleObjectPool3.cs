/// <summary>
/// Pool of aircraft trace lines (GameController.tracePool).
/// </summary>
public class SimpleObjectPool3 : SimpleObjectPoolBase
{
}
