/// <summary>
/// Pool of traffic markers (GameController.trafficPool).
/// </summary>
public class SimpleObjectPool : SimpleObjectPoolBase
{
}
