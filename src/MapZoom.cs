/*
 * Applies the zoom slider to the map while keeping the camera over the same geographic point, then
 * saves the new zoom to player settings. UpdateZoomLevel reads the camera container's geo position
 * before changing the zoom and converts it back to world space afterward.
 */
using UnityEngine;
using Mapbox.Unity.Map;
using Mapbox.Unity.Utilities;
using UnityEngine.UI;

public class MapZoom : MonoBehaviour
{
    public AbstractMap goMap;
    public int mapZoomLevel;
    public Slider mapSlider;
    public GameController.GameController gameController;
    public DataController.DataController dataController;
    public NewCameraMover newCameraMover;
    

    public void MapZoomDragAcUpdate()
    {
        gameController.heightFactorChangeEvent.Invoke();
        gameController.homeLocationChangeEvent.Invoke();

    }


    public void UpdateZoomLevel()
    {
        Mapbox.Utils.Vector2d mapCenter = newCameraMover.camContainer.transform.position.GetGeoPosition(gameController.goMap.CenterMercator, gameController.goMap.WorldRelativeScale);
        // The slider value is truncated, e.g. 12.8 becomes 12.
        mapZoomLevel = (int)mapSlider.value;
        goMap.SetZoom(mapZoomLevel);
        goMap.UpdateMap(goMap.CenterLatitudeLongitude, mapZoomLevel);
        // Converted after the zoom change, so the same geo point maps to its new world position.
        Mapbox.Utils.Vector2d newWorldPosition = gameController.GetWorldPositionsFromData(mapCenter.x, mapCenter.y);
        newCameraMover.camContainer.transform.SetPositionAndRotation(newWorldPosition.ToVector3xz(), newCameraMover.camContainer.transform.rotation);
        dataController.playerSettings.mapzoom = mapZoomLevel;
        gameController.homeLocationChangeEvent.Invoke();
        dataController.SavePlayerPreferences();
    }
}
