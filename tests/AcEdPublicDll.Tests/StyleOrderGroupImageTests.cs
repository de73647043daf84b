/*
 * Exercises the library's AutoCAD database helpers on small DXF drawings opened through
 * TestDrawing: text styles and their fonts, draw order, groups, materials and raster images. Each
 * test opens a fresh current drawing first, so helpers given a null database act on that drawing.
 * ModelSpace returns entity ids that the tests index as e[0], e[1] and so on. The text style test
 * also writes a registry Location value and .shx files, so font paths can be compared with a known
 * folder.
 */
using System;
using System.Collections.Generic;
using Bitmap = System.Drawing.Bitmap;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Microsoft.Win32;
using Xunit;

namespace AcEdPublicDll.Tests
{
    public class StyleOrderGroupImageTests
    {
        /// <summary>
        /// The tests treat e[i] as the i-th entity passed to TestDrawing.Open.
        /// </summary>
        private static ObjectId[] ModelSpace(Document doc)
        {
            return CAcadDb.itorDb(doc).Cast<ObjectId>().ToArray();
        }

        /// <summary>
        /// Keeps the argument order; no arguments gives an empty collection.
        /// </summary>
        private static ObjectIdCollection Collection(params ObjectId[] ids)
        {
            ObjectIdCollection c = new ObjectIdCollection();
            foreach (ObjectId id in ids)
            {
                c.Add(id);
            }
            return c;
        }

        // AutoCAD 安装程序写的注册表键，指向一个带 Fonts\*.shx（空白占位文件）的文件夹
        private static string FakeCadInstall()
        {
            string cad = Path.Combine(TestDrawing.Folder, "AutoCAD 2008");
            Directory.CreateDirectory(Path.Combine(cad, "Fonts"));
            File.WriteAllBytes(Path.Combine(cad, "Fonts", "txt.shx"), new byte[0]);
            File.WriteAllBytes(Path.Combine(cad, "Fonts", "gbcbig.shx"), new byte[0]);
            // Mono keeps its registry in files under MONO_REGISTRY_PATH, so pointing it into the
            // test folder before creating the key keeps the write there.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(TestDrawing.Folder, "registry"));
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Autodesk\AutoCAD\R17.1\ACAD-6001:804"))
            {
                key.SetValue("Location", cad);
            }
            return cad;
        }

        [Fact]
        public void TextStylesAreCreatedFoundAndGivenTheCadFontsFromTheRegistry()
        {
            Document doc = TestDrawing.Open();
            string cad = FakeCadInstall();

            // Standard exists in the opened drawing and 黑体 does not; getTextStyleId creates 黑体
            // with simhei.ttf, and a second call returns the same id rather than a duplicate.
            Assert.False(CAcadDb.FindTextStyle(null, "Standard").IsNull);
            Assert.True(CAcadDb.FindTextStyle(null, "黑体").IsNull);
            // The lock mode checks show the helpers leave the document unlocked after they write.
            Assert.Equal(DocumentLockMode.NotLocked, doc.LockMode());
            ObjectId hei = CAcadDb.getTextStyleId("黑体");
            Assert.Equal("simhei.ttf", TestDrawing.Get<TextStyleTableRecord>(hei).FileName);
            Assert.Equal(hei, CAcadDb.getTextStyleId("黑体"));
            Assert.Equal(hei, CAcadDb.FindTextStyle(CAcadDb.CurrentDB, "黑体"));

            ObjectId note = CAcadDb.CreaTextStyle(null, "说明", "romans.shx", 3.5, 0.7);
            // A repeat CreaTextStyle with the same name returns the existing id and leaves its
            // font, size and width factor as first set.
            Assert.Equal(note, CAcadDb.CreaTextStyle(null, "说明", "simsun.ttc", 9, 1));
            TextStyleTableRecord style = TestDrawing.Get<TextStyleTableRecord>(note);
            Assert.Equal(new object[] { "romans.shx", 3.5, 0.7, "" }, new object[] { style.FileName, style.TextSize, style.XScale, style.BigFontFileName });

            // 字体缺省为 CAD 的 txt.shx，大字体 gbcbig.shx 从注册表给出的安装文件夹找
            Assert.Equal(note, CAcadDb.ModTextStyle(null, "说明", "", true));
            // The paths are built from the registry Location value plus Fonts, matching the folder
            // FakeCadInstall made.
            Assert.Equal(cad + "\\Fonts\\txt.shx", style.FileName);
            Assert.Equal(cad + "\\Fonts\\gbcbig.shx", style.BigFontFileName);
            Assert.Equal(DocumentLockMode.NotLocked, doc.LockMode());
            // A null font with zero height and width gives the registry fonts,
            // CAcadDb.DBTextHeight as height and 1.0 as width factor.
            Assert.Equal(hei, CAcadDb.ModTextStyle(null, "黑体", null, 0, 0, true));
            Assert.Equal(DocumentLockMode.NotLocked, doc.LockMode());
            style = TestDrawing.Get<TextStyleTableRecord>(hei);
            Assert.Equal(new object[] { cad + "\\Fonts\\txt.shx", CAcadDb.DBTextHeight, 1.0, cad + "\\Fonts\\gbcbig.shx" },
                new object[] { style.FileName, style.TextSize, style.XScale, style.BigFontFileName });

            // 字体文件不存在或样式不存在：不改，返回空 id
            Assert.True(CAcadDb.ModTextStyle(null, "黑体", "/无/x.shx", 7, 2, false).IsNull);
            // style was read before the failed call, so XScale still being 1.0 shows nothing was
            // written.
            Assert.Equal(1.0, style.XScale);
            Assert.True(CAcadDb.ModTextStyle(null, "无", "", true).IsNull);
        }

