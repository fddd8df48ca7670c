/*
 * Backs one watch-list aircraft button keyed by icao. Every LateUpdate it runs CheckForPulse,
 * which makes the pulse icon green and the label white when the game controller reports the
 * aircraft as loaded, and greys both otherwise. Pressing the button flies the camera to the
 * aircraft and highlights its traffic cube. The favourite and trace switches flip their state and
 * icon colour, then add or remove the favourite, or load or hide the aircraft's traces. All
 * references are found in Start, so handlers depend on Start having run.
 */
using System.Collections;
using Mapbox.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Networking;
using Mapbox.Unity.Map;
using System;

public class FavAcButton : MonoBehaviour
{
    private GameController.GameController gameController;
    private LoadAdsbxApisData loadAdsbxApisData;
    private WatchListManager watchListManager;
    private TrafficDataManager trafficDataManager;
    private DataController.DataController dataController;
    public TextMeshProUGUI buttonText;
    private UIController uIController;
    public string icao;
    public Image favIcon;
    public Image pulseIcon;
    public Image traceIcon;
    public bool IsFavoriteACState = false;
    public bool FavAcButtonState = false;
    public bool FavTraceShowingState = false;
    public int last_contact = 0;
    public bool isFlyingState = false;


    private void Start()
    {
        gameController = FindObjectOfType<GameController.GameController>();
        dataController = FindObjectOfType<DataController.DataController>();
        uIController = FindObjectOfType<UIController>();
        loadAdsbxApisData = FindObjectOfType<LoadAdsbxApisData>();
        watchListManager = FindObjectOfType<WatchListManager>();
        trafficDataManager = FindObjectOfType<TrafficDataManager>();
    }




    void LateUpdate()
    {
        StartCoroutine(WaitaBit());
        // CheckForPulse runs to its first yield inside this call, so the colours and isFlyingState
        // are refreshed every frame.
        StartCoroutine(CheckForPulse(this.icao));
    }

    IEnumerator WaitaBit()
    {
        yield return new WaitForSeconds(gameController.globalWaitSome * 5);
    }

    public void Pressed()
    {
        gameController.FlyToACPosfromICAO(this.icao);
        var trafficCube = gameController.TrafficCubeFromIcao(this.icao);
        gameController.TargetCubeMouseOver(trafficCube, false);
    }

    public void SearchFromFavButton()
    {
        // Starts a data search by the "icao" field for this aircraft.
        StartCoroutine(trafficDataManager.LoadAdsbxByType("icao", this.icao));
    }


    public IEnumerator CheckForPulse(string icao) //called in LateUpdate
    {
        if (gameController.isCurrentlyLoaded(icao))
        {
            pulseIcon.color = Color.green;
            buttonText.color = Color.white;
            this.isFlyingState = true;
            yield return true;
        }
        else
        {
            pulseIcon.color = Color.grey;
            buttonText.color = Color.grey;
            this.isFlyingState = false;
        }

        yield return false;
    }

    public void MakeFavoriteACSwitch()
    {
        // The state flag is the only record of whether this button is a favourite, so it must
        // match the favourites list when the button is created.
        if (this.IsFavoriteACState == true)
        {
            this.IsFavoriteACState = false;
            this.favIcon.color = Color.grey;
            gameController.RemoveAcFromFavoriteListString(this.icao);
        }
        else
        {
            this.IsFavoriteACState = true;
            this.favIcon.color = Color.green;
            gameController.AddACtoFavoriteList(this.icao);
        }
    }

    public IEnumerator RebuildFavoritesList()
    {
        // Rebuilds the watch-list buttons first and waits for that to finish before saving
        // favourites.
        yield return StartCoroutine(watchListManager.RebuildWatchlistAcButtonList());

        yield return StartCoroutine(gameController.SaveFavoritesListtoPrefs());
    }

    public void ShowFavAcTraceSwitch()
    {
        if (this.FavTraceShowingState == true)
        {
            this.FavTraceShowingState = false;
            this.traceIcon.color = Color.white;
            StartCoroutine(gameController.HideAllXsTracesForIcao(this.icao));
        }
        else
        {
            // Turns the trace panel setting on first when it is off.
            if (dataController.playerSettings.showTracesPanelBool == false)
            {
                uIController.AUXShowTraceToggleChange();
            }
            this.FavTraceShowingState = true;
            this.traceIcon.color = Color.green;
            // Passes the current UTC time and the controller's traceHistorySearchInSecs span to
            // the trace loader.
            StartCoroutine(loadAdsbxApisData.LoadTraces(this.icao, DateTime.UtcNow, gameController.traceHistorySearchInSecs));
        }
    }
}
