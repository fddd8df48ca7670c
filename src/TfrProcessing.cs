/*
 * Downloads TFR features into a FeatureCollection and draws the first polygon ring of each feature
 * as pooled line renderers at its top altitude, its bottom altitude and evenly spaced levels
 * between them. It then lists the features as pooled buttons. LoadTFRsDirect resets the shared
 * tfrNotamList and returns buttons to the pool. TfrProcessingChain then waits for LoadTfrs, which
 * itself waits for the download, before building the buttons, so they are made only from the
 * finished list. tfrCollection passes data from the download to the geometry pass, and
 * dataController.tfrNotamList passes it from the geometry to the buttons.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using DataController;
using GameController;
using Mapbox.Utils;
using LaminarDataApi;

[Serializable]
public class TfrProcessing : MonoBehaviour
{
    public GameObject mainTFRPanel;
    public GameObject tfrDeetsPanel;
    public FeatureCollection tfrCollection;
    public FeatureCollection loadLaminarData;
    public GameController.GameController gameController;
    public DataController.DataController dataController;

    public SimpleObjectPool6 objectPoolGeos;
    public SimpleObjectPool7 ObjectPoolTFRButtons;

    /// <summary>
    /// Altitude gap in feet between intermediate outline levels. It must be nonzero, because
    /// LoadTfrs divides by it.
    /// </summary>
    public int altitudeStepAmount;
    /// <summary>
    /// Maximum number of description characters shown on a button.
    /// </summary>
    public int tfrDescriptionLimit;

    /// <summary>
    /// Query parameter name and value appended to the request URL.
    /// </summary>
    public string KeyValue;
    public string KeyName;

    private string url;

    private string webData;

    private string playerLat;

    // Start is called before the first frame update
    void Start()
    {
        gameController = FindObjectOfType<GameController.GameController>();
        dataController = FindObjectOfType<DataController.DataController>();
        tfrCollection = new FeatureCollection();
    }

    public void LoadTFRsDirect()
    {
        // The panels are switched on only when the main panel is inactive; an already open main
        // panel leaves the details panel as it is.
        if (!mainTFRPanel.active)
        {
            mainTFRPanel.SetActive(true);
            tfrDeetsPanel.SetActive(true);
        }

        tfrCollection = new FeatureCollection();
        // A new load replaces the list and its buttons.
        dataController.tfrNotamList.Clear();
        // FindObjectsOfType returns only active buttons, so only those go back to the pool.
        foreach (TfrButton tfrButton in FindObjectsOfType<TfrButton>())
        {
            ObjectPoolTFRButtons.ReturnObject(tfrButton.gameObject);
        }
        StartCoroutine(TfrProcessingChain());
        return;
    }

    public IEnumerator TfrProcessingChain()
    {
        // Yielding on the nested coroutine waits until LoadTfrs, including its download, has
        // finished, so the button list sees every item.
        yield return StartCoroutine(LoadTfrs());
        StartCoroutine(BuildTFRButtonList());
    }

    public IEnumerator LoadTfrs()
    {
        // Holds the first top-outline point of the most recent polygon and becomes each list
        // item's centre vector.
        Vector3 finalvector = new Vector3(0, 0, 0);

        // On a failed download, tfrCollection is not replaced and keeps the collection created by
        // LoadTFRsDirect.
        yield return StartCoroutine(LoadLaminarDataTfrs());

        foreach (Feature feature in tfrCollection.Features)
        {
            if (feature.Geometry != null)
            {
                if (feature.Geometry.Geometries.Count >= 1)
                {
                    foreach (var item in feature.Geometry.Geometries)
                    {
                        // Each geometry gets two pooled lines, one for the top outline and one for
                        // the bottom outline.
                        GameObject curTFR_Line = objectPoolGeos.GetObject();
                        GameObject curTFR_Line2 = objectPoolGeos.GetObject();

                        // List for all the points of the line itself
                        int pointCount = item.Coordinates[0].Count;
                        Vector3[] topOutline = new Vector3[pointCount];
                        Vector3[] bottomOutline = new Vector3[pointCount];
                        // The stored outlines keep longitude in x, feet in y and latitude in z;
                        // TFRGeoHeightAdjuster projects them again on each height or zoom change.
                        Vector3[] geoTop = new Vector3[pointCount];
                        Vector3[] geoBottom = new Vector3[pointCount];
                        Vector3 tempV;
                        Vector3 tempV2;
                        int i = 0;

                        // Fallback limits in feet, used when a limit's text does not parse. A
                        // missing limit is replaced instead by 100000 for the top or 1000 for the
                        // bottom.
                        float floatUpperLimit = 250;
                        float floatBottomLimit = 100;

                        foreach (var geoPosition in item.Coordinates[0])
                        {
                            double double_lng = geoPosition[0];
                            double double_lat = geoPosition[1];

                            Vector2d newVector = gameController.GetWorldPositionsFromData(double_lat, double_lng);

                            tempV.x = (float)newVector.x;
                            tempV.z = (float)newVector.y;

                            tempV2.x = (float)newVector.x;
                            tempV2.z = (float)newVector.y;

                            if (item.UpperLimit != null)
                            {
                                try
                                {
                                    // Limits are parsed from their text form. A failed parse keeps
                                    // the previous value, which for the first point is the 250 or
                                    // 100 fallback.
                                    if (float.TryParse(item.UpperLimit.Value.ToString(), out float parsedUpperLimit))
                                    {
                                        floatUpperLimit = parsedUpperLimit;
                                    }
                                }
                                catch (Exception)
                                {
                                    tempV.y = (float)gameController.GetWorldAltitudeFromData(1);
                                }
                            }
                            else
                            {
                                floatUpperLimit = 100000;
                            }


                            if (item.LowerLimit != null)
                            {
                                try
                                {
                                    if (float.TryParse(item.LowerLimit.Value.ToString(), out float parsedLowerLimit))
                                    {
                                        floatBottomLimit = parsedLowerLimit;
                                    }
                                }
                                catch (Exception)
                                {
                                    tempV2.y = (float)gameController.GetWorldAltitudeFromData(1);
                                }
                            }
                            else
                            {
                                floatBottomLimit = 1000;
                            }

                            // Both outline heights come from the final limits in feet, converted
                            // to world units by the game controller.
                            tempV.y = (float)gameController.GetWorldAltitudeFromData(floatUpperLimit);
                            tempV2.y = (float)gameController.GetWorldAltitudeFromData(floatBottomLimit);

                            topOutline[i] = tempV;
                            bottomOutline[i] = tempV2;
                            geoTop[i] = new Vector3((float)double_lng, floatUpperLimit, (float)double_lat);
                            geoBottom[i] = new Vector3((float)double_lng, floatBottomLimit, (float)double_lat);

                            finalvector = topOutline[0];

                            i++;
                        }

                        // Top of TFR Rect
                        curTFR_Line.GetComponent<LineRenderer>().positionCount = topOutline.Length;
                        curTFR_Line.GetComponent<LineRenderer>().SetPositions(topOutline);
                        // Only the top outline's start colour is set here; the bottom line keeps
                        // the colour its pooled object already has.
                        curTFR_Line.GetComponent<LineRenderer>().startColor = curTFR_Line.GetComponent<TFRGeometryDraw>().colorTFRType1;
                        curTFR_Line.GetComponent<TFRGeometryDraw>().posVectorArray = geoTop;
                        curTFR_Line.GetComponent<TFRGeometryDraw>().tfrDetails = feature.Properties.Location + " : " + feature.Properties.Text;
                        curTFR_Line.GetComponent<TFRGeometryDraw>().tfrDates = feature.Properties.Issued.ToString();

                        // Bottom of TFR Rect
                        curTFR_Line2.GetComponent<LineRenderer>().positionCount = bottomOutline.Length;
                        curTFR_Line2.GetComponent<LineRenderer>().SetPositions(bottomOutline);
                        curTFR_Line2.GetComponent<TFRGeometryDraw>().posVectorArray = geoBottom;
                        curTFR_Line2.GetComponent<TFRGeometryDraw>().tfrDetails = feature.Properties.Location + " : " + feature.Properties.Text;
                        curTFR_Line2.GetComponent<TFRGeometryDraw>().tfrDates = feature.Properties.Issued.ToString();
                        // Only the bottom line is renamed; the step lines below are named
                        // number_sw plus their index.
                        curTFR_Line2.name = "TFR_" + feature.Properties.Number.ToString();

                        // Integer count of intermediate levels. Example: upper 18000, lower 0 and
                        // step 1000 give 18 levels, from 17000 down to 0. Upper 250, lower 100 and
                        // step 40 give 3 levels, at 210, 170 and 130.
                        long steps = ((long)floatUpperLimit - (long)floatBottomLimit) / altitudeStepAmount;
                        int roundedSteps = Mathf.RoundToInt(steps);

                        // This is the same array as the top outline; the top line has already
                        // copied its positions, so the y rewrites below do not move it.
                        Vector3[] tfrBaseVector = topOutline;

                        Vector3[][] combined = new Vector3[steps][];

                        // Middle TFR Steps
                        for (int iStepBuild = 0; iStepBuild < steps; iStepBuild++)
                        {
                            // Levels descend from the top: level n sits at the upper limit minus
                            // step times (n+1).
                            double currentAlt = floatUpperLimit - (altitudeStepAmount * (iStepBuild + 1));
                            int floatRewriteCounter = 0;
                            // Each level gets its own copy of the geo outline, with y set to the
                            // level's altitude in feet for later re-projection.
                            Vector3[] geoStep = (Vector3[])geoTop.Clone();

                            foreach (Vector3 tfrBaseVectorPosition in tfrBaseVector)
                            {
                                tfrBaseVector[floatRewriteCounter].y = (float)gameController.GetWorldAltitudeFromData(currentAlt);
                                geoStep[floatRewriteCounter].y = (float)currentAlt;
                                floatRewriteCounter++;
                            }

                            // Every combined entry refers to the same array. SetPositions copies
                            // the values when it is called, so each step renderer keeps the height
                            // written in its own pass.
                            combined[iStepBuild] = tfrBaseVector;

                            GameObject curTFR_LineStep = objectPoolGeos.GetObject();
                            curTFR_LineStep.GetComponent<LineRenderer>().positionCount = tfrBaseVector.Length;
                            curTFR_LineStep.GetComponent<LineRenderer>().SetPositions(combined[iStepBuild]);
                            curTFR_LineStep.GetComponent<LineRenderer>().startColor = curTFR_Line.GetComponent<TFRGeometryDraw>().colorTFRType2;
                            curTFR_LineStep.GetComponent<LineRenderer>().endColor = curTFR_Line.GetComponent<TFRGeometryDraw>().colorTFRType2;
                            curTFR_LineStep.GetComponent<LineRenderer>().startWidth = 0.07f;
                            curTFR_LineStep.GetComponent<LineRenderer>().endWidth = 0.07f;
                            curTFR_LineStep.GetComponent<TFRGeometryDraw>().posVectorArray = geoStep;
                            curTFR_LineStep.name = feature.Properties.Number.ToString() + "_sw" + iStepBuild.ToString();
                        }
                    }
                }
            }
            // A list item is added for every feature, including features without geometry.
            TFRListItem tfrListItem = new TFRListItem();
            tfrListItem.TfrCode = feature.Properties.Location;
            tfrListItem.TfrDescription = feature.Properties.Text;
            tfrListItem.featureProperties = feature.Properties;
            tfrListItem.finalVector = finalvector;
            dataController.tfrNotamList.Add(tfrListItem);

            // Yielding after each feature spreads the geometry work across frames, one feature per
            // frame.
            yield return true;
        }
    }

    //FOR BUILDING THE BUTTONS
    public IEnumerator BuildTFRButtonList()
    {
        CompareTfrListCodeName sortTfrs = new CompareTfrListCodeName();
        // An empty list only waits one frame, and the loop below then adds no buttons.
        if (dataController.tfrNotamList.Count <= 0)
        {
            yield return null;
        }
        else
        {
            dataController.tfrNotamList.Sort(sortTfrs);
        }

        foreach (TFRListItem tfrNotamItem in dataController.tfrNotamList)
        {
            // Create new popup panel
            GameObject curButtonPanel = ObjectPoolTFRButtons.GetObject();

            curButtonPanel.name = "TFRButton_" + tfrNotamItem.featureProperties.Number.ToString();

            curButtonPanel.GetComponent<TfrButton>().buttonPositionText.text = tfrNotamItem.featureProperties.Location;

            string descriptLocal = tfrNotamItem.featureProperties.Text;

            // Line breaks become spaces so the description stays on one line.
            descriptLocal = descriptLocal.Replace("\n", " ");
            descriptLocal = descriptLocal.Replace("\r", " ");

            // Texts within the limit are trimmed; longer texts are cut to exactly
            // tfrDescriptionLimit characters without trimming. Example: with a limit of 40, a
            // 120-character text keeps its first 40 characters.
            if (descriptLocal.Length <= tfrDescriptionLimit)
            {
                descriptLocal = descriptLocal.Trim();
            }
            else
            {
                descriptLocal = descriptLocal.Remove(tfrDescriptionLimit);
            }


            curButtonPanel.GetComponent<TfrButton>().buttonScheduleText.text = descriptLocal;
            // The details text has three lines: type | location | minimum ft TO maximum ft, then
            // start TO end, then the full text.
            curButtonPanel.GetComponent<TfrButton>().deets = tfrNotamItem.featureProperties.Type + " | " + tfrNotamItem.featureProperties.Location + " | " + tfrNotamItem.featureProperties.MinimumFl.ToString() + " ft TO " + tfrNotamItem.featureProperties.MaximumFl.ToString() + " ft\n" + tfrNotamItem.featureProperties.EffectiveStart.ToString() + " TO " + tfrNotamItem.featureProperties.EffectiveEnd.ToString() + "\n" + tfrNotamItem.featureProperties.Text;

            // The button receives the point LoadTfrs stored for this feature.
            curButtonPanel.GetComponent<TfrButton>().TFRCenterVector3 = tfrNotamItem.finalVector;
        }
        yield return true;
    }

    public IEnumerator LoadLaminarDataTfrs()
    {
        gameController.debugText.text = "DOWNLOADING TFR DATA [LaminarData]";

        // The key goes in the query string. Only the part before '?' is logged, so the key stays
        // out of the log.
        url = "https://api.laminardata.aero/v2/tfrs?" + KeyName + "=" + KeyValue;
        Debug.Log(url.Split('?')[0]);

        using (UnityWebRequest webRequest = UnityWebRequest.Get(url))
        {
            // The request timeout comes from the player settings.
            webRequest.timeout = dataController.GetPlayerTimeout();

            gameController.debugText.text = "DOWNLOADING TFR DATA [LaminarData]";

            var operation = webRequest.SendWebRequest();

            // Polls once per frame and shows progress (0..1) as a percentage, so 0.42 displays
            // 42%.
            while (!operation.isDone)
            {
                gameController.debugText.text = "DOWNLOADING TFR DATA [LaminarData] : " + (operation.progress * 100).ToString() + "%";
                yield return null;
            }

            // Only connection and protocol errors are reported; any other result is treated as
            // success and parsed.
            if (webRequest.result == UnityWebRequest.Result.ConnectionError ||
                webRequest.result == UnityWebRequest.Result.ProtocolError)
            {
                gameController.debugText.text = "DOWNLOADING TFR DATA [LaminarData] ERROR" + webRequest.result.ToString();
            }
            else
            {
                string downloadedText = webRequest.downloadHandler.text;

                // Replaces the collection that LoadTfrs iterates.
                tfrCollection = FeatureCollection.FromJson(downloadedText);

                gameController.debugText.text = "DOWNLOADING TFR DATA COMPLETE [LaminarData]";
                yield return true;
            }
        }
    }

    /// <summary>
    /// Orders items by TfrCode using string.CompareTo, which is culture-sensitive. Null items sort
    /// after all others, and equal codes compare as 0, so their order after List.Sort is not fixed.
    /// </summary>
    public class CompareTfrListCodeName : IComparer<TFRListItem>
    {
        public int Compare(TFRListItem x, TFRListItem y)
        {
            if (x == null)
            {
                if (y == null)
                {
                    return 0;
                }
                else
                {
                    return 1;
                }
            }
            else
            {
                if (y == null)
                {
                    return -1;
                }
            }

            int result = x.TfrCode.CompareTo(y.TfrCode);
            if (result != 0) return result;

            return 0;
        }
    }
}
