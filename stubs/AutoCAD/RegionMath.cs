// Stand-in for AutoCAD's .NET API (Autodesk.AutoCAD.DatabaseServices): region booleans and areas.
using System;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    internal static class RegionMath
    {
        internal static DBObjectCollection CreateFromCurves(DBObjectCollection curves)
        {
            throw new NotImplementedException("Region.CreateFromCurves: not yet computed by this stand-in");
        }

        internal static void Boolean(Region region, BooleanOperationType operation, Region other)
        {
            throw new NotImplementedException("Region.BooleanOperation: not yet computed by this stand-in");
        }

        internal static double Area(Region region)
        {
            throw new NotImplementedException("Region.Area: not yet computed by this stand-in");
        }
    }
}
