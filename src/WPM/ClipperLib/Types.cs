namespace WPM.ClipperLib
{
	public enum ClipType
	{
		ctIntersection,
		ctUnion,
		ctDifference,
		ctXor
	};
	/// <summary>
	/// Subject and clip paths are kept apart because the clip operation is applied to subjects
	/// against clips.
	/// </summary>
	public enum PolyType
	{
		ptSubject,
		ptClip
	};
	//By far the most widely used winding rules for polygon filling are
	//EvenOdd & NonZero (GDI, GDI+, XLib, OpenGL, Cairo, AGG, Quartz, SVG, Gr32)
	//Others rules include Positive, Negative and ABS_GTR_EQ_TWO (only in OpenGL)
	//see http://glprogramming.com/red/chapter11.html
	public enum PolyFillType
	{
		/// <summary>
		/// EvenOdd treats alternate nested rings as holes; NonZero fills any point with a nonzero
		/// winding count.
		/// </summary>
		pftEvenOdd,
		pftNonZero,
		pftPositive,
		pftNegative
	};

	public enum JoinType
	{
		jtSquare,
		jtRound,
		jtMiter
	};
	public enum EndType
	{
		etClosedPolygon,
		etClosedLine,
		etOpenButt,
		etOpenSquare,
		etOpenRound
	};

    /// <summary>
    /// Internal to the clipper; gives the scan direction along a horizontal edge.
    /// </summary>
    enum Direction
    {
        dRightToLeft,
        dLeftToRight
    };

    enum EdgeSide { esLeft, esRight };
}
