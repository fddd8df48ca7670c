/*
 * A list entry for one past flight of an aircraft that shows or hides that flight's trace on the
 * map. rawTraceData is parsed again on every show or hide. A trace object is found by its name:
 * the icao, an underscore, then the epoch timestamp of the first trace point. HideMyTrace uses
 * that name to find what ShowTrace had GameController draw. myTraceIsShowing and the border color
 * follow the toggle.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using GameController;
using DataController;

public class AcFlightHistoryEntry : MonoBehaviour
{
    public GameController.GameController gameController;
    public DataController.DataController dataController;
    public string icao;
    public TMP_Text callsign_Text;
    public TMP_Text date_Text;
    public TMP_Text timeOn_Text;
    public TMP_Text timeOff_Text;
    public TMP_Text flightTime_Text;
    public string rawTraceData;
    public bool myTraceIsShowing;
    public Image buttonBorderImage;
    public Color activatedColor;
    public Color defaultColor;

    void Start()
    {
        gameController = FindObjectOfType<GameController.GameController>();
        dataController = FindObjectOfType<DataController.DataController>();
    }

    public void ShowTrace()
    {
        AdsbXsTraceData.XsTraces traceData = AdsbXsTraceData.XsTraces.FromJson(this.rawTraceData);
        // Reading element 0 throws if the trace list is empty. If the trace already exists, the
        // flag and border color are left unchanged.
        if (gameController.DoesTraceExist(this.icao, traceData.XsTraceData[0].TimestampEpoch.ToString()))
        {
            return;
        }
        // The empty TimeSpan passes a zero time offset.
        gameController.ShowXsTrace(traceData.XsTraceData, new System.TimeSpan(), this.icao);
        myTraceIsShowing = true;
        buttonBorderImage.color = activatedColor;
    }

    public void HideMyTrace()
    {
        AdsbXsTraceData.XsTraces traceData = AdsbXsTraceData.XsTraces.FromJson(this.rawTraceData);
        try
        {
            // GameObject.Find only returns active objects. Any exception from parsing, indexing or
            // returning the object is logged, and the flag and color stay as they were.
            GameObject thisTrace = GameObject.Find(this.icao + "_" + traceData.XsTraceData[0].TimestampEpoch.ToString());
            gameController.tracePool.ReturnObject(thisTrace);
            myTraceIsShowing = false;
            buttonBorderImage.color = defaultColor;
        }
        catch (System.Exception e)
        {
            Debug.Log(e);
        }
    }

    public void FlipTheTrace()
    {
        if (!myTraceIsShowing)
        {
            ShowTrace();
        }
        else
        {
            HideMyTrace();
        }
    }

}
