/*
 * Checks the CWinFun helpers: path splitting, Chinese text analysis, number parsing with defaults,
 * full-width conversion, reading the preview bitmap from a DWG header, CAD font and file listings
 * from a registry location, and system queries. MakeDwg builds a minimal DWG header byte by byte
 * with Write. The registry test creates only the missing parts of the CAD key, then restores or
 * removes them. Temporary folders get unique names and are deleted in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using Microsoft.Win32;
using Xunit;

namespace AcEdPublicDll.Tests
{
    // CWinFun：路径、中文、数字、全角半角、DWG 缩略图、字体、文件、注册表和网络
    public class WinFunTests
    {
        /// <summary>
        /// The same key FakeCadInstall writes in the drawing tests; its Location value names the
        /// CAD folder.
        /// </summary>
        private const string CadKey = @"SOFTWARE\Autodesk\AutoCAD\R17.1\ACAD-6001:804";

        private static string NewFolder()
        {
            string dir = Path.Combine(Path.GetTempPath(), "winfun-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        [Fact]
        public void PathHelpersSplitWindowsPaths()
        {
            string path = @"D:\图纸\总图.v2.dwg";
            // Only the last extension is cut, so .v2 stays in the name; the directory uses the
            // platform's separator.
            Assert.Equal("总图.v2", CWinFun.getNameInPath(path));
            Assert.Equal(@"D:\图纸".Replace('\\', Path.DirectorySeparatorChar), CWinFun.getDirInPath(path));
            Assert.Equal(".dwg", CWinFun.getExtInPath(path));
            Assert.Equal("plan", CWinFun.getNameInPath("//server/share/plan.dxf"));
            Assert.Equal("plan", CWinFun.getNameInPath("plan.dwg"));
            Assert.Equal(".dwg", CWinFun.getExtInPath("plan.dwg"));
            // With no dot, both the name and the extension come back empty.
            Assert.Equal("", CWinFun.getNameInPath(@"C:\a\README"));
            Assert.Equal("", CWinFun.getExtInPath("README"));
        }

        // 拼音首字母经 GB2312 区位码求得，非汉字原样保留
        [Fact]
        public void ChineseHelpersGiveInitialsAndCounts()
        {
            // One Chinese character anywhere is enough; full-width Latin letters and digits do not
            // count.
            Assert.True(CWinFun.IsChineseCharacters("A栋1"));
            Assert.False(CWinFun.IsChineseCharacters("ＡＢ12"));
            Assert.Equal("ZGs-2", CWinFun.GetHeadCharacter("中国s-2"));
            // 1601 maps to A and 5589 to Z; 1600 lies below the mapped range and gives an empty
            // string.
            Assert.Equal("A", CWinFun.FirstLetter(1601));
            Assert.Equal("Z", CWinFun.FirstLetter(5589));
            Assert.Equal("", CWinFun.FirstLetter(1600));
            // Counts digits, letters and Chinese characters: 1, 1 and 2 are 3 digits, A and b are
            // 2 letters, and 号楼二单元 are 5 characters.
            Assert.Equal(new object[] { 3, 2, 5 }, CWinFun.GetNum("1号楼Ab二单元12").ToArray());
        }

        [Fact]
        public void NumberHelpersAndConversionsFallBackToDefaults()
        {
            Assert.True(CWinFun.IsNUmber("12.50"));
            Assert.False(CWinFun.IsNUmber("12a"));
            // Collects every digit in order: 3, then 1 and 2, gives "312".
            Assert.Equal("312", CWinFun.HasNUmber("第3层12号"));
            Assert.Equal("  ", CWinFun.SetNumSpa("12", true, 5));
            Assert.Equal(new string(' ', 14), CWinFun.SetNumSpa("12", false, 5));

            Assert.Equal("", CWinFun.ObjToStr(null));
            Assert.Equal("无", CWinFun.ObjToStr(null, "无"));
            Assert.Equal("12", CWinFun.ObjToStr(12, "无"));
            Assert.Equal(2.5, CWinFun.ObjToDou("2.5"));
            Assert.Equal(0.0, CWinFun.ObjToDou("x"));
            Assert.Equal(7.0, CWinFun.ObjToDou(null, 7));
            Assert.Equal(7.0, CWinFun.ObjToDou("x", 7));
            // ObjToInt rounds, so 3.6 gives 4; null or unparsable input gives 0 or the given
            // default.
            Assert.Equal(4, CWinFun.ObjToInt(3.6));
            Assert.Equal(0, CWinFun.ObjToInt("x"));
            Assert.Equal(5, CWinFun.ObjToInt(null, 5));
            Assert.Equal(5, CWinFun.ObjToInt("x", 5));
            Assert.Equal(1.5, CWinFun.StrToDou("1.5"));
            Assert.Equal(0.0, CWinFun.StrToDou("bad"));
            Assert.Equal(9.0, CWinFun.StrToDou("bad", 9));
            Assert.Equal(42.0, CWinFun.StrToInt("42"));
            // StrToInt returns a double and rejects a decimal string, falling back to 0 or the
            // default.
            Assert.Equal(0.0, CWinFun.StrToInt("4.2"));
            Assert.Equal(-1.0, CWinFun.StrToInt("4.2", -1));
        }

        // ISSBC/ISDBC 比较 Encoding.Default 的字节数；Mono 上它是 UTF-8（全角字符 3 字节），
        // 所以全角串只在双字节 ANSI 代码页（中文 Windows 936）上判为全角
        [Fact]
        public void FullWidthAndHalfWidthConvertBothWays()
        {
            // The ideographic space becomes an ASCII space, and Chinese characters pass through
            // unchanged both ways.
            Assert.Equal("A1 b,中", CWinFun.ToDBC("Ａ１　ｂ，中"));
            Assert.Equal("Ａ１　ｂ，中", CWinFun.ToSBC("A1 b,中"));
            Assert.True(CWinFun.ISDBC("A1 b,"));
            Assert.False(CWinFun.ISDBC("Ａ１"));
            Assert.False(CWinFun.ISSBC("A1"));
            Assert.Equal(Encoding.Default.CodePage == 936, CWinFun.ISSBC("Ａ１"));
        }

        private static void Write(BinaryWriter w, params int[] values)
        {
            // BinaryWriter writes each int as four little-endian bytes.
            foreach (int v in values)
            {
                w.Write(v);
            }
        }

        // DWG 文件头：0x0D 处为缩略图记录地址 S；S 起 16 字节哨兵、总长、记录数，
        // 第二条记录（S+30）为 类型(2=BMP) + 位置 + 长度；位置处为 BITMAPINFOHEADER + 256 色调色板 + 像素
        private static string MakeDwg(string dir, byte kind)
        {
            var bmp = new MemoryStream();
            var b = new BinaryWriter(bmp);
            // BITMAPINFOHEADER: size 40, 3 wide, 2 high (bottom-up), one plane, 8 bits per pixel,
            // no compression, 8 bytes of pixel data.
            Write(b, 40, 3, 2);
            b.Write((short)1);
            b.Write((short)8);
            Write(b, 0, 8, 0, 0, 0, 0);
            // Little-endian entries are stored as blue, green, red, so index 1 is red, 2 is green
            // (Color.Lime) and 3 is blue; the other 252 entries are zero.
            Write(b, 0x000000, 0xFF0000, 0x00FF00, 0x0000FF);
            b.Write(new byte[(256 - 4) * 4]);
            // Rows are padded to four bytes, bottom row first: bottom 1,2,3 and top 3,3,1, so
            // pixel (0,0) is blue, (0,1) red and (1,1) lime.
            b.Write(new byte[] { 1, 2, 3, 0, 3, 3, 1, 0 });
            byte[] data = bmp.ToArray();

            const int seeker = 0x40;
            // The bitmap follows the sentinel (16 bytes), total length (4), count (1) and two
            // 9-byte records: 0x40 + 39.
            int position = seeker + 39;
            var dwg = new MemoryStream();
            var w = new BinaryWriter(dwg);
            w.Write(Encoding.ASCII.GetBytes("AC1015"));
            // Six ASCII bytes and seven zeros put the seeker int at offset 0x0D; the padding after
            // it reaches 0x40.
            w.Write(new byte[7]);
            w.Write(seeker);
            w.Write(new byte[seeker - 17]);
            w.Write(new byte[] { 0x1F, 0x25, 0x6D, 0x07, 0xD4, 0x36, 0x28, 0x28, 0x9D, 0x57, 0xCA, 0x3F, 0x9D, 0x44, 0x10, 0x2B });
            // The length covers the count byte, two 9-byte records and the bitmap: 19 +
            // data.Length.
            w.Write(19 + data.Length);
            w.Write((byte)2);
            // The first record has type 1 and zero length, so the bitmap is reached only through
            // the second record.
            w.Write((byte)1);
            Write(w, position, 0);
            w.Write(kind);
            Write(w, position, data.Length);
            w.Write(data);
            string file = Path.Combine(dir, "preview" + kind + ".dwg");
            File.WriteAllBytes(file, dwg.ToArray());
            return file;
        }

        [Fact]
        public void DwgImageIsThePreviewBitmapInTheHeader()
        {
            string dir = NewFolder();
            try
            {
                using (var image = (Bitmap)CWinFun.GetDwgImage(MakeDwg(dir, 2)))
                {
                    Assert.Equal(new Size(3, 2), image.Size);
                    Assert.Equal(Color.Blue.ToArgb(), image.GetPixel(0, 0).ToArgb());
                    Assert.Equal(Color.Red.ToArgb(), image.GetPixel(0, 1).ToArgb());
                    Assert.Equal(Color.Lime.ToArgb(), image.GetPixel(1, 1).ToArgb());
                }
                // Record type 1 instead of 2 gives no image, and a missing file throws.
                Assert.Null(CWinFun.GetDwgImage(MakeDwg(dir, 1)));
                Assert.Throws<FileNotFoundException>(() => CWinFun.GetDwgImage(Path.Combine(dir, "none.dwg")));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        // CAD 路径取自注册表（写入后还原），字体为 <CAD>\Fonts 下含子文件夹的 .shx
        [Fact]
        public void CadFontsAndFileListingsComeFromRegistryAndFolders()
        {
            string cad = NewFolder();
            string fonts = Path.Combine(cad, "Fonts");
            Directory.CreateDirectory(Path.Combine(fonts, "big"));
            Directory.CreateDirectory(Path.Combine(fonts, "空"));
            foreach (string f in new[] { "txt.shx", "HZTXT.SHX", "说明.txt", Path.Combine("big", "gbcbig.shx") })
            {
                File.WriteAllText(Path.Combine(fonts, f), "");
            }
            string created = null;
            string[] parts = CadKey.Split('\\');
            // Finds the shortest prefix of CadKey that does not exist yet, so the finally block
            // deletes only keys this test created.
            for (int n = 1; created == null && n <= parts.Length; n++)
            {
                string sub = string.Join("\\", parts, 0, n);
                created = Registry.LocalMachine.OpenSubKey(sub) == null ? sub : null;
            }
            // When the whole key already exists, its Location value is saved so it can be
            // restored.
            object old = created == null ? Registry.LocalMachine.OpenSubKey(CadKey).GetValue("Location") : null;
            RegistryKey key = Registry.LocalMachine.CreateSubKey(CadKey);
            try
            {
                key.SetValue("Location", cad);
                Assert.Equal(cad + @"\acad.exe", CWinFun.GetCADPathByReg());
                Assert.Equal(cad, CWinFun.GetCADPath());
                // GetCadFont returns bare names of .shx files under Fonts and its subfolders,
                // matching the extension in any case; ordinal sorting removes any dependence on
                // listing order.
                Assert.Equal(new[] { "HZTXT.SHX", "gbcbig.shx", "txt.shx" }, CWinFun.GetCadFont().OrderBy(s => s, StringComparer.Ordinal));
                // getFile searches subfolders, getFileEx only the given folder, and neither
                // filters by extension.
                Assert.Equal(new[] { "HZTXT.SHX", "gbcbig.shx", "txt.shx", "说明.txt" }, CWinFun.getFile(cad).OrderBy(s => s, StringComparer.Ordinal));
                Assert.Equal(new[] { "HZTXT.SHX", "txt.shx", "说明.txt" }, CWinFun.getFileEx(fonts).OrderBy(s => s, StringComparer.Ordinal));
                IList<string> dirs = new List<string> { "已有" };
                // GetAllDir appends subfolder names, including empty folders, to the list it is
                // given without clearing it.
                Assert.True(CWinFun.GetAllDir(fonts, ref dirs));
                Assert.Equal(new[] { "big", "已有", "空" }, dirs.OrderBy(s => s, StringComparer.Ordinal));
                key.DeleteValue("Location");
                // With no Location value the result is empty, not a bare acad.exe.
                Assert.Equal("", CWinFun.GetCADPathByReg());
            }
            finally
            {
                if (old != null)
                {
                    key.SetValue("Location", old);
                }
                else
                {
                    key.DeleteValue("Location", false);
                }
                key.Close();
                if (created != null)
                {
                    Registry.LocalMachine.DeleteSubKeyTree(created);
                }
                Directory.Delete(cad, true);
            }
        }

        // 系统字体、本机 IPv4 地址、TEMP 文件夹
        [Fact]
        public void SystemQueriesListFontsAddressesAndTemp()
        {
            Assert.Contains(FontFamily.GenericSansSerif.Name, CWinFun.GetWinFont());

            List<string> ips = CWinFun.getIp();
            var mine = NetworkInterface.GetAllNetworkInterfaces().SelectMany(n => n.GetIPProperties().UnicastAddresses).Select(u => u.Address).ToList();
            Assert.NotEmpty(ips);
            foreach (string ip in ips)
            {
                IPAddress address = IPAddress.Parse(ip);
                Assert.Equal(AddressFamily.InterNetwork, address.AddressFamily);
                // Each returned address is IPv4 and is either loopback or assigned to a local
                // interface.
                Assert.True(IPAddress.IsLoopback(address) || mine.Contains(address), ip);
            }

            string temp = Environment.GetEnvironmentVariable("TEMP");
            string dir = NewFolder();
            try
            {
                Environment.SetEnvironmentVariable("TEMP", Path.Combine(dir, "x", "..", "临时"));
                // getOsTemp normalises the TEMP value, so x and .. cancel and the result is the 临时
                // folder directly under dir.
                Assert.Equal(Path.Combine(dir, "临时"), CWinFun.getOsTemp());
            }
            finally
            {
                // The finally block restores TEMP even when an assertion fails.
                Environment.SetEnvironmentVariable("TEMP", temp);
                Directory.Delete(dir, true);
            }
        }
    }
}
