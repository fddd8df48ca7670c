/*
 * Checks home location, geocoding, time zone, weather, device location and the map view through
 * the Harness, reading both the screen text and scene components. Several tests call
 * Harness.Restart, which starts a new player on the same data folder, to show that a setting was
 * saved. Settings is looked up on each use, so it reads the settings of the player that is running
 * at the time. Some tests point WEB_SERVICES_URL at a /down path so that lookups get an error
 * reply.
 */
using System;
using UnityEngine;
using Xunit;

namespace Tests
{
    // Home, geodata, time zone, weather, device location; map style, zoom, globe, airspace, light.
    public class HomeMapTests
    {
        static PlayerSettings Settings => UnityEngine.Object.FindObjectOfType<DataController.DataController>().playerSettings;

        [Fact]
        public void HomeByAddress_MovesHomeMapAndNextRefresh()
        {
            using var h = new Harness();
            h.Do("UIController.AUXSetMilFlagButtonPress milFlagButtonImage");
            // Setting the location field runs a forward geocode at once; the status joins the
            // place name and the coordinates with no space.
            string s = h.Do("GoogleCloudGeocodeApi.locationInputField = Denver");
            Assert.Contains("status: Forward geocode for Denver39.7392/-104.9903", s);
            Assert.Contains("uiSeachReadoutLon: -104.9903", s);
            // UpdateNewLocationFromInput makes the geocoded place home and ResetMap centres on it;
            // the refresh then finds no traffic there in the test world.
            s = h.Do("GameController.UpdateNewLocationFromInput", "GameController.ResetMap", "UIController.AUXRefreshButtonPressed");
            Assert.Contains("home: Denver | 39.7392 -104.9903", s);
            Assert.Contains("centre 39.7392,-104.9903", s);
            Assert.Contains("status: [ NO DATA RETURNED ]", s);

            // After a restart the map opens centred on the saved home, and moving home to
            // Coffeyville brings its traffic back.
            h.Restart();
            Assert.Contains("centre 39.7392,-104.9903", h.Player.Show());
            s = h.Do("GoogleCloudGeocodeApi.locationInputField = Coffeyville", "GameController.UpdateNewLocationFromInput", "UIController.AUXRefreshButtonPressed");
            Assert.Contains("marker ae0001:", s);
            Assert.Contains("marker a00002:", s);
        }

        [Fact]
        public void DoubleClickOnTheMap_MovesTheJumperThere_SetHomeMakesItHome()
        {
            using var h = new Harness();
            // On the default view (zoom 4, rig pitched 20 degrees) this screen point lies near Duluth.
            string s = h.Do("click 1120,620");
            // A single click leaves the jumper at its start point and runs no reverse geocode;
            // only the double click below moves it and geocodes the new point.
            Assert.Contains("jumper: Coffeyville, Kansas, United States | lat: 37.09", s);
            Assert.DoesNotContain("Reverse Geocode", s);
            s = h.Do("doubleclick 1120,620");
            Assert.Contains("jumper: Duluth, Minnesota, United States | lat: 46.76", s);
            Assert.Contains("status: Reverse Geocode for 46.76", s);
            // LoadJumperLocation makes the jumper's place home; the refresh there shows traffic
            // such as c00001 and not a00001 from around the old home.
            s = h.Do("GameController.LoadJumperLocation", "UIController.AUXSetMilFlagButtonPress milFlagButtonImage", "UIController.AUXRefreshButtonPressed");
            Assert.Contains("home: Duluth, Minnesota, United States | 46.76", s);
            Assert.Contains("centre 46.76", s);
            Assert.Contains("marker c00001:", s);
            Assert.DoesNotContain("marker a00001:", s);
        }

        [Fact]
        public void UnknownPlace_LeavesReadoutsAsTheyWere()
        {
            using var h = new Harness();
            // A name the geocoder does not know leaves the readouts at the starting latitude and
            // writes no forward geocode status.
            string s = h.Do("GoogleCloudGeocodeApi.locationInputField = Atlantis");
            Assert.Contains("uiSearchReadoutLat: 37.09024", s);
            Assert.DoesNotContain("Forward geocode", s);

            // An HTTP error reply is reported, not parsed.
            Environment.SetEnvironmentVariable("WEB_SERVICES_URL", "http://" + h.ServerAddress + "/down");
            // The URL change lasts until the next Harness constructor sets it back.
            s = h.Do("GoogleCloudGeocodeApi.locationInputField = Denver");
            Assert.Contains("status: DATA LOAD ERROR:", s);
            Assert.Contains("uiSearchReadoutLat: 37.09024", s);
        }

        [Fact]
        public void HomeByJumper_TakesItsReverseGeocodedNameAndPosition()
        {
            using var h = new Harness();
            // At start the jumper sits at the default point and is named by reverse geocode;
            // saving it as home and restarting reads back the name and both coordinates to four
            // decimal places.
            Assert.Contains("jumper: Coffeyville, Kansas, United States | lat: 37.0902", h.Player.Show());
            h.Do("GameController.LoadJumperLocation");
            h.Restart();
            Assert.Equal("Coffeyville, Kansas, United States", Settings.playerHomeLocString);
            Assert.Equal(37.09024, Settings.playerLat, 4);
            Assert.Equal(-95.712891, Settings.playerLon, 4);
        }

