// Stand-in for AutoCAD's .NET API (Autodesk.AutoCAD.DatabaseServices): linetypes read from .lin files.
using System;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    internal static class LinetypeFile
    {
        internal static void Load(Database db, string name, string fileName)
        {
            throw new NotImplementedException("LoadLineTypeFile: not yet read by this stand-in");
        }
    }
}