        [Fact]
        public void EntitiesMoveToTheTopOrBottomOfTheDrawOrder()
        {
            Document doc = TestDrawing.Open(TestDrawing.LineOn("0", 0), TestDrawing.LineOn("0", 1), TestDrawing.LineOn("0", 2));
            ObjectId[] e = ModelSpace(doc);
            // Re-reads the current space's DrawOrderTable on each call; the last id is drawn on
            // top.
            Func<ObjectId[]> order = () => TestDrawing.Get<DrawOrderTable>(doc.Database.CurrentSpace.DrawOrderTableId).Order.ToArray();

            // From [e0,e1,e2], moving e0 to the top sends it to the end: [e1,e2,e0].
            CAcadDb.MoveTop(e[0], null);
            Assert.Equal(new[] { e[1], e[2], e[0] }, order());
            CAcadDb.MoveBottom(e[2], doc.Database);
            Assert.Equal(new[] { e[2], e[1], e[0] }, order());
            // A moved set keeps its members' relative order: from [e2,e1,e0], e2 and e1 go to the
            // end in that order, leaving e0 first.
            CAcadDb.MoveTop(Collection(e[1], e[2]), null);
            Assert.Equal(new[] { e[0], e[2], e[1] }, order());
            CAcadDb.MoveBottom(Collection(e[1]), null);
            Assert.Equal(new[] { e[1], e[0], e[2] }, order());
            Assert.True(CAcadEntity.MoveToTop(e[1]));
            Assert.Equal(new[] { e[0], e[2], e[1] }, order());

            // A null id and an empty collection are accepted and leave [e0,e2,e1] unchanged.
            CAcadDb.MoveTop(ObjectId.Null, null);
            CAcadDb.MoveBottom(new ObjectIdCollection(), null);
            Assert.Equal(new[] { e[0], e[2], e[1] }, order());
        }

        [Fact]
        public void AGroupIsMadeFoundFromAMemberAndRecolouredTogether()
        {
            // The fourth line puts layer 组 into the drawing so setEntLayCL has it to use.
            Document doc = TestDrawing.Open(TestDrawing.LineOn("0", 0), TestDrawing.LineOn("0", 1), TestDrawing.LineOn("0", 2), TestDrawing.LineOn("组", 3));
            ObjectId[] e = ModelSpace(doc);
            CAcadEntEdit.CreateGroup(Collection(e[0], e[1]), "G1");
            Assert.Equal(new[] { e[0], e[1] }, CAcadEntEdit.GetGroupById("G1").Cast<ObjectId>());
            // An unknown group name and an entity in no group both give empty results rather than
            // null.
            Assert.Empty(CAcadEntEdit.GetGroupById("G2").Cast<ObjectId>());
            Assert.Empty(CAcadEntEdit.GetGroups(TestDrawing.Get<Entity>(e[2])));

            using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
            {
                Entity member = (Entity)tr.GetObject(e[1], OpenMode.ForWrite);
                List<Group> groups = CAcadEntEdit.GetGroups(member);
                Assert.Equal(new[] { e[0], e[1] }, groups.Single().GetAllEntityIds());
                // Changing one member changes the whole group: e0 and e1 end up on 组 with ACI 1,
                // while e2 keeps layer 0 and ByLayer (256).
                CAcadEntEdit.setEntLayCL(member, "组", Color.FromColorIndex(ColorMethod.ByAci, 1));
                tr.Commit();
            }
            Assert.Equal(new[] { "组:1", "组:1", "0:256" }, e.Take(3).Select(id => TestDrawing.Get<Entity>(id).Layer + ":" + TestDrawing.Get<Entity>(id).ColorIndex));

            // An erased entity drops out of the group's id list.
            CAcadEntity.OpenObject(doc, e[0], OpenMode.ForWrite).Erase();
            Assert.Equal(new[] { e[1] }, CAcadEntEdit.GetGroupById("G1").Cast<ObjectId>());
        }

