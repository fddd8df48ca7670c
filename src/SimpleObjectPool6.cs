/// <summary>
/// Pool of TFR outline lines (TfrProcessing.objectPoolGeos).
/// </summary>
public class SimpleObjectPool6 : SimpleObjectPoolBase
{
}
