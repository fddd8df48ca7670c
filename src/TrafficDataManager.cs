/*
 * Turns aircraft records from three feeds into map markers. It starts the loader coroutines, and
 * the loaders' results come back through the Show methods. For each record a Show method either
 * moves the marker found by name in the scene or takes an object from the traffic pool and fills
 * its TrafficCube. Markers are found again only by GameObject name, so the name given at spawn
 * must equal the ID used at lookup. Show methods yield on every spawn and trace load, so a batch
 * runs over several frames. They share the spawnValue, spawnRot and spawnMoveVector fields as
 * scratch space, and the filters raise GameController counters that feed the status text.
 */
using System;
using System.Collections;
using System.Globalization;
using Mapbox.Utils;
using TMPro;
using UnityEngine;
using WPM;

/// <summary>
/// Every collaborator field is public, but Start replaces it with a FindObjectOfType result. Any
/// inspector assignment is therefore overwritten, and a field is null when the scene has no object
/// of that type.
/// </summary>
public class TrafficDataManager : MonoBehaviour
{
	/// <summary>
	/// FindObjectOfType returns the first active object of the type, or null. No method here checks
	/// for null, so each of these objects must exist before any load or display call runs.
	/// </summary>
	private void Start()
	{
		this.gameController = UnityEngine.Object.FindObjectOfType<GameController.GameController>();
		this.dataController = UnityEngine.Object.FindObjectOfType<DataController.DataController>();
		this.uIController = UnityEngine.Object.FindObjectOfType<UIController>();
		this.loadAdsbxApisData = UnityEngine.Object.FindObjectOfType<LoadAdsbxApisData>();
		this.loadRapidAdsbxData = UnityEngine.Object.FindObjectOfType<LoadRapidApiAdsbxData>();
		this.typeListManager = UnityEngine.Object.FindObjectOfType<TypeListManager>();
	}

	/// <summary>
	/// Sends the player's position, search distance and milFlag to the distance query of the rapid
	/// loader. The caller resumes only after that loader's coroutine has finished.
	/// </summary>
	public IEnumerator LoadTrafficMilTraffic()
	{
		// Latitude and longitude are passed as strings, written with the invariant culture's dot
		// decimal that the feed's URL takes.
		yield return base.StartCoroutine(this.loadRapidAdsbxData.LoadRapidApiByDistance(this.dataController.playerSettings.playerLat.ToString(CultureInfo.InvariantCulture), this.dataController.playerSettings.playerLon.ToString(CultureInfo.InvariantCulture), this.dataController.playerSettings.playerSearchDst, this.dataController.playerSettings.milFlag));
	}

	/// <summary>
	/// The historical flag and startQueryTime pass through unchanged to the distance query of the
	/// standard loader.
	/// </summary>
	public IEnumerator LoadStandardTraffic(bool historical, DateTime startQueryTime)
	{
		DateTime startTime = DateTime.Now;
		// timeSoFar is measured right after startTime is taken, so the elapsed time handed to the
		// loader is close to zero.
		TimeSpan timeSoFar = DateTime.Now - startTime;
		yield return base.StartCoroutine(this.loadAdsbxApisData.LoadADSXbyDistanceAsync(this.dataController.playerSettings.playerLat.ToString(CultureInfo.InvariantCulture), this.dataController.playerSettings.playerLon.ToString(CultureInfo.InvariantCulture), this.dataController.playerSettings.playerSearchDst, timeSoFar, historical, startQueryTime));
	}

	/// <summary>
	/// The callsign is lowercased before the search, so searches ignore letter case only if the
	/// loader's matching does too.
	/// </summary>
	public IEnumerator LoadRapidApiByCallGc(string callsign)
	{
		yield return base.StartCoroutine(this.loadRapidAdsbxData.LoadRapidApiBySearchType(callsign.ToLower(), "callsign", false));
	}

	/// <summary>
	/// Same as the callsign search, but the lowercased value is sent with the "icao" search kind.
	/// </summary>
	public IEnumerator LoadRapidApiByIcaoGc(string icao)
	{
		yield return base.StartCoroutine(this.loadRapidAdsbxData.LoadRapidApiBySearchType(icao.ToLower(), "icao", false));
	}

	/// <summary>
	/// calltype names the search kind and searchString the value, which is lowercased. Elapsed time
	/// starts at zero because no earlier step is timed.
	/// </summary>
	public IEnumerator LoadAdsbxByType(string calltype, string searchString)
	{
		TimeSpan timeSoFar = TimeSpan.Zero;
		yield return base.StartCoroutine(this.loadAdsbxApisData.LoadADSXbySearchType(searchString.ToLower(), calltype, timeSoFar, false));
	}

	/// <summary>
	/// This starts the search and returns at once without waiting. It does the same as
	/// SearchXsApiByCallSign and reads the text of the given TextMeshPro label.
	/// </summary>
	public void SearchByCallSign(TextMeshProUGUI call)
	{
		base.StartCoroutine(this.loadRapidAdsbxData.LoadRapidApiBySearchType(call.text.ToString().ToLower(), "callsign", false));
	}

	/// <summary>
	/// Unlike the callsign searches, the squawk text is passed as typed, without lowercasing.
	/// </summary>
	public void SearchXsApibySquak(TextMeshProUGUI sqk)
	{
		base.StartCoroutine(this.loadRapidAdsbxData.LoadRapidApiBySqk(sqk.text.ToString()));
	}

	public void SearchXsApiByCallSign(TextMeshProUGUI call)
	{
		base.StartCoroutine(this.loadRapidAdsbxData.LoadRapidApiBySearchType(call.text.ToString().ToLower(), "callsign", false));
	}

