/// <summary>
/// Pool of trail markers (GameController.trailsPool).
/// </summary>
public class SimpleObjectPool2 : SimpleObjectPoolBase
{
}
