/// <summary>
/// Pool of search-box grid lines (GameController.gridLinesPool).
/// </summary>
public class SimpleObjectPool4 : SimpleObjectPoolBase
{
}