	/// <summary>
	/// Handles a batch from the rapid feed. Records missing an icao or a position are logged and
	/// skipped. Records with an empty position, altitude or rate are dropped without a log. Each
	/// other record moves its existing marker or spawns a new one. trafficCountActual rises by one
	/// for each record placed, and masterStartTime only reaches the completion report.
	/// </summary>
	public IEnumerator ShowRapidApiTraffic(ac[] adsxData, TimeSpan timeSoFar, DateTime masterStartTime)
	{
		DateTime startTime = DateTime.Now;
		for (int t = 0; t < adsxData.Length; t++)
		{
			// Progress is reported with the index before the record is processed, so the bar
			// reaches Length - 1 of Length on the last record.
			this.gameController.UpdateLoadingProgressBar(t, adsxData.Length);
			// An empty string passes this null check and is caught by the empty-text check below.
			// A null alt passes both checks, which is why the spawn path tests alt for null again.
			if (adsxData[t].icao != null && adsxData[t].lat != null && adsxData[t].lon != null)
			{
				// The icao is lowercased in the array itself. Marker names, trace marks, trace
				// loads and the emergency list therefore all see the lowercase form.
				adsxData[t].icao = adsxData[t].icao.ToString().ToLower();
				if (string.Empty != adsxData[t].lat.ToString() && string.Empty != adsxData[t].lon.ToString() && string.Empty != adsxData[t].alt && string.Empty != adsxData[t].vsi)
				{
					GameObject existingTraffic;
					string aircraftID;
					// A record whose icao is empty or "0" is looked up under a bracketed name
					// built from icao and reg. For example, icao "0" with reg "AB1" is looked up
					// as "[0-AB1]", while aircraftID keeps the bare icao.
					if (string.Empty != adsxData[t].icao.ToString() && "0" != adsxData[t].icao.ToString())
					{
						// TrimEnd with no arguments removes trailing white space. Lookup and
						// spawn must trim the same way or the marker is not found again.
						existingTraffic = GameObject.Find(adsxData[t].icao.ToString().TrimEnd());
						aircraftID = adsxData[t].icao.ToString().TrimEnd();
					}
					else
					{
						existingTraffic = GameObject.Find("[" + adsxData[t].icao.ToString() + "-" + adsxData[t].reg.ToString() + "]");
						aircraftID = adsxData[t].icao.ToString();
					}
					float lon;
					// A failed TryParse leaves 0, so an unreadable position or altitude places the
					// aircraft at 0. The feed writes a dot decimal, so the position is read in the
					// invariant culture.
					float.TryParse(adsxData[t].lon, NumberStyles.Float, CultureInfo.InvariantCulture, out lon);
					float lat;
					float.TryParse(adsxData[t].lat, NumberStyles.Float, CultureInfo.InvariantCulture, out lat);
					// Altitude, position time and vertical rate are parsed with the current
					// culture, unlike lat and lon. A failed parse leaves 0.
					double altitude;
					double.TryParse(adsxData[t].alt, out altitude);
					float positionTime;
					// positionTime is used only by the contact-time call on the spawn path.
					float.TryParse(adsxData[t].postime, out positionTime);
					float verticalRate;
					float.TryParse(adsxData[t].vsi, out verticalRate);
					// A marker found by name is moved and refreshed in place, so each icao keeps
					// one marker across batches.
					if (existingTraffic != null)
					{
						this.gameController.debugText.text = "[ PROCESSING RETURNS [+] " + t.ToString() + " of " + adsxData.Length.ToString() + " ]";
						// GetComponentInChildren checks the object itself first, so this returns
						// existingTraffic's own Transform. The position assignment after the move
						// therefore keeps the position that the translation produced.
						Transform markerTransform = existingTraffic.GetComponentInChildren<Transform>();
						if (this.gameController.isRoundMap)
						{
							// The sphere height is the parsed altitude divided by ConvertM2F and
							// then scaled by relativeAltitudeMasterFactor. SpawnRoundMapTraffic
							// uses the same formula, so moved and new markers sit at the same
							// height.
							Vector3 spherePoint = Conversion.GetSpherePointFromLatLon(lat, lon, altitude / this.gameController.ConvertM2F * this.dataController.playerSettings.relativeAltitudeMasterFactor);
							// As on the flat map, the current position is subtracted so the marker ends
							// at the sphere point.
							Vector3 translation = spherePoint - existingTraffic.transform.position;
							existingTraffic.transform.Translate(translation, Space.World);
						}
						else
						{
							Vector2d worldPosition = this.gameController.GetWorldPositionsFromData(lat, lon);
							Vector3 translation;
							// The map's 2D y becomes Unity's z, the depth axis, and height comes
							// from altitude through GetWorldAltitudeFromData.
							translation.z = (float)worldPosition.y;
							translation.x = (float)worldPosition.x;
							translation.y = (float)this.gameController.GetWorldAltitudeFromData(altitude);
							// Subtracting the current position turns the target into an offset. A
							// marker at (10,5,3) with a target of (12,5,7) gets the offset (2,0,4)
							// and ends exactly on the target.
							translation.x = translation.x - existingTraffic.transform.position.x;
							translation.y = translation.y - existingTraffic.transform.position.y;
							translation.z = translation.z - existingTraffic.transform.position.z;
							existingTraffic.transform.Translate(translation, Space.World);
						}
						float track;
						float.TryParse(adsxData[t].trak, out track);
						// The vertical rate, scaled by 0.01, becomes the z angle and the track
						// becomes the yaw. A vsi of "-800" with trak "90" gives Euler(0, 90, -8).
						float pitch = verticalRate * 0.01f;
						Quaternion rotation = Quaternion.Euler(0f, track, pitch);
						existingTraffic.transform.position = markerTransform.position;
						existingTraffic.transform.rotation = rotation;
						// Refreshes the cube's stored values and label texts from this record. The
						// call returns the same object, so its result is not needed here.
						this.UpdateTrafficCubeRapidDetails(existingTraffic, adsxData[t], adsxData[t].icao);
						this.gameController.trafficCountActual++;
						// Only aircraft marked for tracing reload their trace on each batch. The
						// loop waits for that load before it goes on to the next record.
						if (this.gameController.IsTrafficCubeMarkedForTrace(adsxData[t].icao))
						{
							yield return base.StartCoroutine(this.loadAdsbxApisData.LoadTraces(adsxData[t].icao, DateTime.UtcNow, this.gameController.traceHistorySearchInSecs));
						}
					}
					else
					{
						// These two calls run only for aircraft that have no marker yet, and this
						// method does not use what they compute.
						this.gameController.DistanceFromTarget(lat, lon, this.dataController.playerSettings.playerLat, this.dataController.playerSettings.playerLon, 'N');
						this.gameController.TimeSinceContactFloat(positionTime);
						// On the round map, SpawnRoundMapTraffic computes its own sphere position
						// from the record. Only the flat map fills spawnValue here.
						if (this.gameController.isRoundMap)
						{
							yield return base.StartCoroutine(this.SpawnRoundMapTraffic(adsxData[t]));
						}
						else
						{
							Vector2d worldPosition = this.gameController.GetWorldPositionsFromData(lat, lon);
							this.spawnValue.z = (float)worldPosition.y;
							this.spawnValue.x = (float)worldPosition.x;
							// A null alt got past the earlier checks, because null is not equal to
							// "", so height falls back to 0 here.
							if (adsxData[t].alt != null)
							{
								this.spawnValue.y = (float)this.gameController.GetWorldAltitudeFromData(altitude);
							}
							else
							{
								this.spawnValue.y = 0f;
							}
							float pitch = verticalRate * 0.01f;
							// TryParse writes straight into the shared spawnRot field, which is 0
							// when trak cannot be read.
							float.TryParse(adsxData[t].trak, out this.spawnRot);
							Quaternion rotation = Quaternion.Euler(0f, this.spawnRot, pitch);
							this.gameController.debugText.text = "[ PROCESSING RETURNS [#] " + t.ToString() + " of " + adsxData.Length.ToString() + " ]";
							this.gameController.UpdateLoadingProgressBar(t, adsxData.Length);
							yield return base.StartCoroutine(this.SpawnRapidApiTraffic(this.spawnValue, rotation, aircraftID, t, adsxData[t]));
						}
						this.gameController.trafficCountActual++;
						// With showShortTracesOnAllAc set, every newly spawned aircraft loads a
						// short trace. A moved aircraft loads one only when it is marked.
						if (this.dataController.playerSettings.showShortTracesOnAllAc)
						{
							yield return base.StartCoroutine(this.loadAdsbxApisData.LoadTraces(adsxData[t].icao, DateTime.UtcNow, this.gameController.traceHistorySearchInSecs));
						}
					}
					// This block runs inside the loop once per accepted record, so the tracking
					// text and the timing report update as the batch progresses.
					this.gameController.trafficCountFromData = adsxData.Length;
					this.gameController.trafficCountDisplayText.text = "TRACKING : " + this.gameController.trafficCountActual.ToString();
					if (this.gameController.trafficCountFromData == 0)
					{
						this.gameController.debugText.text = "[ NO DATA RETURNED ]";
					}
					else
					{
						// The reported total adds this method's own running time to the time spent
						// before it. For example, 2 s before plus 1.5 s so far gives 3.5 s.
						TimeSpan timeSinceStart = DateTime.Now - startTime;
						TimeSpan totalTimeSoFar = timeSoFar + timeSinceStart;
						this.gameController.DebugTextTimeComplettionReporting(totalTimeSoFar, timeSoFar, masterStartTime);
					}
				}
			}
			else
			{
				Debug.Log("NOT PROCESSED: " + adsxData[t].icao);
			}
		}
		// Unity treats a yielded bool like null, so the coroutine ends one frame after the last
		// record.
		yield return true;
	}

	/// <summary>
	/// Handles a batch from the first API version. It records emergencies, applies the display
	/// filter, fills placeholders for missing fields, and then moves or spawns each marker. After
	/// the loop it writes a summary that splits the shown aircraft into military, masked and
	/// special counts.
	/// </summary>
	public IEnumerator ShowADSXsApiTraffic(AdsbExchangeApi.Aircraft[] adsxData, TimeSpan timeSoFar)
	{
		DateTime startTime = DateTime.Now;
		bool isEmergency = false;
		for (int i = 0; i < adsxData.Length; i++)
		{
			this.gameController.UpdateLoadingProgressBar(i, adsxData.Length);
			// IsAnEmergencySquakV1 raises the emergency counters and IsToBeDisplayedV1 the
			// category counters. IsToBeDisplayedV1 checks for an emergency too, so it runs only
			// for an aircraft that is not one, and each counter rises once per aircraft per batch.
			isEmergency = this.IsAnEmergencySquakV1(adsxData[i]);
			bool toBeDisplayed = isEmergency || this.IsToBeDisplayedV1(adsxData[i]);
			if (toBeDisplayed || isEmergency)
			{
				if (isEmergency)
				{
					// The Contains check keeps each Hex at most once in emerAcList, across batches
					// as well as within one.
					if (!this.dataController.emerAcList.Contains(adsxData[i].Hex))
					{
						this.dataController.emerAcList.Add(adsxData[i].Hex);
					}
				}
				// A record without Lat or Lon is skipped with no log line and no count. It still
				// counts in trafficCountFromData, because that is the length of the array.
				if (adsxData[i].Lat != null)
				{
					if (adsxData[i].Lon != null)
					{
						if (adsxData[i].Lat.ToString() != "")
						{
							if (adsxData[i].Lat.ToString() != "")
							{
								// The placeholders are written into the record itself, so the
								// spawn and update code and the stored JSON see "[ NA ]" instead
								// of null. The filter has already run, so the zero DbFlags default
								// does not change whether the aircraft is shown.
								if (adsxData[i].T == null)
								{
									adsxData[i].T = "[ NA ]";
								}
								if (adsxData[i].Flight == null)
								{
									adsxData[i].Flight = "[ NA ]";
								}
								if (adsxData[i].R == null)
								{
									adsxData[i].R = "[ NA ]";
								}
								if (adsxData[i].DbFlags == null)
								{
									adsxData[i].DbFlags = 0L;
								}
								if (adsxData[i].Hex == null)
								{
									adsxData[i].Hex = "[ NA ]";
								}
								GameObject existingTraffic;
								string aircraftID;
								// The spawn names the marker by the trimmed Hex, so it is looked up
								// that way whatever the Flight. After the defaults above, Flight is
								// never null, so only "" or "0" keeps the untrimmed Hex as the ID.
								if (string.Empty != adsxData[i].Flight.ToString() && "0" != adsxData[i].Flight.ToString())
								{
									existingTraffic = GameObject.Find(adsxData[i].Hex.ToString().TrimEnd());
									aircraftID = adsxData[i].Hex.ToString().TrimEnd();
								}
								else
								{
									existingTraffic = GameObject.Find(adsxData[i].Hex.ToString().TrimEnd());
									aircraftID = adsxData[i].Hex.ToString();
								}
								// A found marker keeps its object and TrafficCube. Only the
								// transform, the refresh flags, the sprite and the detail fields
								// change.
								if (existingTraffic != null)
								{
									this.gameController.debugText.text = "[ PROCESSING RETURNS [+] " + i.ToString() + " of " + adsxData.Length.ToString() + " ]";
									Transform markerTransform = existingTraffic.GetComponentInChildren<Transform>();
									Vector2d worldPosition = this.gameController.GetWorldPositionsFromData(adsxData[i].Lat.Value, adsxData[i].Lon.Value);
									Vector3 translation;
									translation.z = (float)worldPosition.y;
									translation.x = (float)worldPosition.x;
									// AltitudeCheck gives a world height. A barometric altitude
									// that is negative or "Ground" falls back to the geometric
									// altitude.
									translation.y = this.AltitudeCheck(adsxData[i]);
									float track;
									if (adsxData[i].Track.HasValue)
									{
										track = (float)adsxData[i].Track.Value;
									}
									else
									{
										track = 0f;
									}
									translation.x = translation.x - existingTraffic.transform.position.x;
									translation.y = translation.y - existingTraffic.transform.position.y;
									translation.z = translation.z - existingTraffic.transform.position.z;
									float pitch;
									if (adsxData[i].GeomRate.HasValue)
									{
										// The geometric rate, scaled by 0.01, becomes the z angle.
										// A rate of 2000 gives 20 degrees, and a missing rate
										// gives a level marker.
										pitch = adsxData[i].GeomRate.Value * 0.01f;
									}
									else
									{
										pitch = 0f;
									}
									Quaternion rotation = Quaternion.Euler(0f, track, pitch);
									existingTraffic.transform.Translate(translation, Space.World);
									// markerTransform is the object's own Transform, so this line
									// leaves the translated position unchanged.
									existingTraffic.transform.position = markerTransform.position;
									existingTraffic.transform.rotation = rotation;
									// These flags are raised so that the cube's own update code
									// redraws its colour and icon. The sprite is swapped at once.
									existingTraffic.GetComponent<TrafficCube>().colorNeedsUpdating = true;
									existingTraffic.GetComponent<TrafficCube>().iconNeedsUpdating = true;
									existingTraffic.GetComponent<AcTypeSpriteSwap>().UpdateSprite();
									if (this.gameController.IsTrafficCubeMarkedForTrace(adsxData[i].Hex))
									{
										// The trace mark is set on the cube before its trace
										// loads. A new spawn always starts with the mark cleared.
										existingTraffic.GetComponent<TrafficCube>().isTraceHistoryMarked = true;
										yield return base.StartCoroutine(this.loadAdsbxApisData.LoadTraces(adsxData[i].Hex, DateTime.UtcNow, this.gameController.traceHistorySearchInSecs));
									}
									// The ID stored on the cube at spawn is passed back, so a
									// moved marker keeps its original targetID rather than the
									// aircraftID worked out above.
									this.UpdateTrafficCubeAdsxDetails(existingTraffic, adsxData[i], existingTraffic.GetComponent<TrafficCube>().targetID);
									this.gameController.trafficCountActual++;
								}
								else
								{
									// On this path an empty or "0" Flight leaves aircraftID
									// untrimmed. That value becomes targetID, while the object's
									// name is always the trimmed Hex.
									Vector2d worldPosition = this.gameController.GetWorldPositionsFromData(adsxData[i].Lat.Value, adsxData[i].Lon.Value);
									this.spawnValue.z = (float)worldPosition.y;
									this.spawnValue.x = (float)worldPosition.x;
									this.spawnValue.y = this.AltitudeCheck(adsxData[i]);
									float pitch;
									if (adsxData[i].GeomRate.HasValue)
									{
										pitch = adsxData[i].GeomRate.Value * 0.01f;
									}
									else
									{
										pitch = 0f;
									}
									if (adsxData[i].Track.HasValue)
									{
										this.spawnRot = (float)adsxData[i].Track.Value;
									}
									else
									{
										this.spawnRot = 0f;
									}
									Quaternion rotation = Quaternion.Euler(0f, this.spawnRot, pitch);
									this.gameController.debugText.text = "[ PROCESSING RETURNS [#] " + i.ToString() + " of " + adsxData.Length.ToString() + " ]";
									this.gameController.UpdateLoadingProgressBar(i, adsxData.Length);
									// The loop waits for the spawn coroutine to finish and only
									// then counts the aircraft.
									yield return base.StartCoroutine(this.SpawnADSXsApiTraffic(this.spawnValue, rotation, aircraftID, i, adsxData[i]));
									this.gameController.trafficCountActual++;
								}
							}
						}
					}
				}
			}
		}
		// The summary compares the total count of records with the count placed. For example,
		// "Total AC Loaded 120 : 85 Showing [ Mil: 3 | Msk: 1 | Spc: 2 ]", where Spc shows
		// interestCount. The counters come from the filter calls.
		this.gameController.trafficCountFromData = adsxData.Length;
		this.gameController.trafficCountDisplayText.text = "Total AC Loaded " + this.gameController.trafficCountFromData.ToString() + " : " + this.gameController.trafficCountActual.ToString() + " Showing [ Mil: " + this.gameController.milCount.ToString() + " | Msk: " + this.gameController.maskedCount.ToString() + " | Spc: " + this.gameController.interestCount.ToString() + " ]";
		// An empty array reports no data and skips the timing report.
		if (this.gameController.trafficCountFromData == 0)
		{
			this.gameController.debugText.text = "[ NO DATA RETURNED ]";
		}
		else
		{
			TimeSpan timeSinceStart = DateTime.Now - startTime;
			TimeSpan totalTimeSoFar = timeSoFar + timeSinceStart;
			// This version passes its own start time as the master start, while the V2 method
			// takes the master start from its caller.
			this.gameController.DebugTextTimeComplettionReporting(totalTimeSoFar, timeSoFar, startTime);
		}
	}

