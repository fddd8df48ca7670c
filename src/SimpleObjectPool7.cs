/// <summary>
/// Pool of TFR list buttons (TfrProcessing.ObjectPoolTFRButtons); its container is the list.
/// </summary>
public class SimpleObjectPool7 : SimpleObjectPoolBase
{
}
