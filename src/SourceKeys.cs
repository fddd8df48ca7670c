using System;

/// <summary>
/// The key of one data source: the name it is sent under and its value. Set in the inspector.
/// </summary>
[Serializable]
public class SourceKeys
{
    public string keyName;
    public string keyValue;
}