	/// <summary>
	/// Handles a batch from the second API version. It falls back to the RrLat and RrLon position
	/// when no direct position is given. A found marker is placed by setting its transform directly
	/// and keeps the detail values from its spawn. A new one gets all its fields through
	/// UpdateTrafficCubeAdsxV2Details.
	/// </summary>
	public IEnumerator ShowADSXsApiV2Traffic(AdsbXsApiV2Data.Ac[] adsxData, TimeSpan timeSoFar, DateTime masterStartTime)
	{
		DateTime startTime = DateTime.Now;
		for (int i = 0; i < adsxData.Length; i++)
		{
			this.gameController.UpdateLoadingProgressBar(i, adsxData.Length);
			// IsAnEmergencySquakV2 counts an emergency only for squawk 7700, 7600 or 7500. Other
			// emergency values are treated as false. IsToBeDisplayedV2 would check it again, so it
			// runs only when there is no emergency.
			bool isEmergency = this.IsAnEmergencySquakV2(adsxData[i]);
			bool toBeDisplayed = isEmergency || this.IsToBeDisplayedV2(adsxData[i]);
			if (toBeDisplayed || isEmergency)
			{
				if (isEmergency)
				{
					if (!this.dataController.emerAcList.Contains(adsxData[i].Hex))
					{
						this.dataController.emerAcList.Add(adsxData[i].Hex);
					}
				}
				// The fallback is written into the record, so the spawn code and the stored JSON
				// see the filled-in position.
				if (adsxData[i].Lat == null && adsxData[i].RrLat != null)
				{
					adsxData[i].Lat = adsxData[i].RrLat;
				}
				if (adsxData[i].Lon == null && adsxData[i].RrLon != null)
				{
					adsxData[i].Lon = adsxData[i].RrLon;
				}
				// ToString on a nullable with no value returns "", so this drops any record that
				// still has no Lat or Lon after the fallback, and it does so without a log line.
				if (adsxData[i].Lat.ToString() != "" && adsxData[i].Lon.ToString() != "")
				{
					// The lookup and the ID both use the trimmed Hex, and the V2 spawn names the
					// object the same way, so a spawned aircraft is found again on the next batch.
					GameObject existingTraffic = GameObject.Find(adsxData[i].Hex.TrimEnd());
					string aircraftID = adsxData[i].Hex.TrimEnd();
					if (existingTraffic != null)
					{
						this.gameController.debugText.text = "[ PROCESSING RETURNS [Moving] " + i.ToString() + " of " + adsxData.Length.ToString() + " ]";
						Vector2d worldPosition = this.gameController.GetWorldPositionsFromData(adsxData[i].Lat.Value, adsxData[i].Lon.Value);
						Vector3 targetPosition;
						targetPosition.z = (float)worldPosition.y;
						targetPosition.x = (float)worldPosition.x;
						targetPosition.y = this.AltitudeCheckV2(adsxData[i]);
						float track;
						if (adsxData[i].Track.HasValue)
						{
							track = (float)adsxData[i].Track.Value;
						}
						else
						{
							track = 0f;
						}
						// A missing rate is set to 0 in the record itself, so pitch and the later
						// code see a level aircraft.
						if (adsxData[i].GeomRate == null)
						{
							adsxData[i].GeomRate = 0L;
						}
						float pitch = adsxData[i].GeomRate.Value * 0.01f;
						Quaternion rotation = Quaternion.Euler(0f, track, pitch);
						// Unlike the V1 and rapid paths, the marker is placed by direct
						// assignment, so no offset from its current position is needed.
						existingTraffic.transform.rotation = rotation;
						existingTraffic.transform.position = targetPosition;
						existingTraffic.GetComponent<TrafficCube>().colorNeedsUpdating = true;
						existingTraffic.GetComponent<TrafficCube>().iconNeedsUpdating = true;
						existingTraffic.GetComponent<AcTypeSpriteSwap>().UpdateSprite();
						if (this.gameController.IsTrafficCubeMarkedForTrace(adsxData[i].Hex))
						{
							existingTraffic.GetComponent<TrafficCube>().isTraceHistoryMarked = true;
							yield return base.StartCoroutine(this.loadAdsbxApisData.LoadTraces(adsxData[i].Hex, DateTime.UtcNow, this.gameController.traceHistorySearchInSecs));
						}
						this.gameController.trafficCountActual++;
					}
					else
					{
						Vector2d worldPosition = this.gameController.GetWorldPositionsFromData(adsxData[i].Lat.Value, adsxData[i].Lon.Value);
						this.spawnValue.z = (float)worldPosition.y;
						this.spawnValue.x = (float)worldPosition.x;
						this.spawnValue.y = this.AltitudeCheckV2(adsxData[i]);
						if (adsxData[i].GeomRate == null)
						{
							adsxData[i].GeomRate = 0L;
						}
						float pitch = adsxData[i].GeomRate.Value * 0.01f;
						if (adsxData[i].Track.HasValue)
						{
							this.spawnRot = (float)adsxData[i].Track.Value;
						}
						else
						{
							this.spawnRot = 0f;
						}
						Quaternion rotation = Quaternion.Euler(0f, this.spawnRot, pitch);
						this.gameController.debugText.text = "[ PROCESSING RETURNS [Spawning] " + i.ToString() + " of " + adsxData.Length.ToString() + " ]";
						this.gameController.UpdateLoadingProgressBar(i, adsxData.Length);
						// This version counts the aircraft before it spawns and the V1 version
						// counts after. Either way, each placed aircraft is counted once.
						this.gameController.trafficCountActual++;
						yield return base.StartCoroutine(this.SpawnADSXsApiV2Traffic(this.spawnValue, rotation, aircraftID, i, adsxData[i]));
					}
				}
			}
			else
			{
				// Only filtered-out records are logged here. Records dropped for lack of a
				// position are skipped silently.
				Debug.Log("NOT PROCESSED v2: " + adsxData[i].Hex);
			}
		}
		// The status shows the record count and the placed count, for example "TRACKING 120 : 85
		// Showing".
		this.gameController.trafficCountFromData = adsxData.Length;
		this.gameController.trafficCountDisplayText.text = "TRACKING " + this.gameController.trafficCountFromData.ToString() + " : " + this.gameController.trafficCountActual.ToString() + " Showing";
		if (this.gameController.trafficCountFromData == 0)
		{
			this.gameController.debugText.text = "[ NO DATA RETURNED ]";
			yield return false;
		}
		else
		{
			TimeSpan batchTime = DateTime.Now - startTime;
			// TimeSpan is a value type, so this adds the batch time only to the local copy, and
			// the caller's elapsed time stays unchanged.
			timeSoFar += batchTime;
			// The report uses the time since masterStartTime as the total. For example, a master
			// start 10 s ago, 4 s before this batch and a 3 s batch give a total of 10 s and a
			// prior time of 7 s.
			TimeSpan timeSinceStart = DateTime.Now - masterStartTime;
			this.gameController.DebugTextTimeComplettionReporting(timeSinceStart, timeSoFar, masterStartTime);
			yield return true;
		}
	}

