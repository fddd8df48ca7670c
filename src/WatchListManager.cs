using System;
using DataController;
using GameController;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Keeps the on-screen watchlist buttons in step with dataController.acWatchlist, marking which
/// aircraft are live, refreshing their labels and ordering the buttons.
/// </summary>
public class WatchListManager : MonoBehaviour
{
    public GameController.GameController gameController;
    public DataController.DataController dataController;
    public UIController uIController;
    public LoadAdsbxApisData loadAdsbxApisData;
    public TMP_InputField icao_InputField;
    
    void Start()
    {
        gameController = FindObjectOfType<GameController.GameController>();
        dataController = FindObjectOfType<DataController.DataController>();
        uIController = FindObjectOfType<UIController>();
        loadAdsbxApisData = FindObjectOfType<LoadAdsbxApisData>();
    }

    /// <summary>
    /// startTime is used only to work out the elapsed span handed to each search; callers pass
    /// DateTime.Now, so that span is close to zero.
    /// </summary>
    public IEnumerator RefreshWatchList(DateTime startTime)
    {
        // check for blank list on start up
        if (GameObject.FindGameObjectsWithTag("favAcButton").Count() == 0 && dataController.acWatchlist.Count != 0)
        {
            // The rebuild is awaited so the buttons exist before the loop below looks them up.
            yield return StartCoroutine(RebuildWatchlistAcButtonList());
        }
        
        // ask for data on all items in the watchlist!
        TimeSpan timeDiff = DateTime.Now - startTime;
        
        // loop through watchlist and ask for the stuff
        foreach (WatchListAc FavAcIcao in dataController.acWatchlist)
        {
            // lets mark active the ones we have in the map already
            GameObject thisFavIcao = GameObject.Find("favAcButton" + FavAcIcao.FavIcao);
            
            // and only do that
            StartCoroutine(loadAdsbxApisData.LoadADSXbySearchType(FavAcIcao.FavIcao, "icao", timeDiff, false));

            // if not currently loaded, mark offline
            if (gameController.isCurrentlyLoaded(FavAcIcao.FavIcao) == false)
            {
                // Yellow text marks a watchlist aircraft that is not loaded on the map. The lookup
                // started above has not finished yet, so this shows the state from before this
                // refresh.
                yield return StartCoroutine(MarkWatchListButton(thisFavIcao, FavAcIcao));
            }
            else
            {
                // The cube is looked up three times here. Each lookup has to give the same cube
                // for the callsign and last_contact to come from one aircraft.
                if (gameController.TrafficCubeFromIcao(FavAcIcao.FavIcao))
                {
                    thisFavIcao.GetComponent<FavAcButton>().buttonText.text =
                        FavAcIcao.FavIcao + " : " + gameController.TrafficCubeFromIcao(FavAcIcao.FavIcao)
                            .GetComponent<TrafficCube>().callsign;
                    thisFavIcao.GetComponent<FavAcButton>().buttonText.color = Color.white;
                    thisFavIcao.GetComponent<FavAcButton>().last_contact =
                        gameController.TrafficCubeFromIcao(FavAcIcao.FavIcao).GetComponent<TrafficCube>().last_contact;
                }
            }

            // re-draw traces
            gameController.IsTrafficCubeMarkedForTrace(FavAcIcao.FavIcao);
        }
        
        // sort the list so that active flights are on the top and watchlist button list same as watchlist
        SortWatchlistButtons();
        // Buttons are reordered only after every aircraft has been marked, because the order
        // depends on each button's isFlyingState.
        yield return true;
    }

