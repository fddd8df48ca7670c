/*
 * A serializable record of one aircraft type. AcTypeDescriptionsLoader reads only AcTypeIdString
 * and AcTypeModelFullName, and every field, engine count included, is a string.
 */
using System;
using UnityEngine;
using Debug = UnityEngine.Debug;
using DataController;


[Serializable]
public class AcTypeDescription
{
    public string AcTypeIdString;

    public string AcTypeClassification;

    public string AcTypeClassID;

    public string AcTypeDesignator;

    public string AcTypeEngineCount;

    public string AcTypeEngineType;

    public string AcTypeManufacturerCode;

    public string AcTypeModelFullName;

    public string WTC;
}