        [Fact]
        public void SearchBox_SnapsTo50AndRedrawsOneLineAroundHome()
        {
            using var h = new Harness();
            // Slider values snap to the nearest 50: 130 / 50 = 2.6 rounds to 3, giving 150, and
            // 320 / 50 = 6.4 rounds to 6, giving 300.
            string s = h.Do("PreferencesSlidersUpdate.searchDistanceSlider = 130", "PreferencesSlidersUpdate.searchDistanceSlider = 320");
            Assert.Contains("search 300", s);
            Assert.Contains("uiSeachDistanceReadout: 300", s);
            // Two slider moves still leave a single gridLine object.
            Assert.Single(GameObject.FindGameObjectsWithTag("gridLine"));
            var line = GameObject.FindGameObjectsWithTag("gridLine")[0].GetComponent<LineRenderer>();
            // Corner 0 has negative x and z and corner 2 positive x and z, so the box spans the
            // map origin.
            Assert.True(line.GetPosition(0).x < 0 && line.GetPosition(0).z < 0 && line.GetPosition(2).x > 0 && line.GetPosition(2).z > 0);
            // The box reaches the search distance both ways, so on the map it is as wide as it is high.
            Assert.Equal(1, (line.GetPosition(2).x - line.GetPosition(0).x) / (line.GetPosition(2).z - line.GetPosition(0).z), 1);

            // With the box hidden and traffic cleared, the slider still snaps 130 to 150 but draws
            // no line; showing the box again brings back one line.
            h.Do("PreferencesSlidersUpdate.HideSearchDistanceBox", "UIController.AUXClearAllTrafficButtonPress", "PreferencesSlidersUpdate.searchDistanceSlider = 130");
            Assert.Empty(GameObject.FindGameObjectsWithTag("gridLine"));
            Assert.Contains("search 150", h.Player.Show());
            h.Do("PreferencesSlidersUpdate.ShowSearchDistanceBox", "PreferencesSlidersUpdate.searchDistanceSlider = 200");
            Assert.Single(GameObject.FindGameObjectsWithTag("gridLine"));
        }

        [Fact]
        public void TimeZoneOfHomeIsAsked_ClockShowsUtc()
        {
            using var h = new Harness();
            var gc = UnityEngine.Object.FindObjectOfType<GameController.GameController>();
            // Offsets are in seconds: -21600 / 3600 is UTC-6 and -25200 / 3600 is UTC-7.
            Assert.Equal(-21600, UnityEngine.Object.FindObjectOfType<GoogleTimeZoneApi>().googleTimeZoneReturn.RawOffset);
            // The offset is that of the reply to this lookup, which completes in a later frame.
            Assert.Equal(-21600, gc.utcOffset);
            string s = h.Do("GoogleCloudGeocodeApi.locationInputField = Denver", "GameController.UpdateNewLocationFromInput");
            Assert.Equal(-25200, UnityEngine.Object.FindObjectOfType<GoogleTimeZoneApi>().googleTimeZoneReturn.RawOffset);
            Assert.Equal(-25200, gc.utcOffset);
            // The clock reads in UTC, not in the home's local time.
            Assert.Matches(@"clock: \S+ \d\d:\d\d UTC", s);
            // Rounded coordinates, shorter than the 4 characters the progress text shows.
            h.Do("GoogleCloudGeocodeApi.latInputField = 47", "GoogleCloudGeocodeApi.lonInputField = -92", "GameController.UpdateNewLocationFromInput");
            // The lookup for those coordinates still completes and sets the offset back to -21600.
            Assert.Equal(-21600, gc.utcOffset);
        }

        [Fact]
        public void Weather_AtOnceAfterHomeChange_ThenEveryInterval()
        {
            using var h = new Harness();
            // With a one-second weather interval, a change of home fetches weather at once; the
            // temperature is shown in kelvin, as served.
            string s = h.Do("GameController.timeToRefreshWx = 1", "GoogleCloudGeocodeApi.locationInputField = Denver", "GameController.UpdateNewLocationFromInput");
            Assert.Contains("status: WEATHER : Denver clear sky 275.4", s);
            // ResetMap writes its own status, so the WEATHER status seen after the 1.5 s wait must
            // come from a new fetch.
            Assert.Contains("status: [ RESETTING MAP - COMPLETE ]", h.Do("UIController.ResetMap"));
            Assert.Contains("status: WEATHER", h.Do("wait 1.5"));
        }