    /// <summary>
    /// Fills the container with one button per watchlist entry, sorted by callsign, then refreshes
    /// them straight away. Callers clear the old buttons first so no duplicates appear.
    /// </summary>
    public IEnumerator BuildFavAcButtons()
    {
        // make sure FoccList is live
        if (gameController.FavAcListPanel.activeSelf == false)
        {
            // The panel is switched on before the buttons are made, because the later tag and name
            // searches only find active objects.
            gameController.FavAcListPanel.SetActive(true);
        }
        
        // create new list of fav ac buttons based on current watchlist
        dataController.acWatchlist.Sort(CompareAcByCall);

        foreach (WatchListAc FavAcIcao in dataController.acWatchlist)
        {
            // instantiate a new prefab with all the init'd vars
            GameObject thisFavIcao = Instantiate(gameController.FavAcButtonPrefab,
                gameController.FavAcListButtonContainer.transform);
            // This label uses " : " while RebuildWatchlistFromAdd uses ":", so the two build paths
            // give different text until the next refresh rewrites it.
            thisFavIcao.GetComponentInChildren<TextMeshProUGUI>().text = FavAcIcao.FavIcao + " : " + FavAcIcao.LastCallsign;
            thisFavIcao.tag = "favAcButton";
            // The name has the form "favAcButton" + icao, and RefreshWatchList and
            // RebuildWatchlistFromAdd look buttons up by that exact string.
            thisFavIcao.name = "favAcButton" + FavAcIcao.FavIcao;
            thisFavIcao.GetComponentInChildren<FavAcButton>().IsFavoriteACState = true;
            thisFavIcao.GetComponentInChildren<FavAcButton>().favIcon.color = Color.green;
            thisFavIcao.GetComponentInChildren<FavAcButton>().icao = FavAcIcao.FavIcao;
        }
        
        yield return StartCoroutine(RefreshWatchList(DateTime.Now));
    }

    /// <summary>
    /// Reloads the saved watchlist and adds buttons only for entries that have none yet. Existing
    /// buttons are never removed or re-sorted here.
    /// </summary>
    public IEnumerator RebuildWatchlistFromAdd()
    {
        // load the watchlist in case of update
        dataController.LoadFavoriteAC();
        
        foreach (WatchListAc FavAcIcao in dataController.acWatchlist)
        {
            // check if list item exists in watchlist; a hidden panel gets its buttons when it is shown
            if (GameObject.Find("favAcButton" + FavAcIcao.FavIcao) == null && gameController.FavAcListPanel.activeInHierarchy)
            {
                // instantiate a new prefab with all the init'd vars
                GameObject thisFavIcao = Instantiate(gameController.FavAcButtonPrefab,
                    gameController.FavAcListButtonContainer.transform);
                thisFavIcao.GetComponentInChildren<TextMeshProUGUI>().text = FavAcIcao.FavIcao + ":" + FavAcIcao.LastCallsign;
                thisFavIcao.tag = "favAcButton";
                thisFavIcao.name = "favAcButton" + FavAcIcao.FavIcao;
                thisFavIcao.GetComponentInChildren<FavAcButton>().IsFavoriteACState = true;
                thisFavIcao.GetComponentInChildren<FavAcButton>().favIcon.color = uIController.uiColors.buttonColorOn;
                thisFavIcao.GetComponentInChildren<FavAcButton>().icao = FavAcIcao.FavIcao;

                // The trace icon is tinted only when a cube exists and its trace history is
                // already marked.
                if (gameController.TrafficCubeFromIcao(FavAcIcao.FavIcao) &&
                    gameController.TrafficCubeFromIcao(FavAcIcao.FavIcao).isTraceHistoryMarked == true)
                {
                    thisFavIcao.GetComponentInChildren<FavAcButton>().traceIcon.color = uIController.buttonColorNormies;
                }            
            }
        }
        
        yield return true;
    }
    
    /// <summary>
    /// Refreshes, then waits refreshInterval seconds, and repeats. The flag is checked only at the
    /// top of each round, so clearing it elsewhere (closing the panel, stop all) stops the loop
    /// after the current wait.
    /// </summary>
    public IEnumerator AutoRefreshWatchList()
    {
        while (dataController.playerSettings.autoRefreshWatchListBool)
        {        
            yield return StartCoroutine(RefreshWatchList(DateTime.Now));
            yield return StartCoroutine(WaitARoundInterval());
        }
    }

