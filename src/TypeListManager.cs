using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// The aircraft-type panel: counts the loaded aircraft per type, keeps one TypeButton per type,
/// selects types (marking their traffic and listing it), loads or hides the traces of a type and
/// stores a type's trace colours.
/// </summary>
public class TypeListManager : MonoBehaviour
{
    // globals
    private GameController.GameController gameController;
    private DataController.DataController dataController;
    private LoadAdsbxApisData loadAdsbxApisData;

    // The buttons made here, kept so they can be cleared and sorted without a search.
    private List<GameObject> typeButtons = new List<GameObject>();
    private List<GameObject> acButtons = new List<GameObject>();

    // Type button order: false = by type name, true = by count, largest first.
    private bool sortByCount;

    void Start()
    {
        gameController = FindObjectOfType<GameController.GameController>();
        dataController = FindObjectOfType<DataController.DataController>();
        loadAdsbxApisData = FindObjectOfType<LoadAdsbxApisData>();
    }

    #region Type counts

    public void BuildAdsxApiAcTypeList(AdsbExchangeApi.XsApiData data, bool accumulateFlag)
    {
        List<string> acTypes = new List<string>();
        foreach (AdsbExchangeApi.Aircraft aircraft in data.Aircraft)
        {
            acTypes.Add(aircraft.T);
        }
        BuildTypeList(acTypes, accumulateFlag);
    }

    public void BuildAdsxApiV2AcTypeList(AdsbXsApiV2Data.XsApiV2Data data, bool accumulateFlag)
    {
        List<string> acTypes = new List<string>();
        foreach (AdsbXsApiV2Data.Ac aircraft in data.Ac)
        {
            acTypes.Add(aircraft.T);
        }
        BuildTypeList(acTypes, accumulateFlag);
    }

    public void BuildRapidAdsxAcTypeList(RapidAdsxData data, bool accumulateFlag)
    {
        List<string> acTypes = new List<string>();
        foreach (ac aircraft in data.ac)
        {
            acTypes.Add(aircraft.type);
        }
        BuildTypeList(acTypes, accumulateFlag);
    }

    /// <summary>
    /// Counts one batch per type code into acTypeCountList; a missing type counts as "[ NA ]", the
    /// code its traffic marker gets. A type not listed yet is added, the rows of other types are
    /// kept: the markers of earlier batches stay on the map. With accumulateFlag (a whole batch:
    /// load-all, squawk, reload) a listed type gets this batch's count; without it (a round or a
    /// lookup of aircraft that may be counted already, e.g. the watchlist refresh) it keeps the
    /// larger count. Counts are never added on top of earlier ones, so ReloadLoadBatchIEnum, which
    /// rebuilds the same batch with true, and a lookup do not count an aircraft twice.
    /// </summary>
    private void BuildTypeList(List<string> acTypes, bool accumulateFlag)
    {
        List<TypeList> batchList = new List<TypeList>();

        foreach (string acType in acTypes)
        {
            string typeCode = acType;
            if (typeCode == null || typeCode.Trim() == "")
            {
                typeCode = "[ NA ]";
            }

            TypeList row = batchList.Find(x => x.ACType == typeCode);
            if (row == null)
            {
                row = new TypeList();
                row.ACType = typeCode;

                // Types with no stored colours (not in the icon list) get a plain white to grey
                // pair, so every row can colour a trace.
                AcTypeIcons.TypeTraceColors traceColors = dataController.typeTraceColors.Find(x => x.acType == typeCode);
                if (traceColors != null)
                {
                    row.traceColorStart = traceColors.traceColorStart;
                    row.traceColorEnd = traceColors.traceColorEnd;
                }
                else
                {
                    row.traceColorStart = Color.white;
                    row.traceColorEnd = Color.gray;
                }

                batchList.Add(row);
            }

            row.TypeCount += 1;
        }

        foreach (TypeList batchRow in batchList)
        {
            TypeList row = dataController.acTypeCountList.Find(x => x.ACType == batchRow.ACType);
            if (row == null)
            {
                dataController.acTypeCountList.Add(batchRow);
            }
            else
            {
                row.TypeCount = accumulateFlag ? batchRow.TypeCount : Math.Max(row.TypeCount, batchRow.TypeCount);
            }
        }
    }

