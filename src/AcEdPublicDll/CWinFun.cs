/*
 * Collects static helpers for a drawing add-in: listing installed Windows fonts and the .shx fonts
 * under the AutoCAD install folder, splitting path strings, walking folders, pulling a preview
 * bitmap out of a .dwg file, Chinese text tests and initial-letter lookup, full-width and
 * half-width conversion, lenient object and string conversion, local IPv4 listing and the temp
 * folder. GetCadFont and GetCADPath both find the install folder through GetCADPathByReg, which
 * reads the registry using the private AcadVersion and AcadSubVersion key names. The class keeps
 * no state between calls; its public static fields are settings that any caller can change.
 */
using System;
using System.Security.Principal;
using System.Text;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.IO;
using System.Security;
using System.Security.Cryptography;
using System.Collections;
using Microsoft.Win32;
using System.Net;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;

using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.ApplicationServices.Core;
using AcEdPublicDll;

namespace AcEdPublicDll
{
    /// <summary>
    /// 系统级的方法
    /// 包括 系统api
    /// </summary>
    public class CWinFun
    {

        #region System

        /// <summary>
        /// Win32 LogonUser import with ANSI strings; it returns nonzero on success and fills
        /// phToken with a handle the caller must close, and SetLastError lets
        /// Marshal.GetLastWin32Error report why a zero result failed.
        /// </summary>
        [DllImport("advapi32.DLL", CharSet = CharSet.Ansi, EntryPoint = "LogonUser", SetLastError = true)]
        public static extern Int32 LogonUser(string lpszUsername, string lpszDomain, string lpszPassword, int dwLogonType, int dwLogonProvider, ref IntPtr phToken);//登录操作的用户方法(通用) 

        /// <summary>
        /// 获得系统安装好的字体
        /// </summary>
        /// <returns></returns>
        public static IList<String> GetWinFont()
        {
            IList<String> sfontarr = new List<String>();

            // Returns one family name per installed font family, in the order the collection gives
            // them.
            System.Drawing.Text.InstalledFontCollection fonts = new System.Drawing.Text.InstalledFontCollection();//获得系统安装好的字体

            foreach (System.Drawing.FontFamily f in fonts.Families)
            {
                sfontarr.Add(f.Name);//遍历返回字体的系列名称
            }
            return sfontarr;
        }


