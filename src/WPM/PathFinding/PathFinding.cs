using System;
using UnityEngine;

namespace WPM.PathFinding {
    /// <summary>
    /// Values start at 1, so the default 0 matches none of the formulas.
    /// </summary>
    public enum HeuristicFormula
    {
        SphericalDistance = 1,
        Euclidean = 2,
        EuclideanNoSQR = 3
    }

    public enum HiddenCellsFilterMode
    {
        /// <summary>
        /// Uses only visible cells (default option)
        /// </summary>
        OnlyUseVisibleCells,
        /// <summary>
        /// Uses only hidden cells
        /// </summary>
        OnlyUseHiddenCells,
        /// <summary>
        /// Uses visible and hidden cells
        /// </summary>
        UseAllCells
    }

    /// <summary>
    /// Cell crossing event used in Globe.FindPath()
    /// </summary>
    public delegate int OnCellCross(int location);


    /// <summary>
    /// Per-cell search record. F is G, the cost so far, plus H, the heuristic estimate; PIndex is
    /// the parent cell index used to walk the path back.
    /// </summary>
    public struct PathFinderNode {
        public int F;
        public int G;
        public int H;
        public int index;
        public int PIndex;
    }
    

    /// <summary>
    /// Flags lets one node carry several states at once, for example Start | Open = 5.
    /// </summary>
    [Flags]
    public enum PathFinderNodeType {
        Start = 1, End = 2, Open = 4, Close = 8, Current = 16, Path = 32
    };
   
}
