// Stand-in for AutoCAD's .NET API (Autodesk.AutoCAD.DatabaseServices): offset and split curves.
using System;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    internal static class CurveEdit
    {
        internal static DBObjectCollection Offset(Curve curve, double distance)
        {
            throw new NotImplementedException("GetOffsetCurves: not yet computed by this stand-in");
        }

        internal static DBObjectCollection Split(Curve curve, DoubleCollection parameters)
        {
            throw new NotImplementedException("GetSplitCurves: not yet computed by this stand-in");
        }
    }
}