        /// <summary>
        /// 字符串 获得文件名
        /// 传入路径获得文件名
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static string getNameInPath(string path)
        {
            string strname = "";
            // A path containing "//" or a backslash is first cut to its file name; a bare name, or
            // one with only single forward slashes such as a/b.dwg, is not cut, so that example
            // yields a/b.
            if (path.IndexOf("//") >= 0 || path.IndexOf(@"\") >= 0)
            {
                path = System.IO.Path.GetFileName(path);
            }
            // Everything before the last dot is returned; a name with no dot, or whose only dot is
            // its first character (ipi 0), gives an empty string. Example: C:\a\b.v1.dwg becomes
            // b.v1.dwg, then b.v1.
            int ipi = path.LastIndexOf(".");
            if (ipi > 0)
            {
                strname = path.Substring(0, ipi);
            }
            return strname;
        }


        /// <summary>
        /// 字符串 获得文件夹
        /// 传入路径获得文件夹
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static string getDirInPath(string path)
        {
            string strname = "";
            // With a separator the folder comes from Path.GetDirectoryName, so C:\cad\x.dwg gives
            // C:\cad; without one the result is the first three characters when a dot appears
            // after position 0, otherwise empty.
            if (path.IndexOf("//") >= 0 || path.IndexOf(@"\") >= 0)
            {
                strname = System.IO.Path.GetDirectoryName(path);
            }
            else
            {
                int ipi = path.LastIndexOf(".");
                if (ipi > 0)
                {
                    strname = path.Substring(0, 3);
                }
            }
            return strname;
        }

        /// <summary>
        /// 字符串 获得文件类型
        /// 传入路径获得文件类型
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static string getExtInPath(string path)
        {
            string strname = "";
            // With a separator Path.GetExtension supplies the extension, dot included; otherwise
            // the text from the last dot onward is returned, so x.tar.gz gives .gz, and a name
            // with no dot, or with its only dot first, gives empty.
            if (path.IndexOf("//") >= 0 || path.IndexOf(@"\") >= 0)
            {
                strname = System.IO.Path.GetExtension(path);
            }
            else
            {
                int ipi = path.LastIndexOf(".");
                if (ipi > 0)
                {
                    strname = path.Substring(ipi, path.Length - ipi);
                }
            }
            return strname;
        }



        /// <summary>
        /// 获得cad字体列表
        /// </summary>
        /// <returns></returns>
        public static IList<String> GetCadFont()
        {
            IList<String> sfontarr = new List<String>();

            // Chain: registry path of acad.exe, then its folder, then the Fonts subfolder; every
            // file name found there and in nested folders is collected before filtering.
            string path = GetCADPathByReg();
            path = System.IO.Path.GetDirectoryName(path);
            path += "\\Fonts";
            sfontarr = getFile(path);

            // Walking backwards lets RemoveAt drop non-.shx names without shifting entries not yet
            // checked; ToUpper makes the extension test case-insensitive.
            for (int i = sfontarr.Count - 1; i >= 0; i--)
            {
                string ss = System.IO.Path.GetExtension(sfontarr[i]);
                if (ss.ToUpper() != ".SHX")
                    sfontarr.RemoveAt(i);
            }
            return sfontarr;
        }


        /// <summary>
        /// 获得文件列表(包含子文件夹中的文件)
        /// </summary>
        /// <param name="strPath"></param>
        /// <returns></returns>
        public static IList<String> getFile(string strPath)
        {
            IList<String> sfileallarr = new List<String>();
            DirectoryInfo Dir = new DirectoryInfo(strPath);
            // Only bare file names are collected, not paths, so two files with the same name in
            // different subfolders both appear and cannot be told apart.
            GetAll(Dir, ref sfileallarr);//搜索子目录文件           
            return sfileallarr;
        }

        /// <summary>
        /// 获取目录及子目录下的文件
        /// </summary>
        /// <param name="dir">目录对象</param>
        /// <param name="sNameArr">目录及子目录下文件名数组</param>
        /// <returns>成功,失败</returns>
        public static bool GetAll(DirectoryInfo dir, ref IList<String> sNameArr)
        {
            // Depth-first: this folder's files are appended before those of each subfolder, all
            // into the one caller list; the method returns true on every path, and failures
            // surface as exceptions from GetFiles or GetDirectories instead.
            FileInfo[] files = dir.GetFiles();//获取文件          
            foreach (FileInfo d in files)
            {
                sNameArr.Add(d.Name);
            }
            DirectoryInfo[] dirs = dir.GetDirectories();
            foreach (DirectoryInfo d in dirs)
            {
                IList<String> sSubArr = new List<String>();
                GetAll(d, ref sNameArr);
            }
            return true;
        }

        /// <summary>
        /// 获取目录下的文件
        /// </summary>
        /// <param name="strdir">目录路径</param>
        /// <param name="sNameArr">目录下文件名数组</param>
        /// <returns>成功,失败</returns>
        public static bool GetAll(string strdir, ref IList<String> sNameArr)
        {
            // Same as the DirectoryInfo overload but does not descend into subfolders; names are
            // appended to whatever the list already holds.
            DirectoryInfo dir = new DirectoryInfo(strdir);
            FileInfo[] files = dir.GetFiles();//获取文件          
            foreach (FileInfo d in files)
            {
                sNameArr.Add(d.Name);
            }
            return true;
        }

        /// <summary>
        /// 获取目录下的文件夹
        /// </summary>
        /// <param name="strdir">目录路径</param>
        /// <param name="sNameArr">目录下文件夹名数组</param>
        /// <returns>成功,失败</returns>
        public static bool GetAllDir(string strdir, ref IList<String> sNameArr)
        {
            DirectoryInfo dir = new DirectoryInfo(strdir);
            return GetAllDir(dir, ref sNameArr);
        }

        /// <summary>
        /// 获取目录下的文件夹
        /// </summary>
        /// <param name="dir">目录对象</param>
        /// <param name="sDirArr">目录下文件夹名数组</param>
        /// <returns>成功,失败</returns>
        public static bool GetAllDir(DirectoryInfo dir, ref IList<String> sDirArr)
        {
            // Appends only the names of immediate subfolders; nested folders are not listed.
            DirectoryInfo[] dirs = dir.GetDirectories();
            foreach (DirectoryInfo d in dirs)
            {
                sDirArr.Add(d.Name);
            }
            return true;
        }
        /// <summary>
        /// 从注册表中获取CAD路径
        /// </summary>
        /// <returns></returns>
        public static string GetCADPathByReg()
        {
            string path = "";
            try
            {
                // Opens HKLM\SOFTWARE\Autodesk\AutoCAD, then the AcadVersion and AcadSubVersion
                // subkeys, read-only; if any key or the Location value is missing, the resulting
                // null dereference is caught and an empty string comes back.
                RegistryKey xKey = Registry.LocalMachine;
                RegistryKey yKey = xKey.OpenSubKey("SOFTWARE", false);
                RegistryKey zKey = yKey.OpenSubKey("Autodesk", false);
                RegistryKey wKey = zKey.OpenSubKey("AutoCAD", false);

                RegistryKey vKey = wKey.OpenSubKey(AcadVersion, false);
                RegistryKey uKey = vKey.OpenSubKey(AcadSubVersion, false);
                path = uKey.GetValue("Location").ToString();
                // GetCADPath and GetCadFont take Path.GetDirectoryName of this result, so the
                // appended file name is what makes the Location folder itself come back as the
                // directory.
                path += @"\acad.exe";
                uKey.Close(); vKey.Close(); wKey.Close(); zKey.Close(); yKey.Close();

            }
            catch
            {

            }
            return path;
        }

        /// <summary>
        /// 获得CAD安装文件夹路径
        /// </summary>
        /// <returns></returns>
        public static string GetCADPath()
        {
            // Returns the Location folder from the registry, undoing the acad.exe suffix added by
            // GetCADPathByReg.
            string path = GetCADPathByReg();
            return System.IO.Path.GetDirectoryName(path);
        }

        /// <summary>
        /// 获得文件夹下的文件列表(不含子文件夹)
        /// </summary>
        /// <returns></returns>
        public static IList<String> getFileEx(string strPath)
        {
            IList<String> sfileallarr = new List<String>();
            // Top-level file names only, through the string overload of GetAll.
            GetAll(strPath, ref sfileallarr);
            return sfileallarr;
        }

        /// <summary>
        /// 反回缩略图image对象
        /// </summary>
        /// <param name="FileName">dwg路径</param>
        /// <returns></returns>
        public static System.Drawing.Image GetDwgImage(string FileName)
        {
            //检查参数
            if (!File.Exists(FileName))
            {
                // Thrown before the try block, so this exception reaches the caller as
                // FileNotFoundException rather than being rewrapped by the catch below.
                throw new FileNotFoundException("文件没有被找到");
            }
            FileStream DwgFile = null;
            int lenthA;
            BinaryReader DwgFileReader;
            int DataKind, Position, MetaImageSize;
            short BitCount;
            var Bitmapheader = new BITMAPFILEHEADER();
            Byte[] Data;
            // The bitmap is rebuilt in memory as a 14-byte file header written by hand, followed
            // by the raw block copied out of the drawing.
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            System.Drawing.Image image = null;
            try
            {
                //打开文件
                DwgFile = new FileStream(FileName, FileMode.Open, FileAccess.Read);
                //读取文件
                DwgFileReader = new BinaryReader(DwgFile);
                //改变当前位置到位置13
                DwgFile.Seek(13, SeekOrigin.Begin);
                //读取文件位置13处的4字节整数
                lenthA = DwgFileReader.ReadInt32();
                //改变当前位置到位置lenthA+30
                DwgFile.Seek(lenthA + 30, SeekOrigin.Begin);
                //读取文件位置(30+lenthA)处的单字节
                DataKind = DwgFileReader.ReadByte();
                // A kind byte of 1 returns null at once, and any value other than 1, 2 or 3 also
                // falls through to return null, so callers must handle a null image.
                if (DataKind == 1)//因为我们处理的是BMP文件，所以目前不解决WMF图像
                {
                    //返回
                    return image;
                }
                else if ((DataKind == 2) || (DataKind == 3))
                {
                    //继续读取4字节整数
                    Position = DwgFileReader.ReadInt32();
                    //读取4字节整数
                    MetaImageSize = DwgFileReader.ReadInt32();
                    DwgFile.Seek(Position + 14, SeekOrigin.Begin); //图像位数在文件头信息第15个字节开始
                    // This bit depth, read from inside the block, decides whether a palette is
                    // counted in the header sizes below.
                    BitCount = DwgFileReader.ReadInt16();

                    //改变当前位置到position
                    DwgFile.Seek(Position, SeekOrigin.Begin);
                    //读取文件位置position处长度为metaimagesize的字节并返回
                    Data = DwgFileReader.ReadBytes(MetaImageSize);

                    //关闭文件，释放资源
                    DwgFileReader.Close();
                    // The file is closed once the block is in memory; the finally block closes it
                    // again harmlessly and also covers the early return and exception paths.
                    DwgFile.Close();

                    //构造位图文件头
                    Bitmapheader.bfType = 0x4D42;

                    //判断图片的真实颜色
                    if (BitCount < 9)
                    {
                        // At 8 bits or fewer, a palette of 2^BitCount four-byte entries is
                        // counted. Example: BitCount 8 and MetaImageSize 5000 give 14+40+1024+5000
                        // = 6078.
                        Bitmapheader.bfSize = 14 + 40 + 4 * ((int)Math.Pow(2, BitCount)) + MetaImageSize;
                    }
                    else
                    {
                        // Above 8 bits no palette is counted, so 24 bits with MetaImageSize 5000
                        // gives 14+40+5000 = 5054.
                        Bitmapheader.bfSize = 14 + 40 + MetaImageSize;
                    }

                    Bitmapheader.bfReserved1 = 0;
                    Bitmapheader.bfReserved2 = 0;
                    //像素数据在文件头、信息头和调色板（8位及以下才有）之后
                    Bitmapheader.bfOffBits = 14 + 40 + (BitCount < 9 ? 4 * (int)Math.Pow(2, BitCount) : 0);

                    //构造内存流
                    writer.Write(Bitmapheader.bfType);
                    // Fields are written in header order as short, int, short, short, int, making
                    // 14 little-endian bytes; changing any field's type would shift every later
                    // offset.
                    writer.Write(Bitmapheader.bfSize);
                    writer.Write(Bitmapheader.bfReserved1);
                    writer.Write(Bitmapheader.bfReserved2);
                    writer.Write(Bitmapheader.bfOffBits);
                    // The block is appended unchanged, so it must itself begin with the 40-byte
                    // info header and any palette that bfOffBits assumes.
                    writer.Write(Data);

                    //流长度和当前位置初始化为0
                    stream.Seek(0, SeekOrigin.Begin);
                    //创建Image对象（复制一份，关闭流后仍可用）
                    using (System.Drawing.Image streamImage = System.Drawing.Image.FromStream(stream))
                    {
                        image = new System.Drawing.Bitmap(streamImage);
                    }
                    writer.Close();
                    stream.Close();
                }
                return image;
            }
            catch (Exception ex)
            {
                // Any failure inside the try, including a short or corrupt file, is rethrown as a
                // plain Exception carrying only the message, so the original type and stack trace
                // are not passed on.
                throw new Exception(ex.Message);
            }
            finally
            {
                if (DwgFile != null)
                    DwgFile.Close();
            }
        }

        #endregion

        #region 中文
        /// <summary>
        /// 判断是否是汉字
        /// </summary>
        /// <param name="chrStr"></param>
        /// <returns></returns>
        public static Boolean IsChineseCharacters(String chrStr)
        {
            //Regex编译正则表达式
            Regex re = new Regex("[\u4e00-\u9fa5]");
            // IsMatch succeeds if any single character lies in U+4E00..U+9FA5, so "a中" is true;
            // GetHeadCharacter calls this on one-character strings, where "any" and "all" mean the
            // same.
            return re.IsMatch(chrStr);
        }

        /// <summary>
        /// 获取汉字转化为汉拼音后的第一个字母
        /// </summary>
        /// <param name="chrStr"></param>
        /// <returns></returns>
        public static String GetHeadCharacter(String chrStr)
        {
            String strTemp = String.Empty;
            // Each Chinese character is encoded as GB2312; its two bytes minus 0xA0 give row and
            // column numbers, which are combined as row*100+column for FirstLetter.
            Encoding gb2312 = Encoding.GetEncoding("gb2312");
            for (int i = 0; i < chrStr.Length; i++)
            {
                if (!CWinFun.IsChineseCharacters(chrStr.Substring(i, 1)))
                {
                    strTemp += chrStr.Substring(i, 1);
                    continue;
                }
                byte[] b = gb2312.GetBytes(chrStr.Substring(i, 1));
                // The hex round trip through Convert.ToString and ToUInt16 leaves each value
                // unchanged; for example, bytes 0xB0 and 0xA1 give 16 and 1, so code = 16*100+1 =
                // 1601, which FirstLetter maps to A.
                string pybase = Convert.ToString(b[0] - 0xA0, 16);
                string py = Convert.ToString(b[1] - 0xA0, 16);
                int code = Convert.ToUInt16(pybase, 16) * 100 + Convert.ToUInt16(py, 16);
                // A code outside FirstLetter's ranges adds nothing, so such characters vanish from
                // the result, while non-Chinese characters pass through as they are.
                strTemp += CWinFun.FirstLetter(code);
            }
            return strTemp;
        }

        /// <summary>
        /// 返回区位码相对应的拼音字母的第一个字母
        /// </summary>
        /// <param name="nCode"></param>
        /// <returns></returns>
        public static String FirstLetter(int nCode)
        {
            // The ranges are half-open and contiguous from 1601 up to 5590, one per initial
            // letter; there is no range for I, U or V, and any other code gives an empty string.
            if (nCode >= 1601 && nCode < 1637) return "A";
            if (nCode >= 1637 && nCode < 1833) return "B";
            if (nCode >= 1833 && nCode < 2078) return "C";
            if (nCode >= 2078 && nCode < 2274) return "D";
            if (nCode >= 2274 && nCode < 2302) return "E";
            if (nCode >= 2302 && nCode < 2433) return "F";
            if (nCode >= 2433 && nCode < 2594) return "G";
            if (nCode >= 2594 && nCode < 2787) return "H";
            if (nCode >= 2787 && nCode < 3106) return "J";
            if (nCode >= 3106 && nCode < 3212) return "K";
            if (nCode >= 3212 && nCode < 3472) return "L";
            if (nCode >= 3472 && nCode < 3635) return "M";
            if (nCode >= 3635 && nCode < 3722) return "N";
            if (nCode >= 3722 && nCode < 3730) return "O";
            if (nCode >= 3730 && nCode < 3858) return "P";
            if (nCode >= 3858 && nCode < 4027) return "Q";
            if (nCode >= 4027 && nCode < 4086) return "R";
            if (nCode >= 4086 && nCode < 4390) return "S";
            if (nCode >= 4390 && nCode < 4558) return "T";
            if (nCode >= 4558 && nCode < 4684) return "W";
            if (nCode >= 4684 && nCode < 4925) return "X";
            if (nCode >= 4925 && nCode < 5249) return "Y";
            if (nCode >= 5249 && nCode < 5590) return "Z";
            return "";
        }


        /// <summary>
        /// 统计字符串中数字、字母、汉字的个数
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static ArrayList GetNum(string str)
        {
            // The result holds three boxed ints in fixed order: digit count, ASCII letter count,
            // then the count of characters in U+4E00..U+9FA5; spaces, punctuation and other
            // characters are counted in none. Example: "ab12中" gives 2, 2, 1.
            ArrayList al = new ArrayList();
            string rgnum = "[0-9]";
            string rgsz_zn = "[a-zA-Z]";
            string rgsz_hz = @"[\u4e00-\u9fa5]";
            int numint = 0;
            int sz_zn = 0;
            int sz_hz = 0;
            for (int i = 0; i < str.Length; i++)
            {
                if (Regex.IsMatch(str[i].ToString(), rgnum))
                {
                    numint++;
                }
                if (Regex.IsMatch(str[i].ToString(), rgsz_zn))
                {
                    sz_zn++;
                }
                if (Regex.IsMatch(str[i].ToString(), rgsz_hz))
                {
                    sz_hz++;
                }
            }
            al.Add(numint);
            al.Add(sz_zn);
            al.Add(sz_hz);
            return al;
        }
        #endregion

        #region 字符串
        /// <summary>
        /// 判断是否为数字
        /// </summary>
        /// <param name="chrStr"></param>
        /// <returns></returns>
        public static Boolean IsNUmber(String chrStr)
        {
            Boolean boo = false;
            string rgnum = "[0-9]";
            int numint = 0;
            for (int i = 0; i < chrStr.Length; i++)
            {
                if (chrStr[i].ToString() != ".")
                {
                    if (Regex.IsMatch(chrStr[i].ToString(), rgnum))
                    {
                        numint++;
                    }
                }
                else if (chrStr[i].ToString() == ".")
                {
                    numint++;
                }
            }
            // True when every character is a digit or a dot, so "1.5" and "1.2.3" both pass, "-1"
            // fails, and an empty string passes because a count of 0 equals a length of 0.
            if (numint == chrStr.Length) { boo = true; }
            return boo;
        }

        /// <summary>
        /// 提取字符串中的数字
        /// </summary>
        /// <param name="chrStr"></param>
        /// <returns></returns>
        public static string HasNUmber(String chrStr)
        {
            string strnum = "";
            string rgnum = "[0-9]";
            // Concatenates the digits in order and drops everything else, so "a1b2.5" becomes
            // "125"; a string with no digits gives an empty string.
            for (int i = 0; i < chrStr.Length; i++)
            {
                if (Regex.IsMatch(chrStr[i].ToString(), rgnum))
                {
                    strnum += chrStr[i].ToString();
                }
            }
            return strnum;
        }

        //数字对齐空格 一个空格0.25mm
        //ismaxstr 是否为最大字符
        //maxstr 与此字符串对齐
        public static string SetNumSpa(String str, bool ismaxstr, int maxstr)
        {
            // Output starts from one space, and the widest string gets two. Others get ssum*4+1
            // more, where ssum is the shortfall in characters: maxstr 5 and "123" give ssum 2, so
            // 9 more and 10 spaces in total. A zero shortfall gives 2, like the widest; a negative
            // one leaves the single space.
            String spa = " ";
            if (ismaxstr)
            {
                spa = " " + spa;
            }
            else
            {
                int ssum = maxstr - str.Length;
                for (int i = 0; i < ssum * 4 + 1; i++)
                {
                    spa += " ";
                }
            }
            return spa;
        }
        #endregion

        #region 全角半角转换
        /// <summary>
        /// 转半角的函数(DBC case)
        /// </summary>
        /// <param name="input">任意字符串</param>
        /// <returns>半角字符串</returns>
        ///<remarks>
        ///全角空格为12288，半角空格为32
        ///其他字符半角(33-126)与全角(65281-65374)的对应关系是：均相差65248
        ///</remarks>
        public static string ToDBC(string input)
        {
            char[] c = input.ToCharArray();
            for (int i = 0; i < c.Length; i++)
            {
                // Only U+3000 and the range 65281..65374 change; every other character, Chinese
                // text included, is copied unchanged. Example: 65296 becomes 48.
                if (c[i] == 12288)
                {
                    c[i] = (char)32;
                    continue;
                }
                if (c[i] > 65280 && c[i] < 65375)
                    c[i] = (char)(c[i] - 65248);
            }
            return new string(c);
        }

        /// <summary>
        /// 转全角的函数(SBC case)
        /// </summary>
        /// <param name="input">任意字符串</param>
        /// <returns>全角字符串</returns>
        ///<remarks>
        ///全角空格为12288，半角空格为32
        ///其他字符半角(33-126)与全角(65281-65374)的对应关系是：均相差65248
        ///</remarks>
        public static string ToSBC(string input)
        {
            char[] c = input.ToCharArray();
            for (int i = 0; i < c.Length; i++)
            {
                if (c[i] == 32)
                {
                    c[i] = (char)12288;
                    continue;
                }
                // Every code below 127 except space is shifted by 65248, control characters
                // included, so newline 10 becomes 65258; codes of 127 and above stay as they are.
                if (c[i] < 127) c[i] = (char)(c[i] + 65248);
            }
            return new string(c);
        }

        /// <summary>
        /// 是否是全角字符
        /// </summary>
        /// <param name="checkString"></param>
        /// <returns></returns>
        public static bool ISSBC(string checkString)
        {
            // Compares the total byte count in the system default encoding with twice the length,
            // so it tests the string's total rather than each character; an empty string gives 0
            // == 0 and counts as full-width here and as half-width in ISDBC.
            if ((checkString.Length * 2) == Encoding.Default.GetByteCount(checkString))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 是否是半角字符
        /// </summary>
        /// <param name="checkString"></param>
        /// <returns></returns>
        public static bool ISDBC(string checkString)
        {
            // True when the default encoding uses exactly one byte per character over the whole
            // string, as with plain ASCII text.
            if ((checkString.Length) == Encoding.Default.GetByteCount(checkString))
            {
                return true;
            }
            else
            {
                return false;
            }
        } 

        #endregion

        #region massage
        /// <summary>
        /// 对象转字符串，空的时候返还""
        /// </summary>
        /// <param name="s">object对象，没有验证是什么类型</param>
        /// <returns></returns>
        public static string ObjToStr(object s)
        {
            return (s == null) ? "" : s.ToString();
        }

        /// <summary>
        /// 对象转字符串
        /// </summary>
        /// <param name="s">object对象，没有验证是什么类型</param>
        /// <param name="temp">对象为空时的默认值</param>
        /// <returns></returns>
        public static string ObjToStr(object s, string temp)
        {
            return (s == null) ? temp : s.ToString();
        }

        /// <summary>
        /// 对象转双精度，空的时候返还0
        /// </summary>
        /// <param name="s">object对象，没有验证是什么类型</param>
        /// <returns></returns>
        public static double ObjToDou(object s)
        {
            double rs = 0.0;
            if (s == null)
                rs = 0.0;
            else
            {
                try
                {
                    rs = Convert.ToDouble(s);
                }
                catch (Exception e)
                {
                    rs = 0.0;
                }
            }
            return rs;
        }

        /// <summary>
        /// 对象转双精度
        /// </summary>
        /// <param name="s">object对象，没有验证是什么类型</param>
        /// <param name="temp">转换失败后的默认值</param>
        /// <returns></returns>
        public static double ObjToDou(object s, double temp)
        {
            double rs = 0.0;
            if (s == null)
                rs = temp;
            else
            {
                try
                {
                    // Both a null input and a failed conversion return temp.
                    rs = Convert.ToDouble(s);
                }
                catch (Exception e)
                {
                    rs = temp;
                }
            }
            return rs;
        }

        /// <summary>
        /// 对象转int类型，空的时候返还0
        /// </summary>
        /// <param name="s">object对象，没有验证是什么类型</param>
        /// <returns></returns>
        public static int ObjToInt(object s)
        {
            int rs = 0;
            if (s == null)
                rs = 0;
            else
            {
                try
                {
                    // Convert.ToInt32 rounds a boxed floating value to the nearest even integer on
                    // ties, so 2.5 gives 2 and 3.5 gives 4, while the string "2.5" fails to parse
                    // and gives 0.
                    rs = Convert.ToInt32(s);
                }
                catch (Exception e)
                {
                    rs = 0;
                }
            }
            return rs;
        }

        /// <summary>
        /// 对象转int类型
        /// </summary>
        /// <param name="s">object对象，没有验证是什么类型</param>
        /// <param name="temp">转换失败后的默认值</param>
        /// <returns></returns>
        public static int ObjToInt(object s, int temp)
        {
            int rs = 0;
            if (s == null)
                rs = temp;
            else
            {
                try
                {
                    // Same conversion rules as the one-argument overload, with temp in place of 0
                    // for null or failure.
                    rs = Convert.ToInt32(s);
                }
                catch (Exception e)
                {
                    rs = temp;
                }
            }
            return rs;
        }

        /// <summary>
        /// 字符串转双浮点，失败返回0
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static double StrToDou(string str)
        {
            double rs = 0.0;
            try
            {
                // A null string converts to 0 without an exception; text that does not parse under
                // the current culture also gives 0.
                rs = Convert.ToDouble(str);
            }
            catch (Exception e)
            {
                rs = 0.0;
            }
            return rs;
        }

        /// <summary>
        /// 字符串转双浮点，失败返回默认值
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static double StrToDou(string str, double temp)
        {
            double rs = 0.0;
            try
            {
                rs = Convert.ToDouble(str);
            }
            catch (Exception e)
            {
                rs = temp;
            }
            return rs;
        }

        /// <summary>
        /// 字符串转int整型，失败返回0
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static double StrToInt(string str)
        {
            // The parsed int is returned through a double return type, so callers get a
            // whole-number double; "12.0" does not parse as Int32 and gives 0.
            int rs = 0;
            try
            {
                rs = Convert.ToInt32(str);
            }
            catch (Exception e)
            {
                rs = 0;
            }
            return rs;
        }

        /// <summary>
        /// 字符串转int整型，失败返回默认值
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static double StrToInt(string str, int temp)
        {
            int rs = 0;
            try
            {
                // As in StrToDou, null gives 0 from Convert.ToInt32 rather than temp; temp is used
                // only when parsing fails.
                rs = Convert.ToInt32(str);
            }
            catch (Exception e)
            {
                rs = temp;
            }
            return rs;
        }
        #endregion
        #region ipset

        /// <summary>
        /// 获取本机Ip(List格式)
        /// </summary>
        /// <returns></returns>
        public static List<string> getIp()
        {
            List<string> ip = new List<string>();
            // Resolves this machine's own host name, so the result depends on name resolution and
            // can be empty.
            IPHostEntry host = Dns.GetHostEntry(Dns.GetHostName());//获取本机name
            foreach (IPAddress ips in host.AddressList)
            {
                string ipstr = ips.ToString();
                int num = 0;
                for (int i = 0; i < ipstr.Length; i++)
                {
                    char ch = ipstr[i];
                    if (ch == '.')
                    {
                        num += 1;
                    }
                }
                // Only addresses whose text has exactly three dots are kept, which drops IPv6
                // addresses written with colons.
                if (num == 3)
                {
                    ip.Add(ipstr);
                }
            }
            return ip;
        }
        #endregion

        #region envir
        /// <summary>
        /// 获得系统临时文件夹
        /// </summary>
        /// <returns></returns>
        public static string getOsTemp()
        {
            // Reads the TEMP variable, and FullName makes it an absolute path; if TEMP is unset,
            // the null passed to DirectoryInfo throws.
            string rsAppData = System.Environment.GetEnvironmentVariable("TEMP");
            System.IO.DirectoryInfo dirAppData = new System.IO.DirectoryInfo(rsAppData);
            return dirAppData.FullName;
        }
        #endregion

        /// <summary>
        /// These public static fields are shared by every caller in the process; no method of this
        /// class reads or writes them.
        /// </summary>
        public static Dictionary<string, string> bzlay = new Dictionary<string, string>();
        public static int num_mj = 2;//面积保留小数
        public static int num_rjl = 4;//容积率
        /// <summary>
        /// Kept separately from num_mj, so changing num_mj does not change this format string; as
        /// set, both give two decimals.
        /// </summary>
        public static string num_farea = "F2";//格式化面积保留小数

        /// <summary>
        /// Holds the values GetDwgImage writes field by field; the struct is never marshaled, so
        /// its in-memory layout and padding do not affect the 14 bytes produced.
        /// </summary>
        private struct BITMAPFILEHEADER
        {
            public short bfType;
            public int bfSize;
            public short bfReserved1;
            public short bfReserved2;
            public int bfOffBits;
        }
        /// <summary>
        /// Registry subkey names under HKLM\SOFTWARE\Autodesk\AutoCAD that GetCADPathByReg reads;
        /// on a machine without these exact keys it returns an empty path.
        /// </summary>
        private static string AcadVersion = "R17.1";
        private static string AcadSubVersion = "ACAD-6001:804";
    }
}