	/// <summary>
	/// Builds a new marker from a rapid-feed record. It takes a pooled object, places it, names it
	/// by the trimmed ID, copies the parsed values and texts into its TrafficCube, picks its
	/// material, resets its label state and records the emergency state. The coroutine does no
	/// waiting of its own before it ends.
	/// </summary>
	private IEnumerator SpawnRapidApiTraffic(Vector3 spawnPosition, Quaternion spawnRotation, string aircraftID, int targetIndex, ac data)
	{
		GameObject clone = this.gameController.trafficPool.GetObject();
		clone.transform.position = spawnPosition;
		clone.transform.rotation = spawnRotation;
		// The JSON is taken before the type placeholder is filled in further down, so acDataString
		// keeps the type as the feed sent it.
		clone.GetComponent<TrafficCube>().acDataString = JsonUtility.ToJson(data);
		// The name must equal the trimmed ID, because every later batch finds this marker with
		// GameObject.Find on that value.
		clone.name = aircraftID.TrimEnd();
		clone.GetComponent<TrafficCube>().targetID = aircraftID.TrimEnd();
		clone.GetComponent<TrafficCube>().targetIndex = targetIndex;
		clone.GetComponent<TrafficCube>().acDataString = JsonUtility.ToJson(data);
		// Each numeric field falls back to 0 when it is null, and a failed TryParse also leaves 0,
		// so an unreadable value shows as 0 in the labels.
		float verticalRate;
		if (data.vsi != null)
		{
			float.TryParse(data.vsi, out verticalRate);
		}
		else
		{
			verticalRate = 0f;
		}
		float speed;
		if (data.spd != null)
		{
			float.TryParse(data.spd, out speed);
		}
		else
		{
			speed = 0f;
		}
		float altitude;
		if (data.alt != null)
		{
			float.TryParse(data.alt, out altitude);
		}
		else
		{
			altitude = 0f;
		}
		float track;
		if (data.trak != null)
		{
			float.TryParse(data.trak, out track);
		}
		else
		{
			track = 0f;
		}
		// For this feed db_flags comes from the player's milFlag setting, not from the record: "1"
		// when it is set and "0" otherwise.
		if (this.dataController.playerSettings.milFlag)
		{
			clone.GetComponent<TrafficCube>().db_flags = "1";
		}
		else
		{
			clone.GetComponent<TrafficCube>().db_flags = "0";
		}
		float.TryParse(data.spd, out clone.GetComponent<TrafficCube>().aircraftSpeed);
		clone.GetComponent<TrafficCube>().speedTxt.text = data.spd;
		clone.GetComponent<TrafficCube>().verticalSpeed = verticalRate;
		clone.GetComponent<TrafficCube>().altCngTxt.text = verticalRate.ToString();
		clone.GetComponent<TrafficCube>().geo_altitude = altitude;
		clone.GetComponent<TrafficCube>().baro_altitude = altitude;
		clone.GetComponent<TrafficCube>().altNumTxt.text = altitude.ToString() + "'";
		clone.GetComponent<TrafficCube>().track = track;
		clone.GetComponent<TrafficCube>().headingTxt.text = track.ToString() + "°";
		clone.GetComponent<TrafficCube>().icaoCode = data.icao;
		clone.GetComponent<TrafficCube>().icaoTxt.text = data.icao;
		if (data.type == null || data.type.Trim() == "")
		{
			data.type = "[ NA ]";
		}
		clone.GetComponent<TrafficCube>().aircraftTypeCode = data.type;
		clone.GetComponent<TrafficCube>().typeText.text = data.type;
		clone.GetComponent<TrafficCube>().registration = data.reg;
		clone.GetComponent<TrafficCube>().registrationText.text = data.reg + "|" + data.cou;
		clone.GetComponent<TrafficCube>().country = data.cou;
		clone.GetComponent<TrafficCube>().milFlag = this.dataController.playerSettings.milFlag;
		clone.GetComponent<TrafficCube>().squakCode = data.sqk;
		clone.GetComponent<TrafficCube>().squakText.text = data.sqk;
		// A blank or missing callsign is shown as the bracketed icao, for example "[a1b2c3]".
		if (data.call != null && data.call.Trim() != "")
		{
			clone.GetComponent<TrafficCube>().callsignText.text = data.call;
			clone.GetComponent<TrafficCube>().callsign = data.call;
		}
		else
		{
			clone.GetComponent<TrafficCube>().callsignText.text = "[" + data.icao + "]";
			clone.GetComponent<TrafficCube>().callsign = "[" + data.icao + "]";
		}
		float.TryParse(data.lat, NumberStyles.Float, CultureInfo.InvariantCulture, out clone.GetComponent<TrafficCube>().currentLat);
		float.TryParse(data.lon, NumberStyles.Float, CultureInfo.InvariantCulture, out clone.GetComponent<TrafficCube>().currentLon);
		int.TryParse(data.postime, out clone.GetComponent<TrafficCube>().last_contact);
		if (this.dataController.playerSettings.acLabelsGlobalState)
		{
			clone.GetComponentInChildren<TrafficCube>().acDeetsPanel.SetActive(true);
		}
		else
		{
			clone.GetComponentInChildren<TrafficCube>().acDeetsPanel.SetActive(false);
		}
		// The label checker is started on this manager, not on the marker, so it stops if this
		// component is disabled or destroyed.
		base.StartCoroutine(clone.GetComponent<TrafficCubeLabelsUpdater>().CheckforLabelsChanges());
		if (clone.GetComponent<TrafficMover>() != null)
		{
			// The movement vector is the vertical rate and speed scaled by the mover's factors. It
			// is a shared field, so it holds the values of the last spawned aircraft.
			this.spawnMoveVector.y = verticalRate * clone.GetComponent<TrafficMover>().verticalSpeedFactor;
			this.spawnMoveVector.x = speed * clone.GetComponent<TrafficMover>().forwardSpeedFactor;
		}
		else
		{
			this.spawnMoveVector.y = verticalRate * clone.GetComponent<TrafficMover>().verticalSpeedFactor;
			this.spawnMoveVector.x = speed * clone.GetComponent<TrafficMover>().forwardSpeedFactor;
		}
		// The special material is assigned after the on-ground one, so an aircraft that is both on
		// the ground and of interest shows the special material.
		if (data.gnd == 1L)
		{
			clone.GetComponentInChildren<MeshRenderer>().material = this.gameController.onGroundMat;
		}
		if (data.interested != 0L)
		{
			clone.GetComponentInChildren<MeshRenderer>().material = this.gameController.specialMat;
		}
		// The label states are cleared on every spawn so that values already on the object, if
		// any, do not carry over to this aircraft.
		clone.GetComponent<TrafficCubeLabelsUpdater>().currentDbFlagMaskedState = false;
		clone.GetComponent<TrafficCubeLabelsUpdater>().currentDbFlagMilOpsState = false;
		clone.GetComponent<TrafficCubeLabelsUpdater>().currentDbFlagNormiesState = false;
		clone.GetComponent<TrafficCubeLabelsUpdater>().currentLabelsIconState = false;
		clone.GetComponent<TrafficCube>().iconNeedsUpdating = true;
		clone.GetComponent<AcTypeSpriteSwap>().UpdateSprite();
		clone.GetComponent<TrafficCube>().colorNeedsUpdating = true;
		clone.GetComponent<TrafficCubeScaler>().ForceUpdate();
		clone.GetComponent<TrafficCube>().isTypeMarked = false;
		// The rapid feed has no emergency field, so the emergency state comes only from the
		// squawk. The check also raises the emergency counters each time a marker spawns.
		if (this.IsAnEmergencySquakRapid(data))
		{
			clone.GetComponent<TrafficCube>().emergency = data.sqk;
			this.dataController.emerAcList.Add(data.icao);
		}
		else
		{
			clone.GetComponent<TrafficCube>().emergency = "None";
			clone.GetComponent<TrafficCube>().isOtherwiseMarked = false;
		}
		clone.GetComponent<TrafficCube>().isTraceHistoryMarked = false;
		yield return true;
	}

