/*
 * Builds a lookup from aircraft type ID to the model's full name once, at startup. Start finds
 * DataController and has its saveSerial read the type descriptions. It then copies
 * DataController.acTypeDescriptions into AcTypeDescriptions, so that read must finish first.
 */
using System.Collections.Generic;
using UnityEngine;
using Debug = UnityEngine.Debug;
using DataController;


public class AcTypeDescriptionsLoader : MonoBehaviour
{
    public Dictionary<string, string> AcTypeDescriptions;

    // from obj settings
    public string acTypeDescriptionsCsv;

    private DataController.DataController dataController;

    void Start()
    {
        dataController = FindObjectOfType<DataController.DataController>();
        dataController.saveSerial.ReadAcTypeDescString();
        
        LoadAcTypeDescriptionsDictionary();
    }


    private void LoadAcTypeDescriptionsDictionary()
    {
        AcTypeDescriptions = new Dictionary<string, string>();

        for (int i = 0; i < dataController.acTypeDescriptions.Count; i++)
        {
            // The first entry for an ID wins, and later duplicates are skipped, so Add does not
            // throw on a repeated key.
            if (!AcTypeDescriptions.ContainsKey(dataController.acTypeDescriptions[i].AcTypeIdString))
            {
                AcTypeDescriptions.Add(dataController.acTypeDescriptions[i].AcTypeIdString,
                    dataController.acTypeDescriptions[i].AcTypeModelFullName);
            }
        }
    }

}