    #endregion

    #region Buttons

    /// <summary>
    /// Rebuilds the type buttons from acTypeCountList in the current sort order. A new round spawns
    /// new markers, so the traffic of the selected types is marked again here.
    /// </summary>
    public IEnumerator RefreshTypeListButtons()
    {
        DestroyButtons(typeButtons);

        foreach (TypeList row in dataController.acTypeCountList)
        {
            GameObject typeButtonObject = Instantiate(gameController.typeButtonPrefab,
                gameController.typeListButtonContainer.transform);
            // The name lets the button be found, e.g. "TypeButton_B738".
            typeButtonObject.name = "TypeButton_" + row.ACType;

            // The label is set before the button's Start, because TypeButtonSpriteSwap.Start
            // reads it to choose the icon.
            TypeButton typeButton = typeButtonObject.GetComponent<TypeButton>();
            typeButton.buttonText.text = row.ACType;
            typeButton.buttonCountText.text = row.TypeCount.ToString();
            typeButton.buttonTypeCount = row.TypeCount;
            typeButton.typeButtonSwatchStart.color = row.traceColorStart;
            typeButton.typeButtonSwatchEnd.color = row.traceColorEnd;
            typeButton.typeButtonState = dataController.typePanelActiveTypesList.Contains(row.ACType);

            typeButtons.Add(typeButtonObject);
        }

        SortACTypeButtons(sortByCount);

        foreach (string acType in dataController.typePanelActiveTypesList)
        {
            MarkTrafficOfType(acType, true);
        }

        yield return true;
    }

    public IEnumerator ClearACTypeButtons()
    {
        DestroyButtons(typeButtons);
        // The traffic of the selected types loses its marks with the buttons.
        foreach (string acType in dataController.typePanelActiveTypesList)
        {
            MarkTrafficOfType(acType, false);
        }
        yield return true;
    }

    public IEnumerator ClearACButtons()
    {
        DestroyButtons(acButtons);
        dataController.acShowingList = new List<string>();
        yield return true;
    }

    /// <summary>
    /// Lists the loaded aircraft of the selected types, one button each ("icao : callsign"), in the
    /// aircraft list panel, which shows only while a type is selected.
    /// </summary>
    public IEnumerator ReBuildAcListButtons()
    {
        DestroyButtons(acButtons);
        dataController.acShowingList = new List<string>();

        gameController.acListPanel.SetActive(dataController.typePanelActiveTypesList.Count > 0);

        foreach (GameObject trafficObject in GameObject.FindGameObjectsWithTag("Traffic"))
        {
            TrafficCube trafficCube = trafficObject.GetComponent<TrafficCube>();
            if (dataController.typePanelActiveTypesList.Contains(trafficCube.aircraftTypeCode))
            {
                GameObject acButton = Instantiate(gameController.acButtonPrefab,
                    gameController.acListButtonContainer.transform);
                acButton.name = "AcButton_" + trafficCube.icaoCode;
                acButton.GetComponentInChildren<TextMeshProUGUI>().text = trafficCube.icaoCode + " : " + trafficCube.callsign;

                acButtons.Add(acButton);
                dataController.acShowingList.Add(trafficCube.icaoCode);
            }
        }

        yield return true;
    }

    /// <summary>
    /// true orders the type buttons by count, largest first; false by type name. Equal counts
    /// fall back to the name. The choice is kept for the next refresh.
    /// </summary>
    public void SortACTypeButtons(bool sortState)
    {
        sortByCount = sortState;
        typeButtons.Sort(CompareTypeButtons);

        foreach (GameObject typeButtonObject in typeButtons)
        {
            typeButtonObject.transform.SetAsLastSibling();
        }
    }

    private int CompareTypeButtons(GameObject a, GameObject b)
    {
        TypeButton typeA = a.GetComponent<TypeButton>();
        TypeButton typeB = b.GetComponent<TypeButton>();

        if (sortByCount && typeA.buttonTypeCount != typeB.buttonTypeCount)
        {
            return typeB.buttonTypeCount.CompareTo(typeA.buttonTypeCount);
        }

        return string.CompareOrdinal(typeA.buttonText.text, typeB.buttonText.text);
    }