	/// <summary>
	/// Builds a new marker from a V1 API record. The spawn still goes on if JSON conversion fails,
	/// and the failure is only logged. The object is named by the trimmed Hex, and the caller's
	/// aircraftID becomes targetID, so the two can differ by trailing spaces.
	/// </summary>
	private IEnumerator SpawnADSXsApiTraffic(Vector3 spawnPosition, Quaternion spawnRotation, string aircraftID, int targetIndex, AdsbExchangeApi.Aircraft data)
	{
		GameObject clone = this.gameController.trafficPool.GetObject();
		clone.transform.position = spawnPosition;
		clone.transform.rotation = spawnRotation;
		try
		{
			clone.GetComponent<TrafficCube>().acDataString = JsonUtility.ToJson(data);
		}
		catch (Exception ex)
		{
			Debug.Log(ex);
		}
		clone.name = data.Hex.TrimEnd();
		clone.GetComponent<TrafficCube>().targetID = aircraftID;
		clone.GetComponent<TrafficCube>().targetIndex = targetIndex;
		float verticalRate;
		if (data.GeomRate.HasValue)
		{
			verticalRate = (float)data.GeomRate.Value;
		}
		else
		{
			verticalRate = 0f;
		}
		// FindTempAltV2 returns the feed's own altitude for the labels, not a world height. The
		// world height was already used for spawnPosition.
		float altitude = this.FindTempAltV2(data);
		float track;
		if (data.Track.HasValue)
		{
			track = (float)data.Track.Value;
		}
		else
		{
			track = 0f;
		}
		if (data.Gs.HasValue)
		{
			clone.GetComponent<TrafficCube>().aircraftSpeed = (float)data.Gs.Value;
			// With a speed of 450 the label reads "450kt". When Gs is absent, its ToString is "",
			// so the label reads "[ NA ]".
			clone.GetComponent<TrafficCube>().speedTxt.text = data.Gs.ToString() + "kt";
		}
		else
		{
			clone.GetComponent<TrafficCube>().aircraftSpeed = 0f;
			clone.GetComponent<TrafficCube>().speedTxt.text = data.Gs.ToString() + "[ NA ]";
		}
		clone.GetComponent<TrafficCube>().verticalSpeed = verticalRate;
		clone.GetComponent<TrafficCube>().altCngTxt.text = verticalRate.ToString();
		clone.GetComponent<TrafficCube>().geo_altitude = altitude;
		clone.GetComponent<TrafficCube>().baro_altitude = altitude;
		clone.GetComponent<TrafficCube>().altNumTxt.text = altitude.ToString() + "'";
		clone.GetComponent<TrafficCube>().track = track;
		clone.GetComponent<TrafficCube>().headingTxt.text = track.ToString() + "°";
		clone.GetComponent<TrafficCube>().icaoCode = data.Hex;
		clone.GetComponent<TrafficCube>().icaoTxt.text = data.Hex;
		if (data.T == null || data.T.Trim() == "")
		{
			data.T = "[ NA ]";
		}
		clone.GetComponent<TrafficCube>().aircraftTypeCode = data.T;
		clone.GetComponent<TrafficCube>().typeText.text = data.T;
		clone.GetComponent<TrafficCube>().registration = data.R;
		clone.GetComponent<TrafficCube>().registrationText.text = data.R;
		clone.GetComponent<TrafficCube>().milFlag = this.dataController.playerSettings.milFlag;
		clone.GetComponent<TrafficCube>().squakCode = data.Squawk;
		clone.GetComponent<TrafficCube>().squakText.text = data.Squawk;
		if (data.Flight.Trim() != "" && data.Flight != null)
		{
			clone.GetComponent<TrafficCube>().callsignText.text = data.Flight.Trim();
			clone.GetComponent<TrafficCube>().callsign = data.Flight.Trim();
		}
		else
		{
			clone.GetComponent<TrafficCube>().callsignText.text = "[" + data.Hex + "]";
			clone.GetComponent<TrafficCube>().callsign = "[" + data.Hex + "]";
		}
		clone.GetComponent<TrafficCube>().country = "[NA]";
		clone.GetComponent<TrafficCube>().db_flags = data.DbFlags.ToString();
		// The cast truncates the seconds value, so 3.7 becomes 3.
		clone.GetComponent<TrafficCube>().last_contact = (int)data.SeenPos.Value;
		clone.GetComponent<TrafficCube>().currentLat = (float)data.Lat.Value;
		clone.GetComponent<TrafficCube>().currentLon = (float)data.Lon.Value;
		if (this.dataController.playerSettings.acLabelsGlobalState)
		{
			clone.GetComponentInChildren<TrafficCube>().acDeetsPanel.SetActive(true);
		}
		else
		{
			clone.GetComponentInChildren<TrafficCube>().acDeetsPanel.SetActive(false);
		}
		base.StartCoroutine(clone.GetComponent<TrafficCubeLabelsUpdater>().CheckforLabelsChanges());
		if (clone.GetComponent<TrafficMover>() != null)
		{
			this.spawnMoveVector.y = verticalRate * clone.GetComponent<TrafficMover>().verticalSpeedFactor;
			if (data.Gs != null)
			{
				this.spawnMoveVector.x = (float)data.Gs.Value * clone.GetComponent<TrafficMover>().forwardSpeedFactor;
			}
			else
			{
				this.spawnMoveVector.x = 0f;
			}
		}
		else
		{
			this.spawnMoveVector.y = verticalRate * clone.GetComponent<TrafficMover>().verticalSpeedFactor;
			this.spawnMoveVector.x = (float)(data.Gs.Value * clone.GetComponent<TrafficMover>().forwardSpeedFactor);
		}
		// A nonzero Spi value switches the marker to the special material.
		if (data.Spi != 0L)
		{
			clone.GetComponentInChildren<MeshRenderer>().material = this.gameController.specialMat;
		}
		// The net result of these two blocks is this. Emergency is "None" when the field is absent
		// or its text is "None", and otherwise it holds that text. isOtherwiseMarked is true only
		// when the text is not "None".
		if (data.Emergency == null || data.Emergency.Value.ToString() == "None")
		{
			clone.GetComponent<TrafficCube>().emergency = "None";
		}
		else
		{
			clone.GetComponent<TrafficCube>().emergency = data.Emergency.Value.ToString();
		}
		if (data.Emergency != null && data.Emergency.Value.ToString() != "None")
		{
			clone.GetComponent<TrafficCube>().emergency = data.Emergency.Value.ToString();
			clone.GetComponent<TrafficCube>().isOtherwiseMarked = true;
		}
		else
		{
			clone.GetComponent<TrafficCube>().isOtherwiseMarked = false;
		}
		clone.GetComponent<TrafficCubeLabelsUpdater>().currentDbFlagMaskedState = false;
		clone.GetComponent<TrafficCubeLabelsUpdater>().currentDbFlagMilOpsState = false;
		clone.GetComponent<TrafficCubeLabelsUpdater>().currentDbFlagNormiesState = false;
		clone.GetComponent<TrafficCubeLabelsUpdater>().currentLabelsIconState = false;
		clone.GetComponent<TrafficCube>().iconNeedsUpdating = true;
		clone.GetComponent<AcTypeSpriteSwap>().UpdateSprite();
		clone.GetComponent<TrafficCube>().colorNeedsUpdating = true;
		clone.GetComponent<TrafficCube>().isTraceHistoryMarked = false;
		clone.GetComponent<TrafficCubeScaler>().ForceUpdate();
		yield return true;
	}

	/// <summary>
	/// Builds a new marker from a V2 record. It clears the label states first and then lets
	/// UpdateTrafficCubeAdsxV2Details fill every cube field, so spawned and refreshed V2 markers
	/// share one code path for their details.
	/// </summary>
	private IEnumerator SpawnADSXsApiV2Traffic(Vector3 spawnPosition, Quaternion spawnRotation, string aircraftID, int targetIndex, AdsbXsApiV2Data.Ac data)
	{
		// The vertical rate is needed here only for the movement vector. The update call works out
		// its own value.
		float verticalRate;
		if (data.GeomRate != null)
		{
			verticalRate = (float)data.GeomRate.Value;
		}
		else
		{
			verticalRate = 0f;
		}
		GameObject clone = this.gameController.trafficPool.GetObject();
		clone.transform.position = spawnPosition;
		clone.transform.rotation = spawnRotation;
		clone.GetComponent<TrafficCube>().acDataString = JsonUtility.ToJson(data);
		// The name comes from the trimmed Hex, and targetID is set inside the update call from
		// aircraftID, which the caller also built from the trimmed Hex.
		clone.name = data.Hex.TrimEnd();
		clone.GetComponent<TrafficCube>().targetIndex = targetIndex;
		clone.GetComponent<TrafficCubeLabelsUpdater>().currentDbFlagMaskedState = false;
		clone.GetComponent<TrafficCubeLabelsUpdater>().currentDbFlagMilOpsState = false;
		clone.GetComponent<TrafficCubeLabelsUpdater>().currentDbFlagNormiesState = false;
		clone.GetComponent<TrafficCubeLabelsUpdater>().currentLabelsIconState = false;
		this.UpdateTrafficCubeAdsxV2Details(clone, data, aircraftID);
		if (this.dataController.playerSettings.acLabelsGlobalState)
		{
			clone.GetComponentInChildren<TrafficCube>().acDeetsPanel.SetActive(true);
		}
		else
		{
			clone.GetComponentInChildren<TrafficCube>().acDeetsPanel.SetActive(false);
		}
		base.StartCoroutine(clone.GetComponent<TrafficCubeLabelsUpdater>().CheckforLabelsChanges());
		// Without a mover or a ground speed the movement vector is zeroed, so a previous
		// aircraft's values do not remain in the shared field.
		if (clone.GetComponent<TrafficMover>() != null && data.Gs != null)
		{
			this.spawnMoveVector.y = verticalRate * clone.GetComponent<TrafficMover>().verticalSpeedFactor;
			this.spawnMoveVector.x = (float)data.Gs.Value * clone.GetComponent<TrafficMover>().forwardSpeedFactor;
		}
		else
		{
			this.spawnMoveVector.y = 0f;
			this.spawnMoveVector.x = 0f;
		}
		yield return true;
	}

