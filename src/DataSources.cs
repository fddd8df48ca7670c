/*
 * A serializable data source with an id, a name and its keys. GoogleCloudGeocodeApi reads the key
 * of entry 1.
 */
using System;

[Serializable]
public class DataSources
{
    public int id;
    public string sourceName;
    public SourceKeys sourceKeys;
}
