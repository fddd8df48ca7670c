/*
 * Searches a range of past days for one aircraft hex code and builds a list of buttons for the
 * days it flew. StartFlightHistoryProcessing reads the code. FlightHistoryDailyProcessing then
 * launches one daily-list download per day, moving the date picker with diaMin between days. Each
 * day whose list contains the code gets a button and a second download of that day's trace. The
 * trace CSV is rewritten as JSON and parsed, and its first and last points fill in the button's
 * times. Buttons are found again by the name icao plus MMddyy, and ClearFlightHistoryUI resets the
 * shared lists and counters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using Mapbox.Unity.Map;
using Newtonsoft.Json;
using SkyGlass.Extensions;
using System.Linq;
using TMPro;


public class FlightHistoryProcessing : MonoBehaviour
{
	public AdsbxDailyHexCodes.DailyHexCodes dailyHexCodes;
    public TMP_InputField hexCodeInput;
    public TMP_InputField daysBackInput;
    public TMP_Text countTextReadout;
    public System.DateTime historicalQueryStartTime;
    public System.DateTime historicalQueryEndTime;
    public System.TimeSpan queryTimeSpan;
    public TimeTravelMode timeTravelMode;
    public LoadAdsbxApisData loadAdsbxApis;
    public GameController.GameController gameController;
    public DataController.DataController dataController;
    public LoadAdsbxApisData loadAdsbxApisData;
    /// <summary>
    /// Number of days queried, with the picker's current date as the first. UpdateDaysBackInput
    /// sets it from the input field.
    /// </summary>
    public short daysBackToSearch;
    public string icaoSearchString;
    public string url;
    private GameController.GameController ApiGameController;
    /// <summary>
    /// One midnight value per matching day; SortFlightHistoryButtonList sorts it and uses it to
    /// reorder the buttons.
    /// </summary>
    public List<System.DateTime> dateTimesFound;
    public System.DateTime processedDate;
    public GameObject histEntryButtonPrefab;
    public GameObject histEntryButtonPrefabContainer;
    public List<AdsbXsTraceData.XsTraces> histTraceRawDataList;

    public short returnCount;
    /// <summary>
    /// Counts days whose daily-list request has finished; IsFinishedDailyProcessing compares it to
    /// daysBackToSearch.
    /// </summary>
    public int dailyProcessingProgress;
    void Start()
    {
		gameController = GameObject.FindObjectOfType<GameController.GameController>();
		dataController = GameObject.FindObjectOfType<DataController.DataController>();
	}

    public void StartFlightHistoryProcessing()
    {
        // Lowercased before it is compared with the daily list and used in button names.
        icaoSearchString = hexCodeInput.text.ToLower();
        StartCoroutine(FlightHistoryDailyProcessing());
    }

    public IEnumerator FlightHistoryDailyProcessing()
    {
        gameController.debugText.text = "[ PROCESSING FLIGHT HISTORY RANGE ] ";
        System.DateTime timeTrackingStartTime = System.DateTime.Now;
        System.TimeSpan timeSoFar = new System.TimeSpan(0, 0, 0);
        returnCount = 0;
        dailyProcessingProgress = 0;
        dateTimesFound = new List<System.DateTime>();
        histTraceRawDataList = new List<AdsbXsTraceData.XsTraces>();
        // The picker's current date is the first day searched.
        processedDate = timeTravelMode.datePickerControl.DateGlobal;
        for (var i = 0; i < daysBackToSearch; i++)
        {
            
            // StartCoroutine runs each download only up to its first yield and returns, so all
            // days are requested together. DateTime is a value type, so later picker moves don't
            // change the date this call received.
            StartCoroutine(LoadADSXbyDailyHexList(timeSoFar, processedDate));
            timeTravelMode.datePickerControl.diaMin();
            // diaMin moves the picker, and DateGlobal is reread as the next day to query.
            processedDate = timeTravelMode.datePickerControl.DateGlobal;
        }
        // Each day's download bumps dailyProcessingProgress once, whether it succeeds or fails, so
        // this wait ends when every day has answered. With daysBackToSearch at 0 or below it ends
        // at once.
        yield return new WaitUntil(IsFinishedDailyProcessing);
        // Every matching button exists by now, since ProcessDailyHexList creates it before its
        // first yield, but trace downloads for those days may still be running.
        SortFlightHistoryButtonList();
        var overallProcessingTime = System.DateTime.Now - timeTrackingStartTime + timeSoFar;
        gameController.debugText.text = "Flight History Range Processing COMPLETE in " + overallProcessingTime.TotalSeconds.ToString() + "/" + timeSoFar.TotalSeconds.ToString();
        countTextReadout.text = returnCount.ToString();
    }

    private bool IsFinishedDailyProcessing()
    {
        return dailyProcessingProgress >= daysBackToSearch;
    }

    public IEnumerator LoadADSXbyDailyHexList(System.TimeSpan timeSoFar, System.DateTime queryStartTime)
    {
        System.DateTime timeTrackingStartTime = System.DateTime.Now;
        // Zero-padded to yyyy-MM-dd, so month 3 and day 7 become 03 and 07.
        var dateProc = queryStartTime.Year.ToString("0000") + "-" + queryStartTime.Month.ToString("00") + "-" + queryStartTime.Day.ToString("00");

		url = "https://historical-api.adsbexchange.com/list-traces/?date=" + dateProc;


        using (UnityWebRequest webRequest = UnityWebRequest.Get(url))
        {
			webRequest.timeout = dataController.GetPlayerTimeout();
			webRequest.SetRequestHeader("api-auth", loadAdsbxApis.KeyValue);
            gameController.debugText.text = "DOWNLOADING DATA [Daily Hex List]";
			// Request and wait for the desired page.
			var asyncOperation = webRequest.SendWebRequest();
            // Polls once per frame to show progress, which runs from 0 to 1, so 0.5 shows as 50%.
            while (!asyncOperation.isDone)
            {
				gameController.debugText.text = "[ DOWNLOADING Daily Hex Codes ] : " + (asyncOperation.progress * 100.0f).ToString() + "%";

				yield return null;
            }

            // On either failure type the day is logged and gets no button, but it still counts
            // toward dailyProcessingProgress below.
            if (webRequest.result == UnityWebRequest.Result.ConnectionError || webRequest.result == UnityWebRequest.Result.ProtocolError)
            {
                gameController.debugText.text = "[ DOWNLOADING ERROR : " + webRequest.error + " ]";
                Debug.Log(webRequest.error + " : " + queryStartTime.ToString() + " : " + url);
            }
            else
            {
                var rawData = webRequest.downloadHandler.text;
                var currentProcessingTime = System.DateTime.Now - timeTrackingStartTime + timeSoFar;
                // The time part is dropped here, so button names and dateTimesFound hold midnight
                // values.
                StartCoroutine(ProcessDailyHexList(rawData, queryStartTime.Date, currentProcessingTime));
            }
            
        }
        dailyProcessingProgress += 1;
    }

    public IEnumerator ProcessDailyHexList(string result, System.DateTime processingDate, System.TimeSpan timeSoFar)
    {

        // Parses the whole day's list and looks for the searched code in its Traces; a day without
        // it adds nothing.
        if (AdsbxDailyHexCodes.DailyHexCodes.FromJson(result).Traces.Contains(icaoSearchString))
        {

			dateTimesFound.Add(processingDate);
			gameController.debugText.text = "Match found on " + icaoSearchString + " for date: " + processingDate.ToString("MMddyy");
            // The button is named icao plus MMddyy, the key SortFlightHistoryButtonList and
            // ProcessSingleTrace use to find it; e.g. code abc123 with month 3, day 7 and year
            // ending 24 gives abc123030724.
            var entryButton = Instantiate(histEntryButtonPrefab, histEntryButtonPrefabContainer.transform);
            entryButton.GetComponent<AcFlightHistoryEntry>().date_Text.text = processingDate.ToShortDateString();
            entryButton.tag = "flightHistoryButton";
            entryButton.name = icaoSearchString + processingDate.Date.ToString("MMddyy");
            entryButton.GetComponent<AcFlightHistoryEntry>().icao = icaoSearchString;
            returnCount += 1;
			// Requests the whole day's trace: start time 000000 and 86400 seconds, which is 24
			// hours.
			StartCoroutine(LoadTracesForFlightHistory(icaoSearchString, processingDate.Date, 86400f));

		}

        yield return true;
    }

    public void ClearFlightHistoryUI()
    {
        // Only objects tagged flightHistoryButton, as ProcessDailyHexList tags its buttons, are
        // removed.
        var historyButtons = GameObject.FindGameObjectsWithTag("flightHistoryButton");
		foreach (GameObject historyButton in historyButtons)
		{
			GameObjectExtensions.Destroy(historyButton);
		}
        dateTimesFound = new List<System.DateTime>();
        returnCount = 0;
		histTraceRawDataList = new List<AdsbXsTraceData.XsTraces>();
		dailyProcessingProgress = 0;
        // fechaHoy resets the date picker, and the drawn trace paths are cleared through the game
        // controller.
        timeTravelMode.datePickerControl.fechaHoy();
        StartCoroutine(gameController.ClearAllTracePaths());
    }

    public IEnumerator LoadTracesForFlightHistory(string IcaoHex, System.DateTime dateTime, float searchLength)
    {
        var dateTimeForURL = dateTime.ToString("yyyy-MM-dd");

        var xtime = "000000";

        url = "https://historical-api.adsbexchange.com/traces-hist-csv/?" +
                "date=" + dateTimeForURL +
                "&time=";
        // A searchLength of 86400f formats as 86400; TrimEnd drops trailing whitespace from the
        // code.
        url +=  xtime + "&" +
                "icao=" + IcaoHex.TrimEnd() +
                "&seconds=" + searchLength.ToString();

       
        gameController.debugText.text = "DOWNLOADING TRACES FOR ICAO: " + IcaoHex;
        using (UnityWebRequest webRequest = UnityWebRequest.Get(url))
        {
			webRequest.timeout = dataController.GetPlayerTimeout();
			webRequest.SetRequestHeader("api-auth", loadAdsbxApis.KeyValue);
            // Request and wait for the desired page.
            yield return webRequest.SendWebRequest();

            // Only network errors take this branch; any other response, including an HTTP error
            // status, goes on to the length check.
            if (webRequest.isNetworkError)
            {
                gameController.debugText.text = "DATA LOAD ERROR: " + webRequest.error;
                Debug.Log(": Error: " + webRequest.error);
            }
            else
            {

                string rawData = webRequest.downloadHandler.text;
                // Bodies under 64 characters are logged and skipped; 64 is also the least length
                // for which Substring(63) in ProcessXsTraceDataForFlightHistory leaves a
                // character.
                if (rawData != null && rawData.Length >= 64)
                {
                    ProcessXsTraceDataForFlightHistory(rawData);

                }
                else
                {
                    Debug.Log("NULL RETURN : " + url + " | " + rawData);
                }
			    yield return true;
			}

		}


	}

	public void ProcessXsTraceDataForFlightHistory(string webData)
	{
        System.DateTime timeTrackingStartTime = System.DateTime.Now;

		//Create JSON compatible string and 
		// remove first info output line from webReturn
		string firstLineRemoved = webData.Substring(63);
		string data_trace = "{\"XsTraceData\":[";
        //////add string of each line of epoch, lat, lon, alt, gs, track, flags, vs//////
		string[] dataSplit = firstLineRemoved.Split("\n"[0]);

        //////Only proceed if data track has data//////
        if (dataSplit.Length >= 2)
        {
			// Lines with eight or more fields are used; shorter ones, such as an empty piece after
			// a final newline, are skipped.
			foreach (string dataStringSplit in dataSplit)
			{
				string[] datapoint = dataStringSplit.Split(","[0]);
				if (datapoint.Length > 7)
				{

					// check for possible errors in data return which would made JSON unreadable
					// replace '"ground"' with 0
					if (datapoint[3] == "\"ground\"")
					{
						// Values go into the JSON unquoted, so the quoted word ground or a blank
						// field would make it invalid; both become 0.
						datapoint[3] = "0";
					}
					//Correct for blank string for alt/flags/vs
					if (datapoint[3] == "")
					{
						datapoint[3] = "0";
					}
					if (datapoint[4] == "")
					{
						datapoint[4] = "0";
					}
					if (datapoint[5] == "")
					{
						datapoint[5] = "0";
					}
					if (datapoint[6] == "")
					{
						datapoint[6] = "0";
					}
					// Splitting on \n alone leaves the \r of each \r\n ending on the last field,
					// so a blank last field is just \r; it becomes 0\r, which JSON reads as 0
					// followed by whitespace.
					if (datapoint[7] == "\r")
					{
						datapoint[7] = "0\r";
					}
					// Fields past the eighth are dropped.
					string data_trace_line = "{\"timestamp_epoch\":" +
							datapoint[0] + ",\"lat\":" +
							datapoint[1] + ",\"lon\":" +
							datapoint[2] + ",\"alt\":" +
							datapoint[3] + ",\"gs\":" +
							datapoint[4] + ",\"track\":" +
							datapoint[5] + ",\"flags\":" +
							datapoint[6] + ",\"vs\":" +
							datapoint[7] + "},";

					data_trace = data_trace + data_trace_line;
				}
			}
		
			// The last character appended is the comma after the final object, and the closing ]}
			// must not follow a comma.
			data_trace = data_trace.RemoveLast(1);
			data_trace = data_trace + "]}";
			try
			{
				// If parsing throws, the catch shows and logs the message with the raw web data,
				// and no button is updated.
				AdsbXsTraceData.XsTraces historicalTraceData = AdsbXsTraceData.XsTraces.FromJson(data_trace);
				
				histTraceRawDataList.Add(historicalTraceData);
                // The history button stores the built JSON, which its ShowTrace and HideMyTrace parse.
                StartCoroutine(ProcessSingleTrace(historicalTraceData, data_trace));
				
			}
			catch (System.Exception e)
			{
				gameController.debugText.text = ("Track FAILED | " + e.Message + " | " + webData);
				Debug.Log("Track FAILED | " + e.Message + " | " + webData);
			}
		}
        else
        {
			gameController.debugText.text = ("No Track Found | " + webData);
			Debug.Log("No Track Found | " + webData);
		}
        System.DateTime curTime = System.DateTime.Now;
        TimeSpan elapsedTime = curTime - timeTrackingStartTime;
    }

    /// <summary>
    /// Takes the first point as on time and the last as off time for the button's texts. The button
    /// is looked up by the off time's UTC date, so it matches the one named for the requested day
    /// when the trace ends on that day. E.g. on at 3600 and off at 9000 seconds differ by 5400,
    /// shown as 1h 30 m.
    /// </summary>
    public IEnumerator ProcessSingleTrace(AdsbXsTraceData.XsTraces trace, string jsonedData)
    {
        double tourOnEpoch = trace.XsTraceData[0].TimestampEpoch.Value;
		double tourOffEpoch = trace.XsTraceData[trace.XsTraceData.Length-1].TimestampEpoch.Value;
		var traceButt = GameObject.Find(icaoSearchString + ConvertToRealTimeFromEpoch(tourOffEpoch).ToString("MMddyy"));
		traceButt.GetComponent<AcFlightHistoryEntry>().timeOff_Text.text = ConvertToRealTimeFromEpoch(tourOffEpoch).ToShortTimeString();
        traceButt.GetComponent<AcFlightHistoryEntry>().timeOn_Text.text = ConvertToRealTimeFromEpoch(tourOnEpoch).ToShortTimeString();
        int differenceInSeconds = (int)(tourOffEpoch - tourOnEpoch);
        System.TimeSpan difference = new System.TimeSpan(0, 0, 0, differenceInSeconds);
        traceButt.GetComponent<AcFlightHistoryEntry>().flightTime_Text.text = difference.Hours.ToString() + "h " + difference.Minutes.ToString() + " m";
        traceButt.GetComponent<AcFlightHistoryEntry>().rawTraceData = jsonedData;
        yield return true;
    }

	public DateTime ConvertToRealTimeFromEpoch(double epochSeconds)
	{
		// Epoch seconds become a UTC DateTime, e.g. 3600 gives 01:00:00 UTC on the epoch day; the
		// button times show UTC, not local time.
		DateTime epocZero = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		return epocZero.AddSeconds(epochSeconds);
	}


    public void UpdateDaysBackInput()
    {
        // TryParse sets daysBackToSearch to 0 when the text isn't a whole number within the short
        // range, e.g. 40000 or an empty field.
        short.TryParse(daysBackInput.text, out daysBackToSearch); 
    }

    /// <summary>
    /// Sorts dateTimesFound newest first, then moves each matching button to the end of its parent
    /// in that order, so the buttons read newest to oldest. E.g. found days 5, 9, 7 sort to 9, 7,
    /// 5, and moving 9, then 7, then 5 to last leaves that sequence.
    /// </summary>
    public void SortFlightHistoryButtonList()
    {
		CompareFlightHistoryDate comparer = new CompareFlightHistoryDate();
		dateTimesFound.Sort(comparer);

		var historyButtons = GameObject.FindGameObjectsWithTag("flightHistoryButton");
        foreach (System.DateTime foundDate in dateTimesFound)
        {
            foreach (GameObject historyButton in historyButtons)
            {
                if (historyButton.name == icaoSearchString + foundDate.Date.ToString("MMddyy"))
                {
                    historyButton.transform.SetAsLastSibling();
                }
            }
        }
	}

    /// <summary>
    /// Compares calendar days in reverse: Compare(a, b) returns b's day compared with a's, so a
    /// later day sorts first, and two times on the same day count as equal.
    /// </summary>
    public class CompareFlightHistoryDate : IComparer<System.DateTime>
    {
        public int Compare(System.DateTime y, System.DateTime x)
        {
            // Consider swapping y and x for first-last ordering
            int dayCompare = x.Date.CompareTo(y.Date);
            if (dayCompare != 0)
            {
                // Different days, so that's good enough
                return dayCompare;
            }

            return 0;
        }
    }


}