	private IEnumerator SpawnRoundMapTraffic(ac data)
	{
		GameObject globeMarker = this.gameController.trafficPool.GetObject();
		float verticalRate;
		if (data.vsi != null)
		{
			float.TryParse(data.vsi, out verticalRate);
		}
		else
		{
			verticalRate = 0f;
		}
		float speed;
		if (data.spd != null)
		{
			float.TryParse(data.spd, out speed);
		}
		else
		{
			speed = 0f;
		}
		float altitude;
		if (data.alt != null)
		{
			float.TryParse(data.alt, out altitude);
		}
		else
		{
			altitude = 0f;
		}
		float track;
		if (data.trak != null)
		{
			float.TryParse(data.trak, out track);
		}
		else
		{
			track = 0f;
		}
		float.TryParse(data.alt, out altitude);
		float lat;
		float.TryParse(data.lat, NumberStyles.Float, CultureInfo.InvariantCulture, out lat);
		float lon;
		float.TryParse(data.lon, NumberStyles.Float, CultureInfo.InvariantCulture, out lon);
		Vector3 spherePoint = Conversion.GetSpherePointFromLatLon((double)lat, (double)lon, altitude / this.gameController.ConvertM2F * this.dataController.playerSettings.relativeAltitudeMasterFactor);
		globeMarker.transform.position = spherePoint;
		this.gameController.worldMapGlobe.AddMarker(globeMarker, spherePoint, 0.02f, true, 0.1f, false, true);
		float pitch = verticalRate * 0.01f;
		float.TryParse(data.trak, out this.spawnRot);
		Quaternion rotation = Quaternion.Euler(0f, this.spawnRot, pitch);
		globeMarker.transform.rotation = rotation;
		globeMarker.GetComponent<TrafficCube>().acDataString = JsonUtility.ToJson(data);
		globeMarker.name = data.icao.TrimEnd();
		globeMarker.GetComponent<TrafficCube>().targetID = data.icao.TrimEnd();
		globeMarker.GetComponent<TrafficCube>().acDataString = JsonUtility.ToJson(data);
		if (this.dataController.playerSettings.milFlag)
		{
			globeMarker.GetComponent<TrafficCube>().db_flags = "1";
		}
		else
		{
			globeMarker.GetComponent<TrafficCube>().db_flags = "0";
		}
		if (this.IsAnEmergencySquakRapid(data))
		{
			globeMarker.GetComponent<TrafficCube>().emergency = data.sqk;
			this.dataController.emerAcList.Add(data.icao);
		}
		else
		{
			globeMarker.GetComponent<TrafficCube>().emergency = "None";
		}
		float.TryParse(data.spd, out globeMarker.GetComponent<TrafficCube>().aircraftSpeed);
		globeMarker.GetComponent<TrafficCube>().speedTxt.text = data.spd;
		globeMarker.GetComponent<TrafficCube>().verticalSpeed = verticalRate;
		globeMarker.GetComponent<TrafficCube>().altCngTxt.text = verticalRate.ToString();
		globeMarker.GetComponent<TrafficCube>().geo_altitude = altitude;
		globeMarker.GetComponent<TrafficCube>().baro_altitude = altitude;
		globeMarker.GetComponent<TrafficCube>().altNumTxt.text = altitude.ToString() + "'";
		globeMarker.GetComponent<TrafficCube>().track = track;
		globeMarker.GetComponent<TrafficCube>().headingTxt.text = track.ToString() + "°";
		globeMarker.GetComponent<TrafficCube>().icaoCode = data.icao;
		globeMarker.GetComponent<TrafficCube>().icaoTxt.text = data.icao;
		if (data.type == null || data.type.Trim() == "")
		{
			data.type = "[ NA ]";
		}
		globeMarker.GetComponent<TrafficCube>().aircraftTypeCode = data.type;
		globeMarker.GetComponent<TrafficCube>().typeText.text = data.type;
		globeMarker.GetComponent<TrafficCube>().registration = data.reg;
		globeMarker.GetComponent<TrafficCube>().registrationText.text = data.reg + "|" + data.cou;
		globeMarker.GetComponent<TrafficCube>().country = data.cou;
		globeMarker.GetComponent<TrafficCube>().milFlag = this.dataController.playerSettings.milFlag;
		globeMarker.GetComponent<TrafficCube>().squakCode = data.sqk;
		globeMarker.GetComponent<TrafficCube>().squakText.text = data.sqk;
		if (data.call != null && data.call.Trim() != "")
		{
			globeMarker.GetComponent<TrafficCube>().callsignText.text = data.call;
			globeMarker.GetComponent<TrafficCube>().callsign = data.call;
		}
		else
		{
			globeMarker.GetComponent<TrafficCube>().callsignText.text = "[" + data.icao + "]";
			globeMarker.GetComponent<TrafficCube>().callsign = "[" + data.icao + "]";
		}
		float.TryParse(data.lat, NumberStyles.Float, CultureInfo.InvariantCulture, out globeMarker.GetComponent<TrafficCube>().currentLat);
		float.TryParse(data.lon, NumberStyles.Float, CultureInfo.InvariantCulture, out globeMarker.GetComponent<TrafficCube>().currentLon);
		int.TryParse(data.postime, out globeMarker.GetComponent<TrafficCube>().last_contact);
		if (globeMarker.GetComponent<TrafficMover>() != null)
		{
			this.spawnMoveVector.y = verticalRate * globeMarker.GetComponent<TrafficMover>().verticalSpeedFactor;
			this.spawnMoveVector.x = speed * globeMarker.GetComponent<TrafficMover>().forwardSpeedFactor;
		}
		else
		{
			this.spawnMoveVector.y = verticalRate * globeMarker.GetComponent<TrafficMover>().verticalSpeedFactor;
			this.spawnMoveVector.x = speed * globeMarker.GetComponent<TrafficMover>().forwardSpeedFactor;
		}
		if (data.gnd == 1L)
		{
			globeMarker.GetComponentInChildren<MeshRenderer>().material = this.gameController.onGroundMat;
		}
		if (data.interested != 0L)
		{
			globeMarker.GetComponentInChildren<MeshRenderer>().material = this.gameController.specialMat;
		}
		if (this.dataController.playerSettings.acLabelsGlobalState)
		{
			globeMarker.GetComponentInChildren<TrafficCube>().acDeetsPanel.SetActive(true);
		}
		else
		{
			globeMarker.GetComponentInChildren<TrafficCube>().acDeetsPanel.SetActive(false);
		}
		base.StartCoroutine(globeMarker.GetComponent<TrafficCubeLabelsUpdater>().CheckforLabelsChanges());
		globeMarker.GetComponent<TrafficCubeLabelsUpdater>().currentDbFlagMaskedState = false;
		globeMarker.GetComponent<TrafficCubeLabelsUpdater>().currentDbFlagMilOpsState = false;
		globeMarker.GetComponent<TrafficCubeLabelsUpdater>().currentDbFlagNormiesState = false;
		globeMarker.GetComponent<TrafficCubeLabelsUpdater>().currentLabelsIconState = false;
		globeMarker.GetComponent<TrafficCube>().iconNeedsUpdating = true;
		globeMarker.GetComponent<AcTypeSpriteSwap>().UpdateSprite();
		globeMarker.GetComponent<TrafficCube>().colorNeedsUpdating = true;
		globeMarker.GetComponent<TrafficCube>().isTypeMarked = false;
		globeMarker.GetComponent<TrafficCube>().isOtherwiseMarked = false;
		globeMarker.GetComponent<TrafficCube>().isTraceHistoryMarked = false;
		yield return true;
	}

	/// <summary>
	/// Refreshes an existing marker from a rapid-feed record, parsing each string the same way the
	/// spawn does, and returns the same object. Registration and country are joined with a colon
	/// here, while the spawn joins them with a bar.
	/// </summary>
	public GameObject UpdateTrafficCubeRapidDetails(GameObject clone, ac data, string aircraftID)
	{
		clone.GetComponent<TrafficCube>().acDataString = JsonUtility.ToJson(data);
		float verticalRate;
		if (data.vsi != null)
		{
			float.TryParse(data.vsi, out verticalRate);
		}
		else
		{
			verticalRate = 0f;
		}
		float altitude;
		if (data.alt != null)
		{
			float.TryParse(data.alt, out altitude);
		}
		else
		{
			altitude = 0f;
		}
		float track;
		if (data.trak != null)
		{
			float.TryParse(data.trak, out track);
		}
		else
		{
			track = 0f;
		}
		float.TryParse(data.spd, out clone.GetComponent<TrafficCube>().aircraftSpeed);
		clone.GetComponent<TrafficCube>().speedTxt.text = data.spd + "kt";
		clone.GetComponent<TrafficCube>().verticalSpeed = verticalRate;
		clone.GetComponent<TrafficCube>().altCngTxt.text = verticalRate.ToString();
		clone.GetComponent<TrafficCube>().geo_altitude = altitude;
		clone.GetComponent<TrafficCube>().baro_altitude = altitude;
		clone.GetComponent<TrafficCube>().altNumTxt.text = altitude.ToString() + "'";
		clone.GetComponent<TrafficCube>().track = track;
		clone.GetComponent<TrafficCube>().headingTxt.text = track.ToString() + "°";
		clone.GetComponent<TrafficCube>().icaoCode = data.icao;
		clone.GetComponent<TrafficCube>().icaoTxt.text = data.icao;
		if (data.type == null || data.type.Trim() == "")
		{
			data.type = "[ NA ]";
		}
		clone.GetComponent<TrafficCube>().aircraftTypeCode = data.type;
		clone.GetComponent<TrafficCube>().typeText.text = data.type;
		clone.GetComponent<TrafficCube>().registration = data.reg;
		clone.GetComponent<TrafficCube>().country = data.cou;
		clone.GetComponent<TrafficCube>().registrationText.text = data.reg + ":" + data.cou;
		clone.GetComponent<TrafficCube>().milFlag = this.dataController.playerSettings.milFlag;
		clone.GetComponent<TrafficCube>().squakCode = data.sqk;
		clone.GetComponent<TrafficCube>().squakText.text = data.sqk;
		float.TryParse(data.lat, NumberStyles.Float, CultureInfo.InvariantCulture, out clone.GetComponent<TrafficCube>().currentLat);
		float.TryParse(data.lon, NumberStyles.Float, CultureInfo.InvariantCulture, out clone.GetComponent<TrafficCube>().currentLon);
		// A call that is null or "0" falls back to the bracketed icao. An empty call passes this
		// check, so the label text can be empty on a refresh.
		if (data.call != null && data.call.ToString() != "0")
		{
			clone.GetComponent<TrafficCube>().callsignText.text = data.call.TrimEnd();
			clone.GetComponent<TrafficCube>().callsign = data.call.TrimEnd();
		}
		else
		{
			clone.GetComponent<TrafficCube>().callsignText.text = "[" + data.icao.TrimEnd() + "]";
			clone.GetComponent<TrafficCube>().callsign = "[" + data.icao.TrimEnd() + "]";
		}
		// The contact time comes from the pos field with a truncating cast, while the spawn parses
		// postime instead.
		clone.GetComponent<TrafficCube>().last_contact = (int)data.pos;
		clone.GetComponent<TrafficCube>().colorNeedsUpdating = true;
		clone.GetComponent<TrafficCube>().iconNeedsUpdating = true;
		clone.GetComponentInChildren<AcTypeSpriteSwap>().UpdateSprite();
		return clone;
	}

