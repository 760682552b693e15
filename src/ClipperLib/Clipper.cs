namespace ClipperLib
{
    /// <summary>
    /// Boolean operations that combine subject and clip polygons, as tagged by PolyType.
    /// </summary>
    public enum ClipType { ctIntersection, ctUnion, ctDifference, ctXor };
    public enum PolyType { ptSubject, ptClip };
    //By far the most widely used winding rules for polygon filling are
    //EvenOdd & NonZero (GDI, GDI+, XLib, OpenGL, Cairo, AGG, Quartz, SVG, Gr32)
    //Others rules include Positive, Negative and ABS_GTR_EQ_TWO (only in OpenGL)
    public enum PolyFillType { pftEvenOdd, pftNonZero, pftPositive, pftNegative };
    /// <summary>
    /// Corner style used when offsetting paths.
    /// </summary>
    public enum JoinType { jtSquare, jtRound, jtMiter };
    public enum EndType {
        etClosedPolygon,
        etClosedLine,
        etOpenButt,
        etOpenSquare,
        etOpenRound,
    };
    /// <summary>
    /// A separate four-value set, distinct from EndType; the values are not interchangeable.
    /// </summary>
    public enum EndType_ { etClosed, etButt, etSquare, etRound };

    internal enum EdgeSide { esLeft, esRight };
    internal enum Direction { dRightToLeft, dLeftToRight };

}
