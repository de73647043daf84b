/*
 * Shows and closes AutoCAD palette sets, keeping at most one recorded set per name in a static
 * dictionary. Showing under a name first hides, closes and unrecords any earlier set with that
 * name, then builds a new PaletteSet, adds each control as a tab titled from its Tag, sizes,
 * shows, docks and records it. The static Palette field holds the most recently created set, and
 * SetPaletteSetState acts only on that field. ClosePaletteSet undoes a show by name.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.Geometry;
namespace AcEdPublicDll
{
    public class CADPalette
    {
        //记录当前激活的面板
        public static PaletteSet Palette;

        #region 3、调色板
        /// <summary>
        /// Keyed by the name passed to a show call; each show call ends by adding its new set here
        /// under that name.
        /// </summary>
        public static Dictionary<string, PaletteSet> ShowPaletteSetDic = new Dictionary<string, PaletteSet>();

        /// <summary>
        /// 使用Palette方式
        /// </summary>
        /// <param name="name">PaletteSet名称</param>
        /// <param name="frmControlList">控件列表</param>
        /// <param name="sides">窗口停靠的位置；可多选通过 |操作</param>
        /// <param name="size">窗口大小</param>
        public static void ShowPaletteSet2(string name, List<Control> frmControlList, Autodesk.AutoCAD.Windows.DockSides sides,
            System.Drawing.Size size)
        {
            if (ShowPaletteSetDic != null && ShowPaletteSetDic.Count > 0)
            {
                if (ShowPaletteSetDic.ContainsKey(name))
                {
                    // A zero handle is treated as a window that no longer exists, so only a live
                    // window is hidden and closed; the record is removed either way, which keeps
                    // the Add at the end of the method from failing on a duplicate key.
                    if (ShowPaletteSetDic[name].Handle.ToInt32() != 0)
                    {
                        ShowPaletteSetDic[name].Visible = false;
                        ShowPaletteSetDic[name].Close();
                    }
                    //窗口已关闭（句柄为0）时也移除旧记录
                    ShowPaletteSetDic.Remove(name);
                }
            }
            Palette = new PaletteSet(name);
            foreach (Control f in frmControlList)
            {
                // Tab title rule: a string Tag is the title, a Dictionary Tag supplies its "TEXT"
                // entry, and a null Tag gives an empty title; a control whose Tag is any other
                // type is not added.
                if (f.Tag != null)
                {
                    if (f.Tag is string)
                    {
                        Palette.Add(f.Tag.ToString(), f);
                    }
                    else if (f.Tag is Dictionary<string, string>)
                    {
                        Dictionary<string, string> t = f.Tag as Dictionary<string, string>;
                        Palette.Add(t["TEXT"], f);
                    }
                }
                else
                {
                    Palette.Add("", f);
                }
            }
            Palette.MinimumSize = size;
            Palette.Size = size;
            // Runs after Palette holds the new set, so the state applies to it rather than to a
            // previous one.
            SetPaletteSetState();
            Palette.Visible = true;
            Palette.KeepFocus = true;
            Palette.Dock = sides;
            ShowPaletteSetDic.Add(name, Palette);
        }

        public static void ClosePaletteSet(string name)
        {
            if (ShowPaletteSetDic != null && ShowPaletteSetDic.Count > 0)
            {
                if (ShowPaletteSetDic.ContainsKey(name))
                {
                    // The record is dropped whether or not the window still has a handle, so a
                    // later show call with this name starts fresh.
                    PaletteSet ps = ShowPaletteSetDic[name];
                    ShowPaletteSetDic.Remove(name);
                    if (ps.Handle.ToInt32() != 0)
                    {
                        ps.Visible = false;
                        ps.Close();
                    }
                }
            }
        }

        /// <summary>
        /// 使用Palette方式（停靠在底部）
        /// </summary>
        /// <param name="name">PaletteSet名称</param>
        /// <param name="frmControlList">控件列表</param>
        /// <param name="sides">窗口停靠的位置（未使用）</param>
        /// <param name="size">窗口大小</param>
        public static void ShowPaletteSet(string name, List<Control> frmControlList, Autodesk.AutoCAD.Windows.DockSides sides,
            System.Drawing.Size size)
        {
            if (ShowPaletteSetDic != null && ShowPaletteSetDic.Count > 0)
            {
                if (ShowPaletteSetDic.ContainsKey(name))
                {
                    if (ShowPaletteSetDic[name].Handle.ToInt32() != 0)
                    {
                        ShowPaletteSetDic[name].Visible = false;
                        ShowPaletteSetDic[name].Close();
                    }
                    //窗口已关闭（句柄为0）时也移除旧记录
                    ShowPaletteSetDic.Remove(name);
                }
            }
            // Same close-and-rebuild flow as ShowPaletteSet2, but the sides argument is ignored
            // and KeepFocus is not set.
            Palette = new PaletteSet(name);
            foreach (Control f in frmControlList)
            {
                if (f.Tag != null)
                {
                    if (f.Tag is string)
                    {
                        Palette.Add(f.Tag.ToString(), f);
                    }
                    else if (f.Tag is Dictionary<string, string>)
                    {
                        Dictionary<string, string> t = f.Tag as Dictionary<string, string>;
                        Palette.Add(t["TEXT"], f);
                    }
                }
                else
                {
                    Palette.Add("", f);
                }
            }
            // Shown before state and size are applied, the reverse of ShowPaletteSet2's order.
            Palette.Visible = true;
            SetPaletteSetState();
            Palette.Size = size;
            // Always docks at the bottom.
            Palette.Dock = DockSides.Bottom;
            Palette.MinimumSize = size;
            ShowPaletteSetDic.Add(name, Palette);
        }

        /// <summary>
        /// 设置调色板样式
        /// </summary>
        public static void SetPaletteSetState()
        {
            Palette.WindowState = Autodesk.AutoCAD.Windows.Window.State.Normal;
        }
        #endregion 
    }
}
