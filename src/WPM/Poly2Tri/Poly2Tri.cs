namespace WPM.Poly2Tri
{
    /// <summary>
    /// Forces the triangulation to be:
    /// - 'Unconstrained' without any constraints - Uses 'DTSweep'
    /// - 'Constrained' by constraints (edges) - Uses 'DTSweep'
    /// </summary>
    public enum TriangulationMode
    {
        /// <summary>
        /// Polygon mode triangulates the interior of a closed outline.
        /// </summary>
        Unconstrained,
        Constrained,
        Polygon
    }

    /// <summary>
    /// Forces the triangulation to use a specific algorithm.
    /// - 'DTSweep' - O(n log n), random incremental construction algorithm that produces a CDT but without Steiner points
    /// </summary>
    public enum TriangulationAlgorithm
    {
        DTSweep
    }

    /// <summary>
    /// Enum used in is LeftTurn to define winding order
    /// </summary>
    public enum Orientation
    {
        /// <summary>
        /// Collinear is what an orientation test gives when the three points lie on one line.
        /// </summary>
        CW, CCW, Collinear
    }
}
