/*
 * Saves player settings and per-acType trace colours as JSON strings wrapped in BinaryFormatter
 * files under the persistent data path. It also reads the icon and type-description CSV files from
 * streaming assets into the shared DataController lists. Trace colours depend on the icon list:
 * RebuildIconsAndColors loads the icons, generates a colour pair for each distinct type and then
 * saves them. LoadPlayerTraceColorsData falls back to the same generate-and-save path when no
 * colour file exists. The save and load methods look up the DataController only when the field is
 * unset, while the CSV loaders, the colour generator and ClearIconsAndColors fetch it on every
 * call.
 */
using DataController;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class SaveSerial : MonoBehaviour
{
    public DataController.DataController dataController;
    /// <summary>
    /// Each save or load overwrites this with the file name that call uses, so it only reflects the
    /// last file touched.
    /// </summary>
    public string dataFileName;
    public ACTraceDraw aCTraceDraw;

    public void SavePlayerSettingsData()
    {
        if (dataController == null)
        {
            dataController = FindObjectOfType<DataController.DataController>();
        }

        // Set file name
        dataFileName = dataController.playerSettingsFilesName;

        // Create save and write file
        string dataPath = Application.persistentDataPath + "/" + dataFileName;
        // JsonUtility writes only the fields Unity can serialize, and the resulting text is what
        // gets stored.
        string jsonString = JsonUtility.ToJson(dataController.playerSettings);

        // File.Create truncates an existing file, so each save replaces the previous settings
        // completely.
        FileStream dataStream = File.Create(dataPath);

        BinaryFormatter bf = new BinaryFormatter();
        bf.Serialize(dataStream, jsonString);
        dataStream.Close();
    }

    /// <summary>
    /// Returns true after loading into the existing playerSettings object. When no file exists, it
    /// creates an empty one, returns false and leaves playerSettings unchanged.
    /// </summary>
    public bool LoadPlayerSettingsData()
    {
        if (dataController == null)
        {
            dataController = FindObjectOfType<DataController.DataController>();
        }
        dataFileName = dataController.playerSettingsFilesName;

        string dataPath = Application.persistentDataPath + "/" + dataFileName;

        if (File.Exists(dataPath))
        {
            BinaryFormatter bf = new BinaryFormatter();
            // The binder below rejects every type lookup, so only data that needs no type binding,
            // such as the stored JSON string, can be read.
            bf.Binder = new StringOnlyBinder();
            using FileStream dataStream = File.Open(dataPath, FileMode.Open);
            string jsonString = (string)bf.Deserialize(dataStream);
            dataStream.Close();


            if (dataController == null)
            {
                Debug.Log("Data controller NULL");
                dataController = FindObjectOfType<DataController.DataController>();
            }

            // FromJsonOverwrite fills the existing object, so other references to playerSettings
            // see the loaded values, and fields missing from the JSON keep their current values.
            JsonUtility.FromJsonOverwrite(jsonString, dataController.playerSettings);
            return true;
        }
        else
        {
            Debug.LogError("SkyGlass!! - There is no data file to load at " + dataPath + ". Creating new file");
            FileStream dataStream = File.Create(dataPath);
            dataStream.Close();
            return false;
        }
    }

    /// <summary>
    /// dataController must already be assigned, because this method does not look it up. The new
    /// defaults are saved at once, replacing the stored file.
    /// </summary>
    public void ResetAllPlayerSettings()
    {
        dataController.playerSettings = new PlayerSettings();
        dataController.PlayerSettingsInitialSettings();
        SavePlayerSettingsData();
    }

    #region Trace Colors
    /// <summary>
    /// Rebuilds typeTraceColors from the saved colour file and clears the list first, so a load
    /// replaces entries rather than appending. Returns true whenever no exception is thrown.
    /// </summary>
    public bool LoadPlayerTraceColorsData()
    {
        aCTraceDraw = new ACTraceDraw();
        if (dataController == null)
        {
            dataController = FindObjectOfType<DataController.DataController>();
        }

        dataController.typeTraceColors.Clear();


        dataFileName = dataController.playerTraceFileName;

        string dataPath = Application.persistentDataPath + "/" + dataFileName;


        // With no file, default colours are generated and saved, then the list is cleared again.
        // The code below then reads that new file, so the list is built the same way in both
        // cases.
        if (!File.Exists(dataPath))
        {
            Debug.LogError("SkyGlass : There is no data file to load at " + dataPath + ". Creating new file");
            CreateTypeTraceColors();
            SavePlayerTraceColorData();
            dataController.typeTraceColors.Clear();
        }

        var bf = new BinaryFormatter();
        bf.Binder = new StringOnlyBinder();
        using var dataStream = File.Open(dataPath, FileMode.Open);
        string jsonString = (string)bf.Deserialize(dataStream);
        dataStream.Close();

        // Colours are stored as text and turned back into Color values through ParseColorString.
        var traceItems = TypeTraceStorage.TypeTraceColorsStored.FromJson(jsonString);

        foreach (var traceitem in traceItems.AcTypeTraceColors)
        {
            AcTypeIcons.TypeTraceColors tc = new AcTypeIcons.TypeTraceColors();

            tc.traceColorStart = aCTraceDraw.ParseColorString(traceitem.traceColorStart);
            tc.traceColorEnd = aCTraceDraw.ParseColorString(traceitem.traceColorEnd);

            tc.acType = traceitem.acType;

            dataController.typeTraceColors.Add(tc);
        }

        return true;
    }

    /// <summary>
    /// Gives each distinct acType in acTypeIcons a random, fully saturated end colour and a start
    /// colour with a mirrored hue. Because the list is cleared first, the Find check only skips
    /// types repeated within acTypeIcons, keeping the first. It works on the DataController found
    /// in the scene and does not save.
    /// </summary>
    public void CreateTypeTraceColors()
    {
        DataController.DataController localDataController = FindObjectOfType<DataController.DataController>();
        localDataController.typeTraceColors.Clear();

        ACTraceDraw traceDraw = new ACTraceDraw();

        TypeTraceStorage.TypeTraceColor tc = new TypeTraceStorage.TypeTraceColor();

        foreach (var type in localDataController.acTypeIcons)
        {
            if (localDataController.typeTraceColors.Find(x => x.acType.Equals(type.acType)) == null)
            {
                AcTypeIcons.TypeTraceColors ttcLocal = new AcTypeIcons.TypeTraceColors();

                // Hue is random in 0..1 with saturation, value and alpha fixed at 1. The colour
                // goes through its string form, so both colours are derived from the same text
                // that gets saved.
                tc.traceColorEnd = UnityEngine.Random.ColorHSV(0f, 1f, 1f, 1f, 1f, 1f, 1f, 1f).ToString();

                Color.RGBToHSV(traceDraw.ParseColorString(tc.traceColorEnd), out float hEnd, out float sVal, out float vVal);

                vVal = 1;
                // The start hue mirrors the end hue, and is pushed up by 0.25 when the two land
                // within 0.20 of each other. Example: hEnd 0.45 gives hStart 0.55, a gap of 0.10,
                // so hStart becomes 0.80; hEnd 0.10 gives 0.90, which is kept.
                float hStart = 1f - hEnd;

                if (Mathf.Abs(hEnd - hStart) < 0.20f)
                {
                    hStart = hStart + 0.25f;
                }
                hStart = Mathf.Clamp(hStart, 0, 1);

                vVal = 1;
                tc.traceColorStart = Color.HSVToRGB(hStart, sVal, vVal).ToString();

                ttcLocal.traceColorStart = traceDraw.ParseColorString(tc.traceColorStart);
                ttcLocal.traceColorEnd = traceDraw.ParseColorString(tc.traceColorEnd);

                ttcLocal.acType = type.acType;

                localDataController.typeTraceColors.Add(ttcLocal);
            }
            else
            {
                Debug.Log("TYPE SKIPPED: " + type.acType);
            }
        }
    }

    /// <summary>
    /// Builds by hand the JSON that LoadPlayerTraceColorsData parses, with keys ACType,
    /// traceColorStart and traceColorEnd. It writes that JSON as one BinaryFormatter string,
    /// replacing any existing file.
    /// </summary>
    public void SavePlayerTraceColorData()
    {
        if (dataController == null)
        {
            dataController = FindObjectOfType<DataController.DataController>();
        }

        // Set file name
        dataFileName = dataController.playerTraceFileName;

        // Create save and write file
        string dataPath = Application.persistentDataPath + "/" + dataFileName;

        string jsonString = "{ \"AcTypeTraceColors\" : [";

        foreach (var tc in dataController.typeTraceColors)
        {
            // Every entry ends with a comma, so two types give [{...},{...}, before the trim.
            // Colours are written through Color.ToString.
            jsonString = jsonString + "{\"ACType\":\"" + tc.acType + "\",\"traceColorStart\":\"" + tc.traceColorStart.ToString() + "\",\"traceColorEnd\":\"" + tc.traceColorEnd.ToString() + "\"},";
        }

        // Drops the trailing comma after the last entry; an empty list has none.
        jsonString = jsonString.TrimEnd(',');
        jsonString = jsonString + "]}";

        FileStream dataStream = File.Create(dataPath);

        BinaryFormatter bf = new BinaryFormatter();
        bf.Serialize(dataStream, jsonString);
        dataStream.Close();
    }
    #endregion

    /// <summary>
    /// Each CSV line is "type,iconNumber"; lines with an empty first field or no second field,
    /// such as a blank line, are skipped.
    /// </summary>
    public void LoadAcTypeIconData()
    {
        // Always fetches the DataController again and clears acTypeIcons, so a missing file leaves
        // the list empty.
        dataController = FindObjectOfType<DataController.DataController>();
        dataController.acTypeIcons.Clear();

        // Set file name
        dataFileName = dataController.playerAcIconsFileName;

        string dataPath = Application.streamingAssetsPath + "/SkyGlass/" + dataFileName;



        if (File.Exists(dataPath))
        {
            StreamReader sr = File.OpenText(dataPath);
            string sr_content = new StreamReader(sr.BaseStream).ReadToEnd();
            sr.Close();

            // Splitting on '\n' leaves a '\r' on Windows-style lines. int.TryParse accepts
            // trailing whitespace, so "TYPE1,5\r" still yields type TYPE1 with icon 5.
            string[] csvLines = sr_content.Split('\n');

            foreach (var item in csvLines)
            {

                string[] csvElements = item.Split(',');

                AcTypeIcons.TypeIcons ti = new AcTypeIcons.TypeIcons();

                ti.acType = csvElements[0];

                int numOut;


                if (ti.acType != "" && csvElements.Length > 1)
                {
                    // A non-numeric second field fails TryParse and leaves numOut at 0, so the
                    // entry is kept with icon number 0.
                    int.TryParse(csvElements[1], out numOut);
                    ti.IconNumber = numOut;

                    dataController.acTypeIcons.Add(ti);
                }
            }
        }
    }

    /// <summary>
    /// Replaces acTypeDescriptions with the CSV file named by the scene's AcTypeDescriptionsLoader.
    /// Lines with fewer than seven comma-separated fields, such as blank lines, are skipped.
    /// </summary>
    public void ReadAcTypeDescString()
    {
        DataController.DataController localDataController = FindObjectOfType<DataController.DataController>();
        localDataController.acTypeDescriptions.Clear();

        AcTypeDescriptionsLoader acTypeDescription = FindObjectOfType<AcTypeDescriptionsLoader>();

        string dataPath = Application.streamingAssetsPath + "/SkyGlass/" + acTypeDescription.acTypeDescriptionsCsv;

        if (File.Exists(dataPath))
        {
            StreamReader sr = File.OpenText(dataPath);
            string sr_content = new StreamReader(sr.BaseStream).ReadToEnd();
            sr.Close();

            string[] csvLines = sr_content.Split('\n');

            foreach (var item in csvLines)
            {
                string[] csvElements = item.Split(',');

                if (csvElements.Length < 7)
                {
                    continue;
                }

                AcTypeDescription acTypeDescriptionItem = new AcTypeDescription();

                // File column order is classification, class ID, type ID, engine count, engine
                // type, manufacturer code, then model name. Double quotes are removed from each
                // field, and columns past the seventh are ignored.
                acTypeDescriptionItem.AcTypeIdString = csvElements[2].Replace("\"", string.Empty);
                acTypeDescriptionItem.AcTypeClassID = csvElements[1].Replace("\"", string.Empty);
                acTypeDescriptionItem.AcTypeClassification = csvElements[0].Replace("\"", string.Empty);
                acTypeDescriptionItem.AcTypeEngineCount = csvElements[3].Replace("\"", string.Empty);
                acTypeDescriptionItem.AcTypeEngineType = csvElements[4].Replace("\"", string.Empty);
                acTypeDescriptionItem.AcTypeManufacturerCode = csvElements[5].Replace("\"", string.Empty);
                acTypeDescriptionItem.AcTypeModelFullName = csvElements[6].Replace("\"", string.Empty);

                localDataController.acTypeDescriptions.Add(acTypeDescriptionItem);
            }
        }
    }

    /// <summary>
    /// Empties both lists in memory only; the saved colour file is not touched.
    /// </summary>
    public void ClearIconsAndColors()
    {
        dataController = FindObjectOfType<DataController.DataController>();
        dataController.acTypeIcons.Clear();
        dataController.typeTraceColors.Clear();
    }

    /// <summary>
    /// Order matters: the colour generator iterates acTypeIcons, so the icons must be loaded first,
    /// and the save then writes the generated list to disk.
    /// </summary>
    public void RebuildIconsAndColors()
    {
        LoadAcTypeIconData();
        CreateTypeTraceColors();
        SavePlayerTraceColorData();
    }

    /// <summary>
    /// Throws SerializationException for any type the formatter asks to resolve, so deserializing a
    /// file that names any type fails.
    /// </summary>
    private sealed class StringOnlyBinder : SerializationBinder
    {
        public override System.Type BindToType(string assemblyName, string typeName)
        {
            throw new SerializationException("Unexpected type in save data: " + typeName);
        }
    }
}
