using System;
using System.Diagnostics.CodeAnalysis;

namespace AcEdPublicDll
{
    public enum ClipType { ctIntersection, ctUnion, ctDifference, ctXor };
    public enum PolyType { ptSubject, ptClip };
    //By far the most widely used winding rules for polygon filling are EvenOdd
    //and NonZero (GDI, GDI+, XLib, OpenGL, Cairo, AGG, Quartz, SVG, Gr32) 
    //Others rules include Positive, Negative and ABS_GTR_EQ_TWO (only in OpenGL)
    //see http://glprogramming.com/red/chapter11.html
    public enum PolyFillType { pftEvenOdd, pftNonZero };

    internal enum Direction { dRightToLeft, dLeftToRight };
    internal enum EdgeSide { esLeft, esRight };
    internal enum Position { pFirst, pMiddle, pSecond };

    /// <summary>
    /// Bit flags: ipBoth is ipLeft | ipRight (1 | 2 = 3), so check one side with a bitwise AND, not
    /// equality.
    /// </summary>
    [Flags]
    internal enum Protects { ipNone = 0, ipLeft = 1, ipRight = 2, ipBoth = 3 };

}