	/// <summary>
	/// Refreshes an existing marker from a V1 record. The vertical rate prefers the barometric
	/// rate, through AltRateCheck, and the altitude is the raw feed value from FindTempAltV2.
	/// </summary>
	public GameObject UpdateTrafficCubeAdsxDetails(GameObject clone, AdsbExchangeApi.Aircraft data, string aircraftID)
	{
		clone.GetComponent<TrafficCube>().acDataString = JsonUtility.ToJson(data);
		float verticalRate = this.AltRateCheck(data);
		float altitude = this.FindTempAltV2(data);
		float track;
		if (data.Track.HasValue)
		{
			track = (float)data.Track.Value;
		}
		else
		{
			track = 0f;
		}
		// Unlike the spawn, a refresh leaves isOtherwiseMarked as it was and sets only the
		// emergency text.
		if (data.Emergency != null && data.Emergency.Value.ToString() != "None")
		{
			clone.GetComponent<TrafficCube>().emergency = data.Emergency.Value.ToString();
		}
		else
		{
			clone.GetComponent<TrafficCube>().emergency = "None";
		}
		clone.GetComponent<TrafficCube>().targetID = aircraftID;
		if (data.Gs.HasValue)
		{
			clone.GetComponent<TrafficCube>().aircraftSpeed = (float)data.Gs.Value;
			clone.GetComponent<TrafficCube>().speedTxt.text = data.Gs.ToString() + "kt";
		}
		else
		{
			clone.GetComponent<TrafficCube>().aircraftSpeed = 0f;
			clone.GetComponent<TrafficCube>().speedTxt.text = data.Gs.ToString() + "[ NA ]";
		}
		clone.GetComponent<TrafficCube>().verticalSpeed = verticalRate;
		clone.GetComponent<TrafficCube>().altCngTxt.text = verticalRate.ToString();
		clone.GetComponent<TrafficCube>().geo_altitude = altitude;
		clone.GetComponent<TrafficCube>().baro_altitude = altitude;
		clone.GetComponent<TrafficCube>().altNumTxt.text = altitude.ToString() + "'";
		clone.GetComponent<TrafficCube>().track = track;
		clone.GetComponent<TrafficCube>().headingTxt.text = track.ToString() + "°";
		clone.GetComponent<TrafficCube>().icaoCode = data.Hex;
		clone.GetComponent<TrafficCube>().icaoTxt.text = data.Hex;
		if (data.T == null || data.T.Trim() == "")
		{
			data.T = "[ NA ]";
		}
		clone.GetComponent<TrafficCube>().aircraftTypeCode = data.T;
		clone.GetComponent<TrafficCube>().db_flags = data.DbFlags.ToString();
		clone.GetComponent<TrafficCube>().typeText.text = data.T;
		clone.GetComponent<TrafficCube>().registration = data.R;
		clone.GetComponent<TrafficCube>().registrationText.text = data.R;
		clone.GetComponent<TrafficCube>().milFlag = this.dataController.playerSettings.milFlag;
		clone.GetComponent<TrafficCube>().squakCode = data.Squawk;
		clone.GetComponent<TrafficCube>().squakText.text = data.Squawk;
		clone.GetComponent<TrafficCube>().currentLat = (float)data.Lat.Value;
		clone.GetComponent<TrafficCube>().currentLon = (float)data.Lon.Value;
		if (data.Flight != null && data.Flight.ToString() != "0")
		{
			clone.GetComponent<TrafficCube>().callsignText.text = data.Flight.TrimEnd();
			clone.GetComponent<TrafficCube>().callsign = data.Flight.TrimEnd();
		}
		else
		{
			clone.GetComponent<TrafficCube>().callsignText.text = "[" + data.Hex.TrimEnd() + "]";
			clone.GetComponent<TrafficCube>().callsign = "[" + data.Hex.TrimEnd() + "]";
		}
		clone.GetComponent<TrafficCube>().last_contact = (int)data.SeenPos.Value;
		clone.GetComponent<TrafficCube>().colorNeedsUpdating = true;
		clone.GetComponent<TrafficCube>().iconNeedsUpdating = true;
		clone.GetComponentInChildren<AcTypeSpriteSwap>().UpdateSprite();
		return clone;
	}

	/// <summary>
	/// Refreshes a marker from a V2 record and also fills a new one during a V2 spawn. Any
	/// Emergency value is copied as text, including one whose text is "None". The vertical rate
	/// uses only the geometric rate.
	/// </summary>
	public GameObject UpdateTrafficCubeAdsxV2Details(GameObject clone, AdsbXsApiV2Data.Ac data, string aircraftID)
	{
		float verticalRate = 0f;
		float altitude = 0f;
		clone.GetComponent<TrafficCube>().acDataString = JsonUtility.ToJson(data);
		if (data.Emergency != null)
		{
			clone.GetComponent<TrafficCube>().emergency = data.Emergency.Value.ToString();
		}
		else
		{
			clone.GetComponent<TrafficCube>().emergency = "None";
		}
		if (data.GeomRate.HasValue)
		{
			verticalRate = data.GeomRate.Value;
		}
		else
		{
			verticalRate = 0f;
		}
		altitude = this.FindTempAlt(data);
		float track;
		if (data.Track.HasValue)
		{
			track = (float)data.Track.Value;
		}
		else
		{
			track = 0f;
		}
		clone.GetComponent<TrafficCube>().targetID = aircraftID;
		if (data.Gs.HasValue)
		{
			clone.GetComponent<TrafficCube>().aircraftSpeed = (float)data.Gs.Value;
			clone.GetComponent<TrafficCube>().speedTxt.text = data.Gs.ToString() + "kt";
		}
		else
		{
			clone.GetComponent<TrafficCube>().aircraftSpeed = 0f;
			clone.GetComponent<TrafficCube>().speedTxt.text = data.Gs.ToString() + "[ NA ]";
		}
		clone.GetComponent<TrafficCube>().verticalSpeed = verticalRate;
		clone.GetComponent<TrafficCube>().altCngTxt.text = verticalRate.ToString();
		clone.GetComponent<TrafficCube>().geo_altitude = altitude;
		clone.GetComponent<TrafficCube>().baro_altitude = altitude;
		clone.GetComponent<TrafficCube>().altNumTxt.text = altitude.ToString() + "'";
		clone.GetComponent<TrafficCube>().track = track;
		clone.GetComponent<TrafficCube>().headingTxt.text = track.ToString() + "°";
		clone.GetComponent<TrafficCube>().icaoCode = data.Hex;
		clone.GetComponent<TrafficCube>().icaoTxt.text = data.Hex;
		if (data.T == null || data.T.Trim() == "")
		{
			data.T = "[ NA ]";
		}
		clone.GetComponent<TrafficCube>().aircraftTypeCode = data.T;
		clone.GetComponent<TrafficCube>().db_flags = data.DbFlags.ToString();
		clone.GetComponent<TrafficCube>().typeText.text = data.T;
		clone.GetComponent<TrafficCube>().registration = data.R;
		clone.GetComponent<TrafficCube>().registrationText.text = data.R;
		clone.GetComponent<TrafficCube>().milFlag = this.dataController.playerSettings.milFlag;
		clone.GetComponent<TrafficCube>().squakCode = data.Squawk;
		clone.GetComponent<TrafficCube>().squakText.text = data.Squawk;
		clone.GetComponent<TrafficCube>().currentLat = (float)data.Lat.Value;
		clone.GetComponent<TrafficCube>().currentLon = (float)data.Lon.Value;
		clone.GetComponent<TrafficCube>().country = "[NA]";
		if (data.Flight != null && data.Flight.ToString() != "0")
		{
			clone.GetComponent<TrafficCube>().callsignText.text = data.Flight.TrimEnd();
			clone.GetComponent<TrafficCube>().callsign = data.Flight.TrimEnd();
		}
		else
		{
			clone.GetComponent<TrafficCube>().callsignText.text = "[" + data.Hex.TrimEnd() + "]";
			clone.GetComponent<TrafficCube>().callsign = "[" + data.Hex.TrimEnd() + "]";
		}
		// When SeenPos is absent, last_contact keeps its previous value instead of being reset.
		if (data.SeenPos.HasValue)
		{
			clone.GetComponent<TrafficCube>().last_contact = (int)data.SeenPos.Value;
		}
		clone.GetComponent<TrafficCube>().iconNeedsUpdating = true;
		clone.GetComponent<TrafficCube>().colorNeedsUpdating = true;
		clone.GetComponent<AcTypeSpriteSwap>().UpdateSprite();
		return clone;
	}

	/// <summary>
	/// Starts the reload and returns at once, so the caller does not wait for the batch to be
	/// redrawn.
	/// </summary>
	public void ReLoadLastBatchOfData()
	{
		base.StartCoroutine(this.ReloadLoadBatchIEnum());
	}

	/// <summary>
	/// Replays the data stored from the last load through the same Show methods. milFlag chooses
	/// the rapid feed. Otherwise the V1 data runs unless loadAllToggle is set, and the V2 data runs
	/// whenever present. The type list for each batch is rebuilt after it is shown, and the type
	/// buttons refresh only while the panel is open.
	/// </summary>
	private IEnumerator ReloadLoadBatchIEnum()
	{
		// The elapsed time starts at zero and each batch gets a new master start, so the timing
		// report covers only this reload.
		TimeSpan timeSoFar = new TimeSpan(0L);
		if (this.dataController.playerSettings.milFlag)
		{
			if (this.dataController.rapidAdsbxData.ac != null)
			{
				yield return base.StartCoroutine(this.ShowRapidApiTraffic(this.dataController.rapidAdsbxData.ac, timeSoFar, DateTime.Now));
				this.typeListManager.BuildRapidAdsxAcTypeList(this.dataController.rapidAdsbxData, true);
			}
			else
			{
				this.gameController.debugText.text = "[ No Data to Reload ]";
			}
		}
		else
		{
			// With loadAllToggle set the V1 batch is skipped, even when it has data.
			if (this.dataController.adsbxApiData.Aircraft != null && !this.gameController.loadAllToggle)
			{
				yield return base.StartCoroutine(this.ShowADSXsApiTraffic(this.dataController.adsbxApiData.Aircraft, timeSoFar));
				this.typeListManager.BuildAdsxApiAcTypeList(this.dataController.adsbxApiData, true);
			}
			if (this.dataController.adsbxApiV2Data.Ac != null)
			{
				yield return base.StartCoroutine(this.ShowADSXsApiV2Traffic(this.dataController.adsbxApiV2Data.Ac, timeSoFar, DateTime.Now));
				this.typeListManager.BuildAdsxApiV2AcTypeList(this.dataController.adsbxApiV2Data, true);
			}
			// The no-data message appears only when both stored batches are empty.
			if (this.dataController.adsbxApiData.Aircraft == null && this.dataController.adsbxApiV2Data.Ac == null)
			{
				this.gameController.debugText.text = "[ No Data to Reload ]";
			}
		}
		if (this.dataController.playerSettings.typeListPanelShowingBool)
		{
			yield return base.StartCoroutine(this.typeListManager.RefreshTypeListButtons());
		}
	}

