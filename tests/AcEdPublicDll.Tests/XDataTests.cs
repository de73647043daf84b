/*
 * Tests for the extended-data helpers, each run on a freshly opened test drawing. PickLine answers
 * the pick prompt with a point on the drawing's line, so each test works on that line's ObjectId.
 * The tests cover the sample commands loaded from the library's assembly, writing and replacing
 * per-application values, reading by id, entity, handle or handle text, removal, floor-count and
 * ID tags.
 */
using System;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Xunit;

namespace AcEdPublicDll.Tests
{
    public class XDataTests
    {
        private static ObjectId PickLine()
        {
            // The point lies on the line, so getEnt returns the line's id.
            TestDrawing.Input("5,0");
            return CAcadGet.getEnt("pick");
        }

        [Fact]
        public void CommandsAddThenListTheSampleXData()
        {
            TestDrawing.Open(TestDrawing.Line, TestDrawing.Circle);
            ExtensionLoader.Load(typeof(CAcadXdata).Assembly.Location);
            var output = TestDrawing.CaptureOutput();
            // One point is queued for each of the three commands invoked below.
            TestDrawing.Input("5,0", "5,0", "5,0");
            Assert.True(ExtensionLoader.Invoke("addxdata"));
            Assert.True(ExtensionLoader.Invoke("ListXData"));
            Assert.True(ExtensionLoader.Invoke("ListAllXData"));
            string[] lines = output.ToString().Split('\n').Where(l => l.StartsWith("TypeCode=")).ToArray();
            Assert.Equal(16, lines.Length);
            Assert.Equal("TypeCode=1001,Value=实体扩展数据", lines[0].TrimEnd());
            Assert.Equal("TypeCode=1011,Value=(10,10,0)", lines[7].TrimEnd());
            // Each listing command prints the same 8 typed values, so the second half of the
            // output must equal the first.
            Assert.Equal(lines.Take(8), lines.Skip(8));
        }

        [Fact]
        public void CommandOnNothingAsksAgainAndChangesNothingWhenInputEnds()
        {
            TestDrawing.Open(TestDrawing.Line);
            var output = TestDrawing.CaptureOutput();
            // The point hits nothing, so AddXData prompts again; PickLine's point is queued only
            // after the call returns, so the input ends there and nothing is written.
            TestDrawing.Input("50,50");
            CAcadXdata.AddXData();
            ObjectId line = PickLine();
            Assert.Null(CAcadXdata.GetAllXData(line));
            Assert.Equal(2, output.ToString().Split(new[] { "请选择实体来添加扩展数据" }, StringSplitOptions.None).Length - 1);
        }

        [Fact]
        public void AddXDataReplacesOnlyItsOwnApplication()
        {
            TestDrawing.Open(TestDrawing.Line);
            ObjectId line = PickLine();
            CAcadXdata.AddXData(line, "一", "甲", null);
            CAcadXdata.AddXData(line, "二", "乙", null);
            // Writing 甲 again replaces only 甲's value and leaves 乙 as it was.
            CAcadXdata.AddXData(line, "三", "甲", null);
            Assert.Equal("三", CAcadXdata.GetProVal(line, "甲"));
            Assert.Equal("二", CAcadXdata.GetProVal(line, "乙"));
            // Registering returns false for an application name that already exists and true for a
            // new one.
            Assert.False(CAcadXdata.AddRegAppTableRecord("甲", null));
            Assert.True(CAcadXdata.AddRegAppTableRecord("丙", null));

            CAcadXdata.EditAppName(line, new[] { new TypedValue(1001, "乙"), new TypedValue(1000, "改") }, "乙", null);
            Assert.Equal("改", CAcadXdata.GetProVal(line, "乙"));
            // Two applications with one 1001 name and one 1000 value each make 4 values.
            Assert.Equal(4, CAcadXdata.GetAllXData(line).AsArray().Length);
        }

        [Fact]
        public void XDataIsReadByEntityIdAndHandle()
        {
            TestDrawing.Open(TestDrawing.Line);
            ObjectId line = PickLine();
            CAcadXdata.AddLayData(line, "墙");
            Entity ent = CAcadEntity.OpenObject(null, line, OpenMode.ForRead);
            Assert.Equal("墙", CAcadXdata.GetProVal(ent, "所属图层"));
            // The same handle given as a Handle value and as hex text reaches the same line.
            Assert.Equal("墙", CAcadXdata.GetProVal(new Handle(0x1F), "所属图层"));
            Assert.Equal("墙", CAcadXdata.GetProVal("1F", "所属图层"));
            Assert.Equal("", CAcadXdata.GetProVal(line, "无此应用"));
            // An application's block holds its 1001 name and one value; an unknown name gives null
            // here but "" from GetProVal.
            Assert.Equal(2, CAcadXdata.GetXData(line, "所属图层").AsArray().Length);
            Assert.Null(CAcadXdata.GetXData(line, "无此应用"));
        }

        [Fact]
        public void RemoveClearsTheNamedOrEveryApplication()
        {
            TestDrawing.Open(TestDrawing.Line);
            ObjectId line = PickLine();
            CAcadXdata.AddXData(line, "一", "甲", null);
            CAcadXdata.AddXData(line, "二", "乙", null);
            Assert.True(CAcadXdata.RomoveAppName(line, "甲", null));
            Assert.Equal("", CAcadXdata.GetProVal(line, "甲"));
            Assert.Equal("二", CAcadXdata.GetProVal(line, "乙"));
            Assert.True(CAcadXdata.RomoveAllAppName(line, "", null));
            Assert.Null(CAcadXdata.GetAllXData(line));
            // Returns false once there is no data left to remove.
            Assert.False(CAcadXdata.RomoveAllAppName(line, "", null));
        }

        [Theory]
        [InlineData("3", "3", "3")]
        [InlineData("1", "5", "1-5")]
        [InlineData("-1", "2", "-1-2")]
        [InlineData("屋面", "5", "屋面")]
        [InlineData("", "5", "5")]
        public void FloorCountComesFromStartAndEndFloor(string start, string end, string expected)
        {
            TestDrawing.Open(TestDrawing.Line);
            ObjectId line = PickLine();
            if (start != "") CAcadXdata.AddXData(line, start, "起始层", null);
            CAcadXdata.AddXData(line, end, "终止层", null);
            CAcadXdata.AddCSData(line);
            // Traced: 3 and 3 give 3, 1 and 5 give 1-5, a non-numeric start such as 屋面 is kept as
            // is, and a missing start falls back to the end floor.
            Assert.Equal(expected, CAcadXdata.GetProVal(line, "所属层数"));
        }

        [Fact]
        public void IdTagsAreWrittenAndReturned()
        {
            TestDrawing.Open(TestDrawing.Line);
            ObjectId line = PickLine();
            string id = CAcadXdata.AddIdXdata(line, null);
            Assert.Equal(id, CAcadXdata.GetProVal(line, "ID"));
            Assert.True(long.Parse(id) > 0);
            // Writes the same id to the line under 所属对象.
            CAcadXdata.AddIdXdataDist(id, line);
            Assert.Equal(id, CAcadXdata.GetProVal(line, "所属对象"));
        }
    }
}