        [Fact]
        public void AMaterialIsCreatedOnceAndFoundAgain()
        {
            TestDrawing.Open();
            ObjectId brick = CAcadSolid.CreaMaterial("砖墙", "brick.jpg", 1.0);
            Assert.False(brick.IsNull);
            // Unlike CreaTextStyle, a repeat call keeps the id but replaces the diffuse map file.
            Assert.Equal(brick, CAcadSolid.CreaMaterial("砖墙", "stone.jpg", 2.0));
            Material material = TestDrawing.Get<Material>(brick);
            Assert.Equal("砖墙", material.Name);
            Assert.Equal("stone.jpg", material.Diffuse.Map.FileName);

            ObjectId found = ObjectId.Null;
            Assert.True(CAcadSolid.hasMaterial("砖墙", ref found));
            Assert.Equal(brick, found);
            // A failed lookup resets the ref argument to a null id.
            Assert.False(CAcadSolid.hasMaterial("石材", ref found));
            Assert.True(found.IsNull);
        }

        [Fact]
        public void AJpgIsInsertedAsARasterImageOfTheGivenSize()
        {
            string folder = Path.Combine(TestDrawing.Folder, "复核");
            Directory.CreateDirectory(folder);
            string jpg = Path.Combine(folder, "指标复核.JPG");
            using (Bitmap bitmap = new Bitmap(40, 30))
            {
                bitmap.Save(jpg, ImageFormat.Jpeg);
            }
            Document doc = TestDrawing.Open(TestDrawing.LineOn("图片", 0));

            // The insertion point is the lower-left corner, so 400x300 at (10,20) spans X 10..410
            // and Y 20..320; an empty layer argument leaves layer 0 and colour ByLayer.
            Assert.True(CAcadEntity.insertimage(jpg, "图一", new Point3d(10, 20, 0), 0, 400, 300, ""));
            // Rotated 90 counter-clockwise about the origin, the 40 width runs up Y 0..40 and the
            // 30 height runs to X -30; the layer is 图片 and the colour is 3.
            Assert.True(CAcadEntity.insertimageS(jpg, "图一", new Point3d(0, 0, 0), 90, 40, 30, "图片", 3));
            // A missing file returns false and adds no entity, which is why three images are
            // found.
            Assert.False(CAcadEntity.insertimage(jpg + ".无", "图二", Point3d.Origin, 0, 1, 1, ""));
            // 随程序集发布的复核图片
            Assert.True(CAcadEntity.insertImag(new Point3d(0, 2000, 0), "图片"));

            RasterImage[] images = ModelSpace(doc).Select(TestDrawing.Get<Entity>).OfType<RasterImage>().ToArray();
            Assert.Equal(3, images.Length);
            // Extents become minX, minY, maxX, maxY, rounded to six places so rotation error does
            // not break the comparison.
            Func<RasterImage, double[]> box = img => new[] { img.GeometricExtents.MinPoint, img.GeometricExtents.MaxPoint }
                .SelectMany(p => new[] { p.X, p.Y }).Select(v => Math.Round(v, 6)).ToArray();
            Assert.Equal(new[] { 10, 20, 410, 320.0 }, box(images[0]));
            Assert.Equal(new[] { -30, 0, 0, 40.0 }, box(images[1]));
            Assert.Equal(new[] { 823.5915, 899.2183, 3823.5915, 1404.2183 }, box(images[2]));
            Assert.Equal(new object[] { "0", 256, "图片", 3, "图片" }, new object[] { images[0].Layer, images[0].ColorIndex, images[1].Layer, images[1].ColorIndex, images[2].Layer });

            // 同名的图像定义只有一个，记着图片的像素尺寸
            Assert.Equal(images[0].ImageDefId, images[1].ImageDefId);
            RasterImageDef def = TestDrawing.Get<RasterImageDef>(images[0].ImageDefId);
            Assert.Equal(new object[] { jpg, 40, 30 }, new object[] { def.SourceFileName, def.PixelWidth, def.PixelHeight });
            DBDictionary dict = TestDrawing.Get<DBDictionary>(RasterImageDef.GetImageDictionary(doc.Database));
            Assert.Equal(new[] { "图一", "指标复核IMG" }, dict.Cast<DBDictionaryEntry>().Select(d => d.Key));
        }
    }
}
