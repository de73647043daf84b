// Stand-in for AutoCAD's .NET API (Autodesk.AutoCAD.Runtime, Colors, Internal, BoundaryRepresentation):
// command registration as NETLOAD does it, the progress meter on the command line, and ACI colours.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("AcadHost")]
[assembly: InternalsVisibleTo("AcEdPublicDll.Tests")]

namespace Autodesk.AutoCAD.Runtime
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class CommandMethodAttribute : Attribute
    {
        public CommandMethodAttribute(string globalName)
        {
            GlobalName = globalName;
        }

        internal string GlobalName { get; private set; }
    }

    public static class ExtensionLoader
    {
        // 已注册的命令：命令名（不分大小写）→ 方法
        internal static readonly Dictionary<string, MethodInfo> Commands = new Dictionary<string, MethodInfo>(StringComparer.OrdinalIgnoreCase);

        public static void Load(string assemblyPath)
        {
            Assembly asm = Assembly.LoadFrom(assemblyPath);
            foreach (Type type in asm.GetTypes())
            {
                foreach (MethodInfo method in type.GetMethods(BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance))
                {
                    foreach (CommandMethodAttribute attr in method.GetCustomAttributes(typeof(CommandMethodAttribute), false))
                    {
                        Commands[attr.GlobalName] = method;
                    }
                }
            }
        }

        // 按 AutoCAD 的方式运行一个已注册的命令；未知命令返回 false
        internal static bool Invoke(string name)
        {
            MethodInfo method;
            if (!Commands.TryGetValue(name.Trim(), out method))
            {
                return false;
            }
            // Unlike AutoCAD, which creates one instance of the declaring class per document the
            // first time a non-static command runs and reuses it afterwards, this stub builds a
            // fresh instance with the parameterless constructor on every call, so instance fields
            // do not carry over between runs of a command.
            object target = method.IsStatic ? null : Activator.CreateInstance(method.DeclaringType);
            method.Invoke(target, null);
            return true;
        }
    }

    public class ProgressMeter
    {
        private int limit;
        private int position;
        private string title = "";

        public void SetLimit(int max)
        {
            limit = max;
        }

        public void Start(string displayString)
        {
            title = displayString;
            position = 0;
            Console.Out.WriteLine(title);
        }

        public void MeterProgress()
        {
            position++;
            Console.Out.WriteLine(title + " " + position + "/" + limit);
        }

        public void Stop()
        {
            Console.Out.WriteLine(title + " " + position + "/" + limit + " done");
        }
    }
}

namespace Autodesk.AutoCAD.Internal
{
    // CAcadDb.cs imports this namespace without using anything in it.
    internal static class Placeholder
    {
    }
}

namespace Autodesk.AutoCAD.BoundaryRepresentation
{
    // CAcadEntity.Hatch.cs imports this namespace without using anything in it.
    internal static class Placeholder
    {
    }
}

namespace Autodesk.AutoCAD.Colors
{
    public enum ColorMethod
    {
        ByLayer = 192,
        ByBlock = 193,
        ByColor = 194,
        ByAci = 195
    }

    public struct EntityColor
    {
        private readonly byte red;
        private readonly byte green;
        private readonly byte blue;

        public EntityColor(byte red, byte green, byte blue)
        {
            this.red = red;
            this.green = green;
            this.blue = blue;
        }
    }

    public class Color
    {
        private readonly short index;

        private Color(short colorIndex)
        {
            index = colorIndex;
        }

        public static Color FromColorIndex(ColorMethod colorMethod, short colorIndex)
        {
            if (colorMethod == ColorMethod.ByLayer)
            {
                colorIndex = 256;
            }
            else if (colorMethod == ColorMethod.ByBlock)
            {
                colorIndex = 0;
            }
            return new Color(colorIndex);
        }

        public short ColorIndex
        {
            get { return index; }
        }

        public byte Red
        {
            get { return Rgb(index)[0]; }
        }

        public byte Green
        {
            get { return Rgb(index)[1]; }
        }

        public byte Blue
        {
            get { return Rgb(index)[2]; }
        }

        // AutoCAD 索引色（ACI）的 RGB：1-9 为基本色，10-249 按色相 15° 一组、
        // 偶数全饱和奇数半饱和、亮度五级，250-255 为灰阶；0 与 256 按白色给出
        internal static byte[] Rgb(int aci)
        {
            int[] basic = { 0xFFFFFF, 0xFF0000, 0xFFFF00, 0x00FF00, 0x00FFFF, 0x0000FF, 0xFF00FF, 0xFFFFFF, 0x808080, 0xC0C0C0 };
            if (aci <= 0 || aci >= 256)
            {
                return new byte[] { 255, 255, 255 };
            }
            if (aci < 10)
            {
                int c = basic[aci];
                return new byte[] { (byte)(c >> 16), (byte)((c >> 8) & 0xFF), (byte)(c & 0xFF) };
            }
            if (aci >= 250)
            {
                byte g = (byte)(51 + (aci - 250) * 204 / 5);
                return new byte[] { g, g, g };
            }
            double hue = (aci / 10 - 1) * 15.0;
            int step = aci % 10;
            double[] value = { 1.0, 0.65, 0.5, 0.3, 0.15 };
            double v = value[step / 2];
            double s = step % 2 == 0 ? 1.0 : 0.5;
            double[] rgb = new double[3];
            for (int i = 0; i < 3; i++)
            {
                double k = ((i == 0 ? 5 : i == 1 ? 3 : 1) + hue / 60.0) % 6;
                rgb[i] = v - v * s * Math.Max(0, Math.Min(Math.Min(k, 4 - k), 1));
            }
            return new byte[] { (byte)Math.Round(rgb[0] * 255), (byte)Math.Round(rgb[1] * 255), (byte)Math.Round(rgb[2] * 255) };
        }
    }
}
