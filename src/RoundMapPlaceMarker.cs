/*
 * Drops a sprite marker onto the WPM globe at a latitude, longitude and altitude, flies the view
 * to it and stops auto-rotation. Every call creates a new marker object.
 */
using UnityEngine;
using WPM;


public class RoundMapPlaceMarker : MonoBehaviour
{

    public void CreateAcMarker(float latitude, float longitude, float altitude)
    {
        
        WorldMapGlobe globe = WorldMapGlobe.instance;
        // Set new marker at lat/lon
        Vector3 dropPosition = Conversion.GetSpherePointFromLatLon(latitude, longitude, altitude);

        // A fresh GameObject is built for each call, so markers build up on the globe.
        GameObject marker = new GameObject();
        marker.AddComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("ADSBXspriteSheet1"); ;
        globe.AddMarker(marker, dropPosition, 0.02f, true, 0.1f, false, true);

        // fly to the marker we just created
        globe.FlyToLocation(dropPosition, 4, 0.4f, 0,0);
        globe.autoRotationSpeed = 0f;
        
    }
}