    private void DestroyButtons(List<GameObject> buttons)
    {
        // DestroyImmediate, so a rebuild in the same frame never finds the old buttons.
        foreach (GameObject button in buttons)
        {
            DestroyImmediate(button);
        }
        buttons.Clear();
    }

    #endregion

    #region Type selection

    public void AddToActiveTypeList(string acType)
    {
        if (!dataController.typePanelActiveTypesList.Contains(acType))
        {
            dataController.typePanelActiveTypesList.Add(acType);
        }
        TypeSelectionChanged();
    }

    public void RemoveFromActiveTypeList(string acType)
    {
        dataController.typePanelActiveTypesList.Remove(acType);
        TypeSelectionChanged();
    }

    /// <summary>
    /// Type-select mode is on while any type is selected; the mode event makes the markers show or
    /// hide themselves (TrafficCubeLabelsUpdater.ModeChangeEventCheck).
    /// </summary>
    private void TypeSelectionChanged()
    {
        gameController.typeSelectMode = dataController.typePanelActiveTypesList.Count > 0;
        gameController.typeListModeChangeEvent.Invoke();
    }

    public void ShowTrafficofType(string acType)
    {
        MarkTrafficOfType(acType, true);
        gameController.typeListModeChangeEvent.Invoke();
    }

    public void ClearAllofAircraftType(string acType)
    {
        MarkTrafficOfType(acType, false);
        gameController.typeListModeChangeEvent.Invoke();
    }

    /// <summary>
    /// Sets or clears the type mark and the bounding box on every loaded marker of the type.
    /// </summary>
    private void MarkTrafficOfType(string acType, bool isMarked)
    {
        foreach (GameObject trafficObject in GameObject.FindGameObjectsWithTag("Traffic"))
        {
            TrafficCube trafficCube = trafficObject.GetComponent<TrafficCube>();
            if (trafficCube.aircraftTypeCode == acType)
            {
                trafficCube.isTypeMarked = isMarked;
                trafficCube.acBoundingBox.SetActive(isMarked);
            }
        }
    }

    #endregion

    #region Traces

    /// <summary>
    /// Loads the traces of every loaded aircraft of the type, one after the other, as
    /// WatchListManager.ShowAllWatchListTraces does for the watchlist.
    /// </summary>
    public IEnumerator ShowAllofTypeTraces(string acType)
    {
        foreach (GameObject trafficObject in GameObject.FindGameObjectsWithTag("Traffic"))
        {
            TrafficCube trafficCube = trafficObject.GetComponent<TrafficCube>();
            if (trafficCube.aircraftTypeCode == acType)
            {
                trafficCube.isTraceHistoryMarked = true;
                yield return StartCoroutine(loadAdsbxApisData.LoadTraces(trafficCube.icaoCode, DateTime.UtcNow,
                    gameController.traceHistorySearchInSecs));
            }
        }
    }

    public IEnumerator ClearAllofTypeTraces(string acType)
    {
        foreach (GameObject trafficObject in GameObject.FindGameObjectsWithTag("Traffic"))
        {
            TrafficCube trafficCube = trafficObject.GetComponent<TrafficCube>();
            if (trafficCube.aircraftTypeCode == acType)
            {
                yield return StartCoroutine(gameController.HideAllXsTracesForIcao(trafficCube.icaoCode));
                trafficCube.isTraceHistoryMarked = false;
            }
        }
    }

    /// <summary>
    /// Stores a type's trace colours in its count row and its saved entry, then raises
    /// traceColorChangeEvent, which saves them (DataController.SavePlayerPreferences). A type with
    /// no saved entry is not added: the saved list must keep one entry per icon row, or the next
    /// start-up (TraceColorTypeMatchCheck) makes every colour again.
    /// </summary>
    public void TypeTraceColorsSet(Color start, Color end, string acType)
    {
        TypeList row = dataController.acTypeCountList.Find(x => x.ACType == acType);
        if (row != null)
        {
            row.traceColorStart = start;
            row.traceColorEnd = end;
        }

        AcTypeIcons.TypeTraceColors traceColors = dataController.typeTraceColors.Find(x => x.acType == acType);
        if (traceColors != null)
        {
            traceColors.traceColorStart = start;
            traceColors.traceColorEnd = end;
        }

        gameController.traceColorChangeEvent.Invoke();
    }

    #endregion
}
