using UnityEngine;

namespace WPM
{
    public enum EDITING_COUNTRY_FILE { COUNTRY_HIGHDEF, COUNTRY_LOWDEF }
    public enum EDITING_MODE { COUNTRIES, PROVINCES }

    /// <summary>
    /// Texture plus the UV sub-rectangle it covers and the shader property it is bound to; as a
    /// struct it is copied on assignment, so edits to a copy do not reach the stored value.
    /// </summary>
    public struct EarthTexture
    {
        public Texture2D texture;
        public Vector4 uvRect;
        public string shaderTextureName;
    }

    public enum FRONTIERS_DETAIL {
        /// <summary>
        /// Minimal detail version. Produces less batches.
        /// </summary>
        Low,
        /// <summary>
        /// Higher detail version. Produce more fragments/batches.
        /// </summary>
        High
    };

    /// <summary>
    /// Custom means a caller-chosen line width, while Thin keeps the default.
    /// </summary>
    public enum FRONTIERS_THICKNESS {
        Thin,
        Custom
    };

    public enum GRID_MODE {
        /// <summary>
        /// Paints grid lines above the map countries and frontiers.
        /// </summary>
        OVERLAY,
        /// <summary>
        /// Clips grid lines against cells included in the country/province objects.
        /// </summary>
        MASKED
    }

    public enum GRID_STYLE {
        /// <summary>
        /// Basic style, only grid lines.
        /// </summary>
        Wireframe,
        /// <summary>
        /// Shaded style uses the current countries/provinces colors to make them easier to see.
        /// </summary>
        Shaded,
        /// <summary>
        /// Wireframe style but grid lines use the color of adjacent country/province they touch.
        /// </summary>
        ShadedWireframe
    }

    /// <summary>
    /// NotUsed sits last, so the quality levels keep their ordinal values 0 to 2.
    /// </summary>
    public enum LABELS_QUALITY {
        Low,
        Medium,
        High,
        NotUsed
    };

    public enum LABELS_RENDER_METHOD
    {
        Blended,
        WorldSpace
    }

    public enum MARKER_TYPE
    {
        CIRCLE,
        CIRCLE_PROJECTED,
        QUAD
    }

    public enum NAVIGATION_MODE
    {
        EARTH_ROTATES,
        CAMERA_ROTATES
    }

    public enum OPERATION_MODE
    {
        /// <summary>
        /// Selects an entity (country or province)
        /// </summary>
        SELECTION,
        /// <summary>
        /// Changes shape of current selected entity
        /// </summary>
        RESHAPE,
        /// <summary>
        /// Creates a new entity (country or province)
        /// </summary>
        CREATE,
        /// <summary>
        /// Undos previous action
        /// </summary>
        UNDO,
        /// <summary>
        /// Confirms current action and offers some (local) visual feedback on the completed action
        /// </summary>
        CONFIRM
    }

    public enum RESHAPE_CITY_TOOL
    {
        MOVE,
        DELETE
    }

    public enum RESHAPE_MOUNT_POINT_TOOL
    {
        MOVE,
        DELETE
    }

    public enum ROTATION_AXIS_ALLOWED
    {
        BOTH_AXIS,
        X_AXIS_ONLY,
        Y_AXIS_ONLY
    }

    public enum SKYBOX_STYLE
    {
        /// <summary>
        /// User provided skybox material.
        /// </summary>
        UserDefined,
        /// <summary>
        /// Black sky with stars.
        /// </summary>
        Basic,
        /// <summary>
        /// Milky skybox.
        /// </summary>
        MilkyWay,
        /// <summary>
        /// Simulate real time by showing day/night sides of the planet.
        /// </summary>
        DualSkybox
    }

    /// <summary>
    /// TextMeshPro is only usable when the Text Mesh Pro package is present in the project.
    /// </summary>
    public enum TEXT_ENGINE
    {
        /// <summary>
        /// Use standard 3D Text Mesh engine
        /// </summary>
        TextMeshStandard,
        /// <summary>
        /// Use Text Mesh Pro engine
        /// </summary>
        TextMeshPro
    }

    /// <summary>
    /// A tile moves forward through these states in order; Inactive is the default value of a new
    /// field.
    /// </summary>
    public enum TILE_LOAD_STATUS
    {
        Inactive,
        InQueue,
        Loading,
        Loaded
    }

    /// <summary>
    /// Unknown is the default value, meaning the tile's origin has not been set yet.
    /// </summary>
    public enum TILE_SOURCE
    {
        Unknown,
        Online,
        Cache,
        Resources,
    }

    /// <summary>
    /// SphereCoordinates are positions on a unit sphere centred at the origin, so they do not share
    /// a scale with the degree-based units.
    /// </summary>
    public enum UNIT_TYPE
    {
        /// <summary>
        /// Use degrees, ie. 180, -90.69 (North Pole = 90, South Pole = -90)
        /// </summary>
        Degrees,
        /// <summary>
        /// Use latitute and longitude numeric values as used in GPS longitude-latitude points (North Pole = 90, South Pole = -90)
        /// </summary>
        DecimalDegrees,
        /// <summary>
        /// Use coordinates of a sphere with center in (0,0,0) and radius of 1 (North Pole = 180, South Pole = 0)
        /// </summary>
        SphereCoordinates
    }

    public enum ZOOM_MODE
    {
        EARTH_MOVES,
        CAMERA_MOVES
    }

    /// <summary>
    /// General delegate for WPM events
    /// </summary>
public delegate void SimpleEvent ();

    /// <summary>
    /// Returns the shared instance equal to the given point, letting equal points be reused.
    /// </summary>
    public delegate Point GetCachedPointDelegate(Point point);

    public delegate void GridCellEvent(int cellIndex);

    public delegate void ProvinceEvent(int provinceIndex, int regionIndex);
    /// <summary>
    /// Setting ignoreProvince to true through the ref parameter tells the caller to skip entering
    /// that province.
    /// </summary>
    public delegate void ProvinceBeforeEnter(int provinceIndex, int regionIndex, ref bool ignoreProvince);

    /// <summary>
    /// The returned int is the crossing cost the search uses for that cell.
    /// </summary>
    public delegate int PathFindingEvent(int cellIndex);

    public delegate void TileEvent(TileInfo ti);
    /// <summary>
    /// Returns true when it supplies the tile itself through texture; on false, error may carry the
    /// reason.
    /// </summary>
    public delegate bool TileRequestEvent(int zoomLevel, int x, int y, out Texture2D texture, out string error);
    /// <summary>
    /// Returns the URL to use, so a handler can rewrite the default one built for that server and
    /// tile.
    /// </summary>
    public delegate string TileURLRequestEvent(string url, TILE_SERVER server, int zoomLevel, int x, int y);
    public delegate void TileMapVisibleEvent(System.Collections.Generic.List<TileInfo> visibleTiles);

    /// <summary>
    /// Raised while dragging and once more with finishedSelection true when the rectangle is
    /// released.
    /// </summary>
    public delegate void RectangleSelectionEvent(Vector3 startPosition, Vector3 endPosition, bool finishedSelection);

    public delegate void GlobeEvent(Vector3 sphereLocation);
    /// <summary>
    /// mouseButtonIndex follows the input button numbering, for example 0 for the left button.
    /// </summary>
    public delegate void GlobeClickEvent(Vector3 sphereLocation, int mouseButtonIndex);

    public delegate void ZoomEvent(float zoomLevel);

    /// <summary>
    /// Lets the caller supply the ray used for picking instead of the one built from the pointer.
    /// </summary>
    public delegate Ray RaycastEvent();

    public delegate void LineEvent(LineMarkerAnimator lma);
}