    /// <summary>
    /// Sets a button to the offline look: the stored callsign in yellow.
    /// </summary>
    public IEnumerator MarkWatchListButton(GameObject thisButton, WatchListAc FavAcIcao)
    {
        thisButton.GetComponent<FavAcButton>().buttonText.text = FavAcIcao.FavIcao + " : " + FavAcIcao.LastCallsign;
        thisButton.GetComponent<FavAcButton>().buttonText.color = Color.yellow;
        yield return true;
    }

    public IEnumerator ClearFavAcButtons()
    {
        // clear out existing non-static ones
        foreach (GameObject thisFavIcao in GameObject.FindGameObjectsWithTag("favAcButton"))
        {
            // DestroyImmediate is used so the old buttons are gone before BuildFavAcButtons runs
            // in the same frame; a deferred Destroy would leave them findable by tag and cause
            // duplicates.
            DestroyImmediate(thisFavIcao);
        }
        yield return true;
    }
    
    /// <summary>
    /// Clearing and building run one after the other because the build assumes the container is
    /// empty.
    /// </summary>
    public IEnumerator RebuildWatchlistAcButtonList()
    {
        yield return StartCoroutine(ClearFavAcButtons());
        yield return StartCoroutine(BuildFavAcButtons());        
        yield return true;
    }

    /// <summary>
    /// Loads traces one aircraft at a time, each waiting for the last, and only for aircraft that
    /// currently have a cube on the map.
    /// </summary>
    public IEnumerator ShowAllWatchListTraces()
    {
        foreach (WatchListAc FavAcIcao in dataController.acWatchlist)
        {
            if (gameController.TrafficCubeFromIcao(FavAcIcao.FavIcao))
            {
                gameController.TrafficCubeFromIcao(FavAcIcao.FavIcao).isTraceHistoryMarked = true;
                yield return StartCoroutine(loadAdsbxApisData.LoadTraces(FavAcIcao.FavIcao, DateTime.UtcNow,
                    gameController.traceHistorySearchInSecs));
            }
        }
    }
    
    public void MakeICaoLowerCase()
    {
        icao_InputField.text = icao_InputField.text.ToLower();
    }
    
    #region Sorting for the watchlist

    /// <summary>
    /// Any button that is not flying is moved to the end, so flying ones end up at the top. The
    /// outer loop repeats the same pass once per watchlist entry.
    /// </summary>
    public void SortWatchlistButtons()
    {
        // lets get the fav button state and sort accordingly
        GameObject[] watchlistButtons = GameObject.FindGameObjectsWithTag("favAcButton");

        foreach (WatchListAc FavAcIcao in dataController.acWatchlist)
        { 
            foreach (GameObject thisWbutton in watchlistButtons)
            {
                if (thisWbutton.GetComponent<FavAcButton>().isFlyingState == false)
                {
                    // make sure that the items in the watchlist are on the bottom
                    thisWbutton.transform.SetAsLastSibling();
                }
            }
        }
    }
    
    /// <summary>
    /// Orders entries by callsign with nulls first, then shorter before longer, then by string
    /// comparison. For example, null &lt; "AB1" &lt; "AB12" &lt; "BA12".
    /// </summary>
    private static int CompareAcByCall(WatchListAc x, WatchListAc y)
    {
        if (x.LastCallsign == null)
        {
            if (y.LastCallsign == null)
            {
                // If x is null and y is null, they're
                // equal. 
                return 0;
            }
            // If x is null and y is not null, y
            // is greater. 
            return -1;
        }
        // If x is not null...
        //
        if (y.LastCallsign == null)
            // ...and y is null, x is greater.
        {
            return 1;
        }
        
        // ...and y is not null, compare that
        var retval = x.LastCallsign.Length.CompareTo(y.LastCallsign.Length);
        
        if (retval != 0)
        {
            return retval;
        }
        
        return x.LastCallsign.CompareTo(y.LastCallsign);
    }

    #endregion

    #region Couroutines

    private IEnumerator WaitARoundInterval()
    {
        // Reads refreshInterval again on each call, so a changed setting takes effect on the next
        // round.
        yield return new WaitForSeconds(dataController.playerSettings.refreshInterval);
    }

    #endregion    
}
