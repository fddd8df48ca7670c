/*
 * Builds the emergency aircraft panel from dataController.emerAcList, taking one pooled button per
 * ICAO code and filling in the callsign and emergency text from the matching traffic cube. The
 * button's GameObject name, "EmerButton_" plus the code, serves as the duplicate check. Clearing
 * empties the list and destroys every object tagged emerButton.
 */
using System;
using System.Linq;
using DataController;
using GameController;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class EmergencyListManager : MonoBehaviour
{
    public GameController.GameController gameController;
    public UIController uIController;
    public DataController.DataController dataController;
    public LoadAdsbxApisData loadAdsbxApisData;

    void Start()
    {
        gameController = FindObjectOfType<GameController.GameController>();
        dataController = FindObjectOfType<DataController.DataController>();
        uIController = FindObjectOfType<UIController>();
        loadAdsbxApisData = FindObjectOfType<LoadAdsbxApisData>();
    }

    public void BuildEmerAcList()
    {
        if (uIController.EmergencyPanel.activeSelf == false)
        {
            uIController.EmergencyPanel.SetActive(true);
        }

        // Calling this again adds buttons only for codes with no button of that name; buttons for
        // codes that have left the list stay in place.
        for (int i = 0; i < dataController.emerAcList.Count(); i++)
        {
            var icao = dataController.emerAcList[i];
            if (!DoesEmerButtonExist(icao))
            {
                var traf = gameController.TrafficCubeFromIcao(icao);
                GameObject go = gameController.emerButtonPool.GetObject();
                EmerAcButton emer = go.GetComponent<EmerAcButton>();
                emer.buttonCallsignText.text = traf.callsign;
                emer.buttonEmerTypeText.text = traf.emergency;
                emer.icao = icao;
                go.name = "EmerButton_" + icao;
            }
        }
    }

    public void ClearEmerAcList()
    {
        dataController.emerAcList.Clear();
        foreach (var existingButton in GameObject.FindGameObjectsWithTag("emerButton"))
        {
            existingButton.Destroy(false);
        }
    }

    public bool DoesEmerButtonExist(string icao)
    {
        // GameObject.Find sees only active objects, so a deactivated button counts as absent and
        // would be created again.
        if (GameObject.Find("EmerButton_" + icao))
        {
            return true;
        }

        return false;
    }
}
