/// <summary>
/// Pool of emergency list buttons (GameController.emerButtonPool); its container is the list.
/// </summary>
public class SimpleObjectPool5 : SimpleObjectPoolBase
{
}
