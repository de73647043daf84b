// Stand-in for AutoCAD's .NET API (Autodesk.AutoCAD.Windows): a palette set is AutoCAD's docking
// palette window; here it is the plainest real window, a WinForms form with one tab per added control.
using System;
using System.Drawing;

namespace Autodesk.AutoCAD.Windows
{
    [Flags]
    public enum DockSides
    {
        None = 0,
        Left = 0x1000,
        Right = 0x2000,
        Top = 0x4000,
        Bottom = 0x8000
    }

    public class Window
    {
        private Window()
        {
        }

        public enum State
        {
            Normal = 1
        }
    }

    public class PaletteSet
    {
        private readonly System.Windows.Forms.Form form;
        private readonly System.Windows.Forms.TabControl tabs;

        public PaletteSet(string name)
        {
            form = new System.Windows.Forms.Form { Text = name, ShowInTaskbar = false };
            tabs = new System.Windows.Forms.TabControl { Dock = System.Windows.Forms.DockStyle.Fill };
            form.Controls.Add(tabs);
        }

        internal DockSides DockSide { get; private set; }
        internal bool KeepsFocus { get; private set; }

        public void Add(string name, System.Windows.Forms.Control control)
        {
            System.Windows.Forms.TabPage page = new System.Windows.Forms.TabPage(name);
            control.Dock = System.Windows.Forms.DockStyle.Fill;
            page.Controls.Add(control);
            tabs.TabPages.Add(page);
        }

        public IntPtr Handle
        {
            get { return form.IsDisposed ? IntPtr.Zero : form.Handle; }
        }

        public bool Visible
        {
            internal get { return form.Visible; }
            set { form.Visible = value; }
        }

        public bool KeepFocus
        {
            // This only records the flag in KeepsFocus and leaves the form's focus handling
            // unchanged, unlike AutoCAD, where the setting governs whether the palette set keeps
            // focus.
            set { KeepsFocus = value; }
        }

        // 停靠：窗口贴到工作区的对应边上
        public DockSides Dock
        {
            set
            {
                DockSide = value;
                Rectangle area = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea;
                if ((value & DockSides.Bottom) != 0)
                {
                    form.Location = new Point(area.Left, area.Bottom - form.Height);
                }
                else if ((value & DockSides.Right) != 0)
                {
                    form.Location = new Point(area.Right - form.Width, area.Top);
                }
                else if (value != 0)
                {
                    form.Location = new Point(area.Left, area.Top);
                }
            }
        }

        public Size Size
        {
            internal get { return form.Size; }
            set { form.Size = value; }
        }

        public Size MinimumSize
        {
            set { form.MinimumSize = value; }
        }

        public Window.State WindowState
        {
            set
            {
                if (value == Window.State.Normal)
                {
                    form.WindowState = System.Windows.Forms.FormWindowState.Normal;
                }
            }
        }

        public void Close()
        {
            form.Close();
            form.Dispose();
        }
    }
}