        [Fact]
        public void MapStyleZoomAndReset_AreKeptAndSaved()
        {
            using var h = new Harness();
            // Zoom 9 from the slider applies only once UpdateZoomLevel runs; the style and zoom in
            // the map line both survive a restart.
            string s = h.Do("GameController.MapChangeStyle 5", "MapZoom.mapSlider = 9", "MapZoom.UpdateZoomLevel", "UIController.ResetMap");
            Assert.Contains("status: [ RESETTING MAP - COMPLETE ]", s);
            const string map = "map: mapbox://styles/sample-studio/ck8ro9fo507yb1iqsnllvo2tn zoom 9 centre 37.09024,-95.71289";
            Assert.Contains(map, s);
            h.Restart();
            Assert.Contains(map, h.Player.Show());

            // An unknown style id changes nothing but is saved.
            Assert.Contains(map, h.Do("GameController.MapChangeStyle 9"));
            // The saved style id is 9 even though the map line still shows the earlier style.
            Assert.Equal(9, Settings.currentMapStyle);
        }

        [Fact]
        public void Zoom_KeepsTheCameraOverItsPlace_RestartOpensOverHomeAtTheSavedZoom()
        {
            using var h = new Harness();
            h.Do("GoogleCloudGeocodeApi.locationInputField = Denver", "GameController.UpdateNewLocationFromInput");
            var gc = UnityEngine.Object.FindObjectOfType<GameController.GameController>();
            // The camera is moved off centre so that the zoom can be checked to keep it over the
            // same latitude and longitude.
            gc.cameraContainer.transform.position = new Vector3(300f, 0f, -200f);
            // Converts the camera position to latitude and longitude with the map's current centre
            // and scale, both of which the zoom changes.
            Func<Mapbox.Utils.Vector2d> place = () => Mapbox.Unity.Utilities.VectorExtensions.GetGeoPosition(
                gc.cameraContainer.transform.position, gc.goMap.CenterMercator, gc.goMap.WorldRelativeScale);
            var before = place();
            // Setting the slider alone leaves zoom 4; UpdateZoomLevel below applies the new value.
            Assert.Contains("zoom 4 ", h.Do("MapZoom.mapSlider = 6"));
            Assert.Contains("zoom 6 centre 39.7392,-104.9903", h.Do("MapZoom.UpdateZoomLevel"));
            Assert.Equal(before.x, place().x, 3);
            Assert.Equal(before.y, place().y, 3);

            h.Restart();
            string s = h.Player.Show();
            Assert.Contains("zoom 6 centre 39.7392,-104.9903", s);
            // After the restart the map is centred on home at the saved zoom, and the camera is
            // back at the origin.
            Assert.Contains("camera: (0.0, 0.0, 0.0)", s);
        }

        [Fact]
        public void Globe_PlacesMilitaryTrafficAsMarkers_ThenBackToFlat()
        {
            using var h = new Harness();
            // Switching to the globe loads the round-map scene and records the choice in settings;
            // the military flag is left as it starts, and two markers are placed.
            string s = h.Do("UIController.SwitchToRoundMap", "UIController.AUXRefreshButtonPressed");
            Assert.Contains("== Traffic_RoundMap", s);
            Assert.True(Settings.isRoundMapBool);
            Assert.Contains("globe: 2 markers (ae0001, ae0002)", s);
            // Only x and z are compared, to two decimal places, against the sphere point for 37.3,
            // -95.5 at height 0.
            Vector3 sphere = WPM.Conversion.GetSpherePointFromLatLon(37.3, -95.5, 0);
            Vector3 marker = GameObject.Find("ae0001").transform.position;
            Assert.Equal(sphere.x, marker.x, 2);
            Assert.Equal(sphere.z, marker.z, 2);
            // The next refresh moves the marker to the same point.
            h.Do("UIController.AUXRefreshButtonPressed");
            marker = GameObject.Find("ae0001").transform.position;
            Assert.Equal(sphere.x, marker.x, 2);
            Assert.Equal(sphere.z, marker.z, 2);

            Assert.Contains("== Traffic_FlatMap", h.Do("UIController.SwitchToFlatMap"));
            Assert.False(Settings.isRoundMapBool);
        }

        [Fact]
        public void AirspaceToggleAndLight()
        {
            using var h = new Harness();
            // Two increments and one decrement leave the light at 1.1; one airspace toggle shows
            // 0/2 and a second shows 2/2.
            string s = h.Do("GameController.AirspaceToggleButtonPressed", "GameController.SceneLightInc", "GameController.SceneLightInc", "GameController.SceneLightDec");
            Assert.Contains("light 1.1 | airspace 0/2", s);
            Assert.Contains("airspace 2/2", h.Do("GameController.AirspaceToggleButtonPressed"));
        }

        [Fact]
        public void DeviceLocation_OffEndsAtOnce_OnShowsPosition()
        {
            using var h = new Harness();
            // With DEVICE_LOCATION unset, location services end without a status; once it is set
            // to lat,lon they report that position followed by two zeros.
            Assert.DoesNotContain("status: Location", h.Do("DataController.StartLocationServices"));
            Environment.SetEnvironmentVariable("DEVICE_LOCATION", "39.7392,-104.9903");
            Assert.Contains("status: Location: 39.7392 -104.9903 0 0 ", h.Do("DataController.StartLocationServices"));
        }
    }
}
