// Stand-in for AutoCAD's .NET API (Autodesk.AutoCAD.EditorInput): the command line. Each prompt reads
// one line of standard input (after any text queued by SendStringToExecute); messages go to standard output.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.EditorInput
{
    public enum PromptStatus
    {
        Cancel = -5002,
        None = 5000,
        Error = -5001,
        Keyword = -5005,
        Modeless = 5027,
        Other = 5028,
        OK = 5100
    }

    public enum SamplerStatus
    {
        OK = 0,
        NoChange = 1,
        Cancel = 2
    }

    public enum CursorType
    {
        NoSpecialCursor = 0,
        Crosshair = 1,
        RectangularCursor = 2,
        RubberBand = 3
    }

    [Flags]
    public enum UserInputControls
    {
        GovernedByOrthoMode = 1,
        NullResponseAccepted = 2,
        DontEchoCancelForCtrlC = 4,
        DontUpdateLastPoint = 8,
        NoDwgLimitsChecking = 16,
        NoZeroResponseAccepted = 32,
        NoNegativeResponseAccepted = 64,
        Accept3dCoordinates = 128
    }

    public class KeywordCollection
    {
        private readonly List<string[]> keywords = new List<string[]>();

        internal KeywordCollection()
        {
        }

        public string Default { internal get; set; }

        public void Add(string globalName)
        {
            Add(globalName, globalName, globalName);
        }

        public void Add(string globalName, string localName, string displayName)
        {
            keywords.Add(new[] { globalName, localName, displayName });
        }

        // 输入与关键字的全局名、本地名相同，或是本地名中大写字母部分（AutoCAD 的缩写）时取该关键字的全局名
        internal string Match(string input)
        {
            foreach (string[] k in keywords)
            {
                string abbreviation = new string(k[1].Where(char.IsUpper).ToArray());
                if (string.Equals(input, k[0], StringComparison.OrdinalIgnoreCase) || string.Equals(input, k[1], StringComparison.OrdinalIgnoreCase)
                    || (abbreviation.Length > 0 && string.Equals(input, abbreviation, StringComparison.OrdinalIgnoreCase)))
                {
                    return k[0];
                }
            }
            return null;
        }
    }

    public class PromptResult
    {
        internal PromptResult(PromptStatus status, string stringResult)
        {
            Status = status;
            StringResult = stringResult;
        }

        public PromptStatus Status { get; private set; }
        public string StringResult { get; private set; }
    }

    public class PromptPointResult : PromptResult
    {
        internal PromptPointResult(PromptStatus status, string stringResult, Point3d value)
            : base(status, stringResult)
        {
            Value = value;
        }

        public Point3d Value { get; private set; }
    }

    public class PromptEntityResult : PromptResult
    {
        internal PromptEntityResult(PromptStatus status, ObjectId id, Point3d picked)
            : base(status, null)
        {
            ObjectId = id;
            PickedPoint = picked;
        }

        public ObjectId ObjectId { get; private set; }
        public Point3d PickedPoint { get; private set; }
    }

    public class PromptDoubleResult : PromptResult
    {
        internal PromptDoubleResult(PromptStatus status, double value)
            : base(status, null)
        {
            Value = value;
        }

        public double Value { get; private set; }
    }

    public class PromptSelectionResult : PromptResult
    {
        internal PromptSelectionResult(PromptStatus status, SelectionSet value)
            : base(status, null)
        {
            Value = value;
        }

        public SelectionSet Value { get; private set; }
    }

    public class PromptPointOptions
    {
        private readonly KeywordCollection keywords = new KeywordCollection();

        public PromptPointOptions(string message)
        {
            Message = message;
        }

        public string Message { internal get; set; }

        public KeywordCollection Keywords
        {
            get { return keywords; }
        }

        public bool AllowNone { internal get; set; }
        public bool UseBasePoint { internal get; set; }
        public Point3d BasePoint { internal get; set; }
    }

    public class PromptEntityOptions
    {
        public PromptEntityOptions(string message)
        {
            Message = message;
        }

        internal string Message { get; private set; }
    }

    public class PromptStringOptions
    {
        public PromptStringOptions(string message)
        {
            Message = message;
        }

        internal string Message { get; private set; }
    }

    public class PromptKeywordOptions
    {
        private readonly KeywordCollection keywords = new KeywordCollection();

        public PromptKeywordOptions(string message)
        {
            Message = message;
        }

        internal string Message { get; private set; }

        public KeywordCollection Keywords
        {
            get { return keywords; }
        }

        public bool AllowNone { internal get; set; }
    }

    public class PromptSelectionOptions
    {
        public string MessageForAdding { internal get; set; }
    }

    public class SelectedObject
    {
        internal SelectedObject(ObjectId id)
        {
            ObjectId = id;
        }

        public ObjectId ObjectId { get; private set; }
    }

    public class SelectionSet : IEnumerable
    {
        private readonly List<ObjectId> ids;

        internal SelectionSet(IEnumerable<ObjectId> ids)
        {
            this.ids = ids.Distinct().ToList();
        }

        public ObjectId[] GetObjectIds()
        {
            return ids.ToArray();
        }

        public IEnumerator GetEnumerator()
        {
            return ids.Select(id => new SelectedObject(id)).GetEnumerator();
        }
    }

    public class SelectionFilter
    {
        public SelectionFilter(TypedValue[] value)
        {
            Values = value;
        }

        internal TypedValue[] Values { get; private set; }

        internal bool Matches(Entity entity)
        {
            return FilterMatcher.Matches(Values, entity);
        }
    }

    public class InputPointContext
    {
        private readonly FullSubentityPath[] picked;

        internal InputPointContext(FullSubentityPath[] picked)
        {
            this.picked = picked;
        }

        public FullSubentityPath[] GetPickedEntities()
        {
            return picked;
        }
    }

    public class PointMonitorEventArgs : EventArgs
    {
        private readonly InputPointContext context;

        internal PointMonitorEventArgs(InputPointContext context)
        {
            this.context = context;
        }

        internal string ToolTipText = "";

        public InputPointContext Context
        {
            get { return context; }
        }

        public void AppendToolTipText(string value)
        {
            ToolTipText += value;
        }
    }

    public delegate void PointMonitorEventHandler(object sender, PointMonitorEventArgs e);

    public abstract class Jig
    {
        internal abstract SamplerStatus Sample(JigPrompts prompts);
        internal abstract void Refresh();
    }

    public abstract class EntityJig : Jig
    {
        /// <summary>
        /// The entity argument is dropped here, whereas AutoCAD's EntityJig keeps it and hands it
        /// back through an Entity property, which this stub does not have.
        /// </summary>
        protected EntityJig(Entity entity)
        {
        }

        protected abstract SamplerStatus Sampler(JigPrompts prompts);

        protected abstract bool Update();

        internal override SamplerStatus Sample(JigPrompts prompts)
        {
            return Sampler(prompts);
        }

        internal override void Refresh()
        {
            Update();
        }
    }

    public abstract class DrawJig : Jig
    {
        protected abstract bool WorldDraw(Autodesk.AutoCAD.GraphicsInterface.WorldDraw draw);

        protected abstract SamplerStatus Sampler(JigPrompts prompts);

        internal override SamplerStatus Sample(JigPrompts prompts)
        {
            return Sampler(prompts);
        }

        internal override void Refresh()
        {
            WorldDraw(new Autodesk.AutoCAD.GraphicsInterface.WorldDraw());
        }
    }

    public class JigPromptPointOptions
    {
        private readonly KeywordCollection keywords = new KeywordCollection();

        public JigPromptPointOptions()
        {
        }

        public JigPromptPointOptions(string message)
        {
            Message = message;
        }

        public string Message { internal get; set; }
        public UserInputControls UserInputControls { internal get; set; }
        public CursorType Cursor { internal get; set; }
        public bool UseBasePoint { internal get; set; }
        public Point3d BasePoint { internal get; set; }

        public KeywordCollection Keywords
        {
            get { return keywords; }
        }
    }

    public class JigPrompts
    {
        private readonly Editor editor;

        internal JigPrompts(Editor editor)
        {
            this.editor = editor;
        }

        // 本次拖动最后读到的输入
        internal PromptPointResult Last { get; private set; }

        // 拖动时读取一个点或关键字
        public PromptPointResult AcquirePoint(JigPromptPointOptions options)
        {
            // Each call waits for one typed line, unlike AutoCAD, where the jig calls AcquirePoint
            // again and again with the cursor position as the mouse moves. Of the options, only
            // Message, Keywords and the NullResponseAccepted flag are used here, so Cursor,
            // UseBasePoint, BasePoint and the other UserInputControls flags have no effect.
            bool allowNone = (options.UserInputControls & UserInputControls.NullResponseAccepted) != 0;
            Last = editor.ReadPoint(options.Message, options.Keywords, allowNone);
            return Last;
        }
    }

    public class Editor
    {
        private readonly Document document;
        private ObjectId[] implied = new ObjectId[0];

        internal Editor(Document document)
        {
            this.document = document;
        }

        public Document Document
        {
            get { return document; }
        }

        public event PointMonitorEventHandler PointMonitor;

        // SendStringToExecute 排入的命令行文字，先于标准输入读取
        internal static readonly Queue<string> Pending = new Queue<string>();

        internal static string ReadLine()
        {
            if (Pending.Count > 0)
            {
                return Pending.Dequeue();
            }
            string line = Console.In.ReadLine();
            if (line != null)
            {
                Console.Out.WriteLine(line);
            }
            return line;
        }

        private static bool IsCancel(string line)
        {
            return line == null || line.Trim() == "*Cancel*";
        }

        // 显示提示、读一行回答：输入结束或 *Cancel* 时为 null，否则为去掉首尾空白的回答
        internal string Ask(string message)
        {
            WriteMessage("\n" + message);
            string line = ReadLine();
            return IsCancel(line) ? null : line.Trim();
        }

        public void WriteMessage(string message)
        {
            Console.Out.Write(message);
        }

        /// <summary>
        /// Does nothing in this stub, whereas AutoCAD's Regen regenerates the drawing display.
        /// </summary>
        public void Regen()
        {
        }

        internal static bool TryParsePoint(string text, out Point3d point)
        {
            point = new Point3d();
            string[] parts = text.Split(',');
            double[] v = new double[3];
            if (parts.Length < 2 || parts.Length > 3)
            {
                return false;
            }
            for (int i = 0; i < parts.Length; i++)
            {
                if (!double.TryParse(parts[i].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out v[i]))
                {
                    return false;
                }
            }
            point = new Point3d(v[0], v[1], v[2]);
            return true;
        }

        // 读一个点：允许空回答时空行为 None（回车），否则再问；关键字为 Keyword，输入结束或 *Cancel* 为 Cancel
        internal PromptPointResult ReadPoint(string message, KeywordCollection keywords, bool allowNone)
        {
            while (true)
            {
                string line = Ask(message);
                if (line == null)
                {
                    return new PromptPointResult(PromptStatus.Cancel, null, new Point3d());
                }
                if (line.Length == 0 && allowNone)
                {
                    return new PromptPointResult(PromptStatus.None, "", new Point3d());
                }
                string keyword = keywords.Match(line);
                if (keyword != null)
                {
                    return new PromptPointResult(PromptStatus.Keyword, keyword, new Point3d());
                }
                Point3d point;
                if (TryParsePoint(line, out point))
                {
                    RaisePointMonitor(point);
                    return new PromptPointResult(PromptStatus.OK, null, point);
                }
                WriteMessage("\nPoint or option keyword required.");
            }
        }

        public PromptPointResult GetPoint(PromptPointOptions options)
        {
            return ReadPoint(options.Message, options.Keywords, options.AllowNone);
        }

        // 拾取框：当前视图高度的百分之一
        internal double Aperture
        {
            get { return Convert.ToDouble(document.GetVariable("VIEWSIZE")) / 100; }
        }

        // 点下的实体：当前空间中距离在拾取框内的，最近的在前；关闭或冻结图层上的不可拾取
        internal List<ObjectId> EntitiesAt(Point3d point)
        {
            List<KeyValuePair<double, ObjectId>> hits = new List<KeyValuePair<double, ObjectId>>();
            double aperture = Aperture;
            foreach (Entity ent in Selector.Visible(document.Database))
            {
                double d;
                try
                {
                    d = ent.DistanceTo(point);
                }
                catch (InvalidOperationException)
                {
                    continue;
                }
                if (d <= aperture)
                {
                    hits.Add(new KeyValuePair<double, ObjectId>(d, ent.ObjectId));
                }
            }
            return hits.OrderBy(h => h.Key).Select(h => h.Value).ToList();
        }

        /// <summary>
        /// Raised once for each typed point that is accepted, with the entities found under that
        /// point. AutoCAD instead raises PointMonitor again and again as the cursor moves. Tooltip
        /// text added by the handlers is printed as a line of command-line text rather than shown
        /// at the cursor.
        /// </summary>
        private void RaisePointMonitor(Point3d point)
        {
            if (PointMonitor == null)
            {
                return;
            }
            FullSubentityPath[] picked = EntitiesAt(point).Select(id => new FullSubentityPath(new[] { id }, new SubentityId(SubentityType.Null, 0))).ToArray();
            PointMonitorEventArgs e = new PointMonitorEventArgs(new InputPointContext(picked));
            PointMonitor(this, e);
            if (e.ToolTipText.Length > 0)
            {
                WriteMessage("\n" + e.ToolTipText);
            }
        }

        public PromptEntityResult GetEntity(string message)
        {
            return GetEntity(new PromptEntityOptions(message));
        }

        // 以点选实体：点下无实体或实体在锁定图层上时再问一次，如 AutoCAD
        public PromptEntityResult GetEntity(PromptEntityOptions options)
        {
            while (true)
            {
                string line = Ask(options.Message);
                if (line == null)
                {
                    return new PromptEntityResult(PromptStatus.Cancel, ObjectId.Null, new Point3d());
                }
                if (line.Length == 0)
                {
                    return new PromptEntityResult(PromptStatus.None, ObjectId.Null, new Point3d());
                }
                Point3d point;
                if (!TryParsePoint(line, out point))
                {
                    WriteMessage("\nPoint or option keyword required.");
                    continue;
                }
                RaisePointMonitor(point);
                List<ObjectId> hits = EntitiesAt(point);
                if (hits.Count > 0 && Selector.LayerOf(document.Database, hits[0]).IsLocked)
                {
                    WriteMessage("\nThe object is on a locked layer.");
                    continue;
                }
                if (hits.Count > 0)
                {
                    return new PromptEntityResult(PromptStatus.OK, hits[0], point);
                }
                WriteMessage("\nNothing selected.");
            }
        }

        /// <summary>
        /// The whole line, spaces included and untrimmed, becomes the result, and this stub has no
        /// AllowSpaces option. AutoCAD's GetString ends the answer at the first space unless
        /// AllowSpaces is set.
        /// </summary>
        public PromptResult GetString(PromptStringOptions options)
        {
            WriteMessage("\n" + options.Message);
            string line = ReadLine();
            if (IsCancel(line))
            {
                return new PromptResult(PromptStatus.Cancel, null);
            }
            return new PromptResult(PromptStatus.OK, line);
        }

        public PromptDoubleResult GetDouble(string message)
        {
            while (true)
            {
                string line = Ask(message);
                if (line == null)
                {
                    return new PromptDoubleResult(PromptStatus.Cancel, 0);
                }
                if (line.Length == 0)
                {
                    return new PromptDoubleResult(PromptStatus.None, 0);
                }
                double value;
                if (double.TryParse(line, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                {
                    return new PromptDoubleResult(PromptStatus.OK, value);
                }
                WriteMessage("\nRequires numeric value.");
            }
        }

        public PromptResult GetKeywords(PromptKeywordOptions options)
        {
            while (true)
            {
                string line = Ask(options.Message);
                if (line == null)
                {
                    return new PromptResult(PromptStatus.Cancel, null);
                }
                if (line.Length == 0)
                {
                    if (!string.IsNullOrEmpty(options.Keywords.Default))
                    {
                        return new PromptResult(PromptStatus.OK, options.Keywords.Default);
                    }
                    if (options.AllowNone)
                    {
                        return new PromptResult(PromptStatus.None, "");
                    }
                }
                string keyword = options.Keywords.Match(line);
                if (keyword != null)
                {
                    return new PromptResult(PromptStatus.OK, keyword);
                }
                WriteMessage("\nInvalid option keyword.");
            }
        }

        public PromptSelectionResult GetSelection(PromptSelectionOptions options)
        {
            return GetSelection(options, null);
        }

        public PromptSelectionResult GetSelection(PromptSelectionOptions options, SelectionFilter filter)
        {
            return Selector.Interactive(this, options.MessageForAdding ?? "Select objects", filter);
        }

        public PromptSelectionResult SelectAll()
        {
            return SelectAll(null);
        }

        // 如 (ssget "X")：模型与图纸空间中所有未删除的实体，含关闭、冻结图层上的和不可见的
        public PromptSelectionResult SelectAll(SelectionFilter filter)
        {
            return Selector.Result(Selector.All(document.Database), filter);
        }

        public PromptSelectionResult SelectWindow(Point3d pt1, Point3d pt2)
        {
            return SelectWindow(pt1, pt2, null);
        }

        public PromptSelectionResult SelectWindow(Point3d pt1, Point3d pt2, SelectionFilter filter)
        {
            return Selector.Result(Selector.Window(document.Database, Selector.Rectangle(pt1, pt2), false), filter);
        }

        public PromptSelectionResult SelectCrossingWindow(Point3d pt1, Point3d pt2)
        {
            return SelectCrossingWindow(pt1, pt2, null);
        }

        public PromptSelectionResult SelectCrossingWindow(Point3d pt1, Point3d pt2, SelectionFilter filter)
        {
            return Selector.Result(Selector.Window(document.Database, Selector.Rectangle(pt1, pt2), true), filter);
        }

        public PromptSelectionResult SelectWindowPolygon(Point3dCollection polygon)
        {
            return SelectWindowPolygon(polygon, null);
        }

        public PromptSelectionResult SelectWindowPolygon(Point3dCollection polygon, SelectionFilter filter)
        {
            return Selector.Result(Selector.Window(document.Database, polygon.ToArray(), false), filter);
        }

        public PromptSelectionResult SelectCrossingPolygon(Point3dCollection polygon)
        {
            return SelectCrossingPolygon(polygon, null);
        }

        public PromptSelectionResult SelectCrossingPolygon(Point3dCollection polygon, SelectionFilter filter)
        {
            return Selector.Result(Selector.Window(document.Database, polygon.ToArray(), true), filter);
        }

        public PromptSelectionResult SelectImplied()
        {
            return Selector.Result(implied.Where(id => id.IsValid && !id.IsErased), null);
        }

        public void SetImpliedSelection(ObjectId[] selectedObjects)
        {
            implied = selectedObjects ?? new ObjectId[0];
        }

        // 拖动：每读一个输入由 Sampler 取得，再更新图形；取得的输入结束拖动
        public PromptResult Drag(Jig jig)
        {
            return JigRunner.Drag(this, jig);
        }

        // 设为当前视图：视图的宽和高都要显示下，故视图高度取 Height 与按屏幕宽高比换算的 Width 中大者
        public void SetCurrentView(ViewTableRecord value)
        {
            Point2d screen = (Point2d)document.GetVariable("SCREENSIZE");
            document.SetVariable("VIEWCTR", new Point3d(value.CenterPoint.X, value.CenterPoint.Y, 0));
            document.SetVariable("VIEWSIZE", Math.Max(value.Height, value.Width * screen.Y / screen.X));
        }
    }
}
