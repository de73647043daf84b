// The example host does AutoCAD's part and no more: it opens the drawing named on its command line,
// loads AcEdPublicDll as NETLOAD does, then reads command names from standard input and runs them.
using System;
using System.IO;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;

namespace AcadHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            DocumentCollection docs = Application.DocumentManager;
            if (args.Length > 0)
            {
                docs.Open(Path.GetFullPath(args[0]), false);
            }
            string library = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AcEdPublicDll.dll");
            ExtensionLoader.Load(library);
            Console.Out.WriteLine("Drawing: " + (args.Length > 0 ? args[0] : "(new)") + "; loaded " + library);
            while (true)
            {
                Console.Out.Write("\nCommand: ");
                string line = Editor.ReadLine();
                if (line == null)
                {
                    Console.Out.WriteLine();
                    return 0;
                }
                string name = line.Trim();
                if (name.Length == 0)
                {
                    continue;
                }
                if (!ExtensionLoader.Invoke(name))
                {
                    Console.Out.Write("Unknown command \"" + name.ToUpperInvariant() + "\".  Press F1 for help.");
                }
            }
        }
    }
}
