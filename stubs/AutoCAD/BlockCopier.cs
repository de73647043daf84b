// Stand-in for AutoCAD's .NET API (Autodesk.AutoCAD.DatabaseServices): blocks copied from other drawings, and xrefs.
using System;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    internal static class BlockCopier
    {
        internal static ObjectId Insert(Database target, string blockName, Database source)
        {
            throw new NotImplementedException("Database.Insert: not yet copied by this stand-in");
        }

        internal static ObjectId AttachXref(Database target, string fileName, string blockName)
        {
            throw new NotImplementedException("AttachXref: not yet attached by this stand-in");
        }

        internal static void DetachXref(Database target, ObjectId xrefId)
        {
            throw new NotImplementedException("DetachXref: not yet detached by this stand-in");
        }
    }
}
