// Stand-in for AutoCAD's .NET API (Autodesk.AutoCAD.GraphicsInterface): drawables, the jig's world
// draw, and the material components a Material is built from.
using System.Collections.Generic;
using Autodesk.AutoCAD.Colors;

namespace Autodesk.AutoCAD.GraphicsInterface
{
    public abstract class Drawable
    {
    }

    public class WorldGeometry
    {
        internal readonly List<Drawable> Drawn = new List<Drawable>();

        internal WorldGeometry()
        {
        }

        public bool Draw(Drawable value)
        {
            Drawn.Add(value);
            return true;
        }
    }

    public class WorldDraw
    {
        private readonly WorldGeometry geometry = new WorldGeometry();

        internal WorldDraw()
        {
        }

        public WorldGeometry Geometry
        {
            get { return geometry; }
        }
    }

    public enum Method
    {
        UseCurrent = 0,
        Override = 1
    }

    public enum Mode
    {
        Realistic = 0,
        Advanced = 1
    }

    public enum Source
    {
        Scene = 0,
        File = 1,
        Procedural = 2
    }

    public class MaterialColor
    {
        public MaterialColor(Method method, double factor, EntityColor color)
        {
            Method = method;
            Factor = factor;
            Color = color;
        }

        internal Method Method { get; private set; }
        internal double Factor { get; private set; }
        internal EntityColor Color { get; private set; }
    }

    public class MaterialMap
    {
        public MaterialMap()
        {
        }

        /// <summary>
        /// In this stub texture and mapper are dropped, unlike AutoCAD, whose MaterialMap keeps
        /// them as its Texture and Mapper.
        /// </summary>
        public MaterialMap(Source source, string fileName, object texture, double blendFactor, object mapper)
        {
            Source = source;
            FileName = fileName;
            BlendFactor = blendFactor;
        }

        internal Source Source { get; private set; }
        internal string FileName { get; private set; }
        internal double BlendFactor { get; private set; }
    }

    public class MaterialDiffuseComponent
    {
        public MaterialDiffuseComponent(MaterialColor color, MaterialMap map)
        {
            Color = color;
            Map = map;
        }

        internal MaterialColor Color { get; private set; }
        internal MaterialMap Map { get; private set; }
    }

    public class MaterialSpecularComponent
    {
        public MaterialSpecularComponent(MaterialColor color, MaterialMap map, double gloss)
        {
            Color = color;
            Map = map;
            Gloss = gloss;
        }

        internal MaterialColor Color { get; private set; }
        internal MaterialMap Map { get; private set; }
        internal double Gloss { get; private set; }
    }
}