	/// <summary>
	/// Decides in a fixed order whether a V1 aircraft is shown. A direct feed shows everything and
	/// counts nothing. An emergency always shows. A squawk-limited search shows only an exact
	/// match. Otherwise DbFlags selects the setting and counter: 0 or missing is normal, 1 is
	/// military, 2 is counted as interest, and 4 or 8 as masked. Values 2, 4 and 8 all depend on
	/// acLabelsMasked, and any other value, such as 3, is hidden.
	/// </summary>
	public bool IsToBeDisplayedV1(AdsbExchangeApi.Aircraft aircraft)
	{
		if (this.dataController.playerSettings.directFeedUUIDBool || this.dataController.playerSettings.directFeedReceiverIPBool)
		{
			return true;
		}
		if (this.IsAnEmergencySquakV1(aircraft))
		{
			return true;
		}
		// While the search is limited by squawk, DbFlags is not checked. The input text must equal
		// the squawk exactly, so "7000" matches only "7000".
		if (this.gameController.limitSearchBySquak)
		{
			if (this.uIController.searchInputfieldText.text == aircraft.Squawk)
			{
				this.gameController.squakMatchCount++;
				return true;
			}
			return false;
		}
		if (aircraft.DbFlags == null)
		{
			if (this.dataController.playerSettings.acLabelsNormies)
			{
				this.gameController.normieCount++;
				return true;
			}
			return false;
		}
		switch (aircraft.DbFlags.Value)
		{
		case 0L:
			if (this.dataController.playerSettings.acLabelsNormies)
			{
				this.gameController.normieCount++;
				return true;
			}
			return false;
		case 1L:
			if (this.dataController.playerSettings.acLabelsMilOps)
			{
				this.gameController.milCount++;
				return true;
			}
			return false;
		case 2L:
			if (this.dataController.playerSettings.acLabelsMasked)
			{
				this.gameController.interestCount++;
				return true;
			}
			return false;
		case 4L:
		case 8L:
			if (this.dataController.playerSettings.acLabelsMasked)
			{
				this.gameController.maskedCount++;
				return true;
			}
			return false;
		default:
			return false;
		}
	}

	/// <summary>
	/// Applies the same rules as IsToBeDisplayedV1, except that there is no squawk-limited search
	/// step, so squawk searches do not affect V2 records.
	/// </summary>
	public bool IsToBeDisplayedV2(AdsbXsApiV2Data.Ac aircraft)
	{
		if (this.dataController.playerSettings.directFeedUUIDBool || this.dataController.playerSettings.directFeedReceiverIPBool)
		{
			return true;
		}
		if (this.IsAnEmergencySquakV2(aircraft))
		{
			return true;
		}
		if (aircraft.DbFlags == null)
		{
			if (this.dataController.playerSettings.acLabelsNormies)
			{
				this.gameController.normieCount++;
				return true;
			}
			return false;
		}
		switch (aircraft.DbFlags.Value)
		{
		case 0L:
			if (this.dataController.playerSettings.acLabelsNormies)
			{
				this.gameController.normieCount++;
				return true;
			}
			return false;
		case 1L:
			if (this.dataController.playerSettings.acLabelsMilOps)
			{
				this.gameController.milCount++;
				return true;
			}
			return false;
		case 2L:
			if (this.dataController.playerSettings.acLabelsMasked)
			{
				this.gameController.interestCount++;
				return true;
			}
			return false;
		case 4L:
		case 8L:
			if (this.dataController.playerSettings.acLabelsMasked)
			{
				this.gameController.maskedCount++;
				return true;
			}
			return false;
		default:
			return false;
		}
	}

	/// <summary>
	/// Any Emergency value other than "None" makes this return true. The counters rise only for
	/// squawk 7700, 7600 or 7500. For example, an emergency with squawk 1234 is shown but not
	/// counted.
	/// </summary>
	public bool IsAnEmergencySquakV1(AdsbExchangeApi.Aircraft aircraft)
	{
		if (aircraft.Emergency != null && aircraft.Emergency.Value.ToString() != "None")
		{
			this.LogTheEntry(aircraft);
			switch (aircraft.Squawk)
			{
			case "7700":
				this.gameController.emergencyGeneralCount++;
				break;
			case "7600":
				this.gameController.emergencyLostCommkCount++;
				break;
			case "7500":
				this.gameController.emergencyHijackCount++;
				break;
			}
			return true;
		}
		return false;
	}

	public bool IsAnEmergencySquakV2(AdsbXsApiV2Data.Ac aircraft)
	{
		if (aircraft.Emergency != null && aircraft.Emergency.Value.ToString() != "None")
		{
			this.LogTheEntryV2(aircraft);
			switch (aircraft.Squawk)
			{
			case "7700":
				this.gameController.emergencyGeneralCount++;
				return true;
			case "7600":
				this.gameController.emergencyLostCommkCount++;
				return true;
			case "7500":
				this.gameController.emergencyHijackCount++;
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Uses the squawk alone. Each call raises a counter, so every spawn of an emergency aircraft
	/// counts again.
	/// </summary>
	public bool IsAnEmergencySquakRapid(ac aircraft)
	{
		switch (aircraft.sqk)
		{
		case "7700":
			this.gameController.emergencyGeneralCount++;
			this.LogTheEntryRapid(aircraft);
			return true;
		case "7600":
			this.gameController.emergencyLostCommkCount++;
			this.LogTheEntryRapid(aircraft);
			return true;
		case "7500":
			this.gameController.emergencyHijackCount++;
			this.LogTheEntryRapid(aircraft);
			return true;
		}
		return false;
	}

	public void LogTheEntry(AdsbExchangeApi.Aircraft aircraft)
	{
	}

	public void LogTheEntryV2(AdsbXsApiV2Data.Ac aircraft)
	{
	}

	public void LogTheEntryRapid(ac aircraft)
	{
	}

	/// <summary>
	/// Gives a world height. Barometric altitude is used when it is present, not "Ground" and at
	/// least 0. A missing integer makes the lifted comparison false. For example, a barometric -50
	/// falls through to the geometric altitude, and with neither value the height is 0.
	/// </summary>
	public float AltitudeCheck(AdsbExchangeApi.Aircraft adsxData)
	{
		if (adsxData.AltBaro != null && adsxData.AltBaro.Value.Enum.ToString() != "Ground" && adsxData.AltBaro.Value.Integer >= 0L)
		{
			return (float)this.gameController.GetWorldAltitudeFromData(adsxData.AltBaro.Value.Integer.Value);
		}
		if (adsxData.AltGeom != null && adsxData.AltGeom.Value.ToString() != "Ground")
		{
			return (float)this.gameController.GetWorldAltitudeFromData(adsxData.AltGeom.Value);
		}
		return 0f;
	}

	/// <summary>
	/// Applies the same rules as AltitudeCheck to the V2 record type.
	/// </summary>
	public float AltitudeCheckV2(AdsbXsApiV2Data.Ac adsxData)
	{
		if (adsxData.AltBaro != null && adsxData.AltBaro.Value.Enum.ToString() != "Ground" && adsxData.AltBaro.Value.Integer >= 0L)
		{
			return (float)this.gameController.GetWorldAltitudeFromData(adsxData.AltBaro.Value.Integer.Value);
		}
		if (adsxData.AltGeom != null && adsxData.AltGeom.Value.ToString() != "Ground")
		{
			return (float)this.gameController.GetWorldAltitudeFromData(adsxData.AltGeom.Value);
		}
		return 0f;
	}

	/// <summary>
	/// Prefers the barometric rate, then the geometric rate, and gives 0 when neither is present.
	/// </summary>
	public float AltRateCheck(AdsbExchangeApi.Aircraft adsxData)
	{
		if (adsxData.BaroRate.HasValue)
		{
			return adsxData.BaroRate.Value;
		}
		if (adsxData.GeomRate.HasValue)
		{
			return (float)adsxData.GeomRate.Value;
		}
		return 0f;
	}

	/// <summary>
	/// Returns the feed's own altitude for labels, not a world height. A barometric 35000 gives
	/// 35000 and a "Ground" reading gives 0. With no barometric value the geometric one is used, or
	/// 0 without it. Unlike AltitudeCheck, a negative barometric value is returned as it is.
	/// </summary>
	public float FindTempAlt(AdsbXsApiV2Data.Ac data)
	{
		float result = 0f;
		if (data.AltBaro.HasValue)
		{
			if (data.AltBaro == null || data.AltBaro.Value.Enum.ToString() == "Ground")
			{
				result = 0f;
			}
			else
			{
				result = (float)data.AltBaro.Value.Integer.Value;
			}
		}
		else if (data.AltBaro == null && data.AltGeom == null)
		{
			result = 0f;
		}
		else if (data.AltGeom != null)
		{
			result = (float)data.AltGeom.Value;
		}
		return result;
	}

	/// <summary>
	/// Applies the same rules as FindTempAlt to the V1 record type.
	/// </summary>
	public float FindTempAltV2(AdsbExchangeApi.Aircraft data)
	{
		float result = 0f;
		if (data.AltBaro.HasValue)
		{
			if (data.AltBaro == null || data.AltBaro.Value.Enum.ToString() == "Ground")
			{
				result = 0f;
			}
			else
			{
				result = (float)data.AltBaro.Value.Integer.Value;
			}
		}
		else if (data.AltBaro == null && data.AltGeom == null)
		{
			result = 0f;
		}
		else if (data.AltGeom != null)
		{
			result = (float)data.AltGeom.Value;
		}
		return result;
	}

	/// <summary>
	/// Set in Start. The display code reads map mode, conversions, materials, the pool and all the
	/// counters and status texts from it.
	/// </summary>
	public GameController.GameController gameController;

	/// <summary>
	/// Set in Start. Holds the player settings that every filter and spawn reads, the emergency
	/// list, and the stored batches that the reload replays.
	/// </summary>
	public DataController.DataController dataController;

	/// <summary>
	/// Set in Start. Only the squawk-limited filter reads its search field.
	/// </summary>
	public UIController uIController;

	public LoadAdsbxApisData loadAdsbxApisData;

	public LoadRapidApiAdsbxData loadRapidAdsbxData;

	public AdsbXsTraceData.XsTraceDatum[] xsTraceDatum;

	/// <summary>
	/// Scratch position for the flat-map spawn paths, overwritten before each spawn.
	/// </summary>
	public Vector3 spawnValue;

	/// <summary>
	/// Scratch yaw for spawns, overwritten from the track before each spawn.
	/// </summary>
	public float spawnRot;

	/// <summary>
	/// Written at each spawn from the vertical rate and speed times the mover's factors, so it
	/// holds the values of the most recent spawn.
	/// </summary>
	public Vector3 spawnMoveVector;

	public bool spawnPhase;

	/// <summary>
	/// Set in Start. The reload uses it to rebuild type lists and refresh the type buttons.
	/// </summary>
	public TypeListManager typeListManager;
}
