// Stand-in for AutoCAD's .NET API (Autodesk.AutoCAD.DatabaseServices): linetypes read from .lin files.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace Autodesk.AutoCAD.DatabaseServices
{
    // 从 .lin 文件读出指定线型加入线型表，如 AutoCAD 的 LoadLineTypeFile；
    // 文件按 AutoCAD 的支持路径查找：给出的路径、图纸所在文件夹、本程序集旁的 Support 文件夹
    internal static class LinetypeFile
    {
        internal static void Load(Database db, string name, string fileName)
        {
            string path = Find(db, fileName);
            if (path == null)
            {
                throw new InvalidOperationException("eFileNotFound: " + fileName);
            }
            string[] lines = File.ReadAllLines(path, Encoding.Default);
            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i].Trim();
                if (!line.StartsWith("*"))
                {
                    continue;
                }
                int comma = line.IndexOf(',');
                string lineName = comma < 0 ? line.Substring(1) : line.Substring(1, comma - 1);
                if (!lineName.Trim().Equals(name, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                string pattern = i + 1 < lines.Length ? lines[i + 1].Trim() : "";
                if (!pattern.StartsWith("A,", StringComparison.OrdinalIgnoreCase))
                {
                    throw new InvalidOperationException("eInvalidInput: no pattern for linetype " + name + " in " + path);
                }
                // Every field after "A," is parsed as a number, so complex linetypes with text or
                // shapes in brackets throw here, whereas AutoCAD's LoadLineTypeFile loads them.
                LinetypeTableRecord record = new LinetypeTableRecord
                {
                    Name = lineName.Trim(),
                    Comments = comma < 0 ? "" : line.Substring(comma + 1).Trim(),
                    Dashes = pattern.Substring(2).Split(',').Select(s => double.Parse(s.Trim(), CultureInfo.InvariantCulture)).ToList()
                };
                ((LinetypeTable)Database.Open(db.LinetypeTableId, false)).Add(record);
                return;
            }
            throw new InvalidOperationException("eUndefinedLineType: " + name + " is not in " + path);
        }

        private static string Find(Database db, string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return null;
            }
            if (Path.IsPathRooted(fileName))
            {
                return File.Exists(fileName) ? fileName : null;
            }
            string here = Path.GetDirectoryName(new Uri(typeof(LinetypeFile).Assembly.CodeBase).LocalPath);
            string[] folders =
            {
                string.IsNullOrEmpty(db.FileName) ? null : Path.GetDirectoryName(Path.GetFullPath(db.FileName)),
                Path.Combine(here, "Support")
            };
            return folders.Where(f => f != null).Select(f => Path.Combine(f, fileName)).FirstOrDefault(File.Exists);
        }
    }
}
