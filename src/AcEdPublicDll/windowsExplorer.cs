/*
 * Fills a WinForms TreeView with the folders and files under a root path, one level at a time.
 * InitExplorer builds the root node and its first level, then hooks BeforeExpand, which clears and
 * refills a node each time it is opened. A folder gets an empty placeholder child when it holds
 * anything, so the tree shows an expand box before its contents are read. Files can pass through
 * an extension filter, and shell icons are cached in one ImageList per extension, with one shared
 * entry for folders. When serverName is set, the share is connected first and each listing logs on
 * with the static userName and userPsw and runs impersonated.
 */
using System;
using System.Collections.Generic;
using System.Security.Principal;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Threading;

namespace AcEdPublicDll
{
    /// <summary>
    /// Construction only stores settings; nothing touches the disk or the tree until InitExplorer
    /// runs, and serverName must be set before that call because InitExplorer and every expansion
    /// read it.
    /// </summary>
    public class windowsExplorer
    {
        //如果采网络共享
        public static string userName { get; set; }
        /// <summary>
        /// Both credential properties are static, so every instance shares them; the filtering
        /// constructor does not set them and keeps whatever an earlier caller stored.
        /// </summary>
        public static string userPsw { get; set; }
        /// <summary>
        /// Null or empty selects plain local listing; any other value makes InitExplorer connect to
        /// the share and makes each listing run under LogonUser impersonation.
        /// </summary>
        public string serverName { get; set; }

        /// <summary>
        /// Created in InitExplorer and attached to the tree; every node's ImageIndex is a position
        /// in this list.
        /// </summary>
        ImageList imgList;
        /// <summary>
        /// Position of the last image added; starting at -1 makes the first icon index 0.
        /// </summary>
        int nIndex;
        /// <summary>
        /// Maps a file extension to its image index, with the key "" used for folders, so each icon
        /// is fetched from the shell once; e.g. first folder gets 0, first ".dwg" file 1, first
        /// ".pdf" file 2.
        /// </summary>
        Dictionary<string, int> imageListDic;

        TreeView treeView;
        /// <summary>
        /// Reused output buffer for every SHGetFileInfo call; only its hIcon is read back.
        /// </summary>
        SHFILEINFO shinfo;
        private IntPtr hImgSmall;
        private IntPtr hImgLarge;

        //是否过滤
        bool isFilter;
        /// <summary>
        /// With filtering on, true keeps only files whose extension is in postFixList and false
        /// hides exactly those files.
        /// </summary>
        bool isFilterShow;
        /// <summary>
        /// Held in upper case and compared with Path.GetExtension, which includes the leading dot,
        /// so entries match only if they carry the dot, e.g. ".dwg".
        /// </summary>
        List<string> postFixList;


        //父目录
        string rootPath;
        /// <summary>
        /// Unfiltered mode: every file is listed.
        /// </summary>
        public windowsExplorer(string _rootPath,TreeView _treeView ,string user,string pwd)
        {
            // postFixList stays null here, which is only safe because it is read just when
            // isFilter is true.
            isFilter = false;//默认不支持过滤
            rootPath = _rootPath;
            treeView = _treeView;
            userName = user;
            userPsw = pwd;          
        }
        //指定过滤类型
        public windowsExplorer(string _rootPath, TreeView _treeView,bool _isFilterShow ,List<string> _postFixList)
        {
            isFilter = true;//默认支持过滤
           
            postFixList = new List<string>();
            // Upper-casing each entry makes the later match case-insensitive: ".dwg" is stored as
            // ".DWG" and compared with the file's extension upper-cased.
            for (int i = 0; i < _postFixList.Count; i++)
            {
                postFixList.Add(_postFixList[i].ToUpper());
            }
            isFilterShow = _isFilterShow;
            rootPath = _rootPath;
            treeView = _treeView;
        }
         
        /// <summary>
        /// 初始化资源管理器
        /// </summary>
        public void InitExplorer()
        {
            // With no root, nothing is added and BeforeExpand is never hooked, so the tree stays
            // empty.
            if (string.IsNullOrEmpty(rootPath))
                return;
            // Dropping a trailing backslash lets Path.GetFileName return the last folder name:
            // "D:\\Docs\\" becomes "D:\\Docs" and the root is shown as "Docs".
            int lastSlash = rootPath.LastIndexOf("\\");
            if (lastSlash == rootPath.Length - 1)
            {
                rootPath = rootPath.Substring(0, rootPath.Length - 1);
            }
            //图片列表索引
            nIndex = -1;
            // The icon cache and image list are rebuilt here, so indexes always match the list the
            // tree now uses.
            imageListDic = new Dictionary<string, int>();

            imgList = new ImageList();//初始image
            imgList.ColorDepth = ColorDepth.Depth32Bit;//内存大小
            // The list is attached before any node is added so the image indexes set below resolve
            // against it.
            treeView.ImageList = imgList;//添加imgList

            shinfo = new SHFILEINFO();//初始化icon类
            TreeNode rootNode = new TreeNode();
            // Tag holds the full path; every later expansion lists the folder named by this Tag,
            // while Text shows only the name.
            rootNode.Tag = rootPath;
            string text = Path.GetFileName(rootPath);
            //1
            if (serverName == "" || string.IsNullOrEmpty(serverName))
            {
               
                // A missing root ends setup before any node is added or the handler is hooked.
                if (Directory.Exists(rootPath))
                {
                    int cIndex = -1;
                    //是否加载过
                    if (imageListDic.ContainsKey(""))
                    {
                        cIndex = imageListDic[""];
                    }
                    else
                    {
                        hImgSmall = Win32.SHGetFileInfo("", 0,
          ref shinfo,
          (uint)Marshal.SizeOf(shinfo),
       Win32.SHGFI_ICON | Win32.SHGFI_SMALLICON);
                        Icon iconSmall = Icon.FromHandle(shinfo.hIcon);
                        imgList.Images.Add(iconSmall);
                        // Incrementing once per Add keeps each dictionary value equal to the
                        // image's position in imgList.
                        nIndex++;
                        cIndex = nIndex;
                        imageListDic.Add("", cIndex);
                    }
                    rootNode.SelectedImageIndex = rootNode.ImageIndex = cIndex;
                }
                else
                {
                    return;
                }
                rootNode.Text = text;

                //显示父目录
                treeView.Nodes.Add(rootNode);

                //添加下级节点
                AddCurrentClassContentShare(rootNode);

                // Expanding before BeforeExpand is hooked keeps the first level, just added, from
                // being cleared and listed again; Nodes[0] is the root only if the tree held no
                // nodes before.
                treeView.Nodes[0].Expand();
                treeView.BeforeExpand += new TreeViewCancelEventHandler(treeView_BeforeExpand);
            }
                //2
            else
            {
                // Any exception from connecting, waiting or listing lands in the catch, which
                // shows an error dialog and leaves the tree as far as it got.
                try
                {
                    //连接网络
                    bool break_flag = CConnNetShare.ConnectNetUse(rootPath, userName, userPsw);
                    //需要先访问一次共享服务的机器
                    break_flag = CConnNetShare.ConnectNetUse(serverName, userName, userPsw);
                    // Waits one second after connecting before checking that the root path exists.
                    Thread.Sleep(1000);
                    if (Directory.Exists(rootPath))
                    {
                        int cIndex = -1;
                        //是否加载过
                        if (imageListDic.ContainsKey(""))
                        {
                            cIndex = imageListDic[""];
                        }
                        else
                        {
                            hImgSmall = Win32.SHGetFileInfo("", 0,
              ref shinfo,
              (uint)Marshal.SizeOf(shinfo),
           Win32.SHGFI_ICON | Win32.SHGFI_SMALLICON);
                            Icon iconSmall = Icon.FromHandle(shinfo.hIcon);
                            imgList.Images.Add(iconSmall);
                            nIndex++;
                            cIndex = nIndex;
                            imageListDic.Add("", cIndex);
                        }
                        rootNode.SelectedImageIndex = rootNode.ImageIndex = cIndex;
                    }
                    else
                    {
                        return;
                    }
                    rootNode.Text = text;

                    //显示父目录
                    treeView.Nodes.Add(rootNode);

                    //添加下级节点
                    AddCurrentClassContentShare(rootNode);

                    treeView.Nodes[0].Expand();
                    treeView.BeforeExpand += new TreeViewCancelEventHandler(treeView_BeforeExpand);
                }
                catch (Exception e1)
                {
                    // The dialog text reports a load error while reading the required case
                    // materials and asks the user to check the network settings.
                    MessageBox.Show("加载错误：读取案卷必备材料出错！请检查网络配置！",
                        "系统提示",
                         MessageBoxButtons.OK,
                             MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Runs before any node opens: it selects the node, then replaces its children with a fresh
        /// listing, so contents reflect the disk at each expansion.
        /// </summary>
        void treeView_BeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            treeView.SelectedNode = e.Node;
            TreeNode node = treeView.SelectedNode;
            // Placeholder nodes have no Tag and are skipped.
            if (node == null||node.Tag==null)
            {
                return;
            }
            // Clearing removes the placeholder or the previous listing before the node is
            // refilled.
            node.Nodes.Clear();
            AddCurrentClassContentShare(node);
        }
        /// <summary>
        /// 展开所有的子节点，都添加路径为“父节点路径+节点内容”
        /// </summary>
        /// <param name="node"></param>
       
        void AddCurrentClassContentShare(TreeNode node)
        {           
                AddCurrentClassContentWebDev(node);
        }
        /// <summary>
        ///WebDev服务器，因为WebDev服务存在账户权限问题
        /// </summary>
        /// <param name="node"></param>
        void AddCurrentClassContentWebDev(TreeNode node)
        {
           
            // Local mode lists with the process's own rights; the other branch does the same work
            // under impersonation.
            if (serverName== "" || string.IsNullOrEmpty(serverName))
            {
                string[] childPathArry = null;
                try
                {
                    // An unreadable or deleted folder leaves the array null, so no subfolders are
                    // added, but files are still tried below.
                    childPathArry = Directory.GetDirectories(node.Tag.ToString());
                }
                catch (Exception e)
                {
                }

                if (childPathArry != null)
                {
                    for (int i = 0; i < childPathArry.Length; i++)
                    {
                        #region
                        int cIndex = -1;
                        //是否加载过
                        if (imageListDic.ContainsKey(""))
                        {
                            cIndex = imageListDic[""];
                        }
                        else
                        {
                            hImgSmall = Win32.SHGetFileInfo("", 0,
              ref shinfo,
              (uint)Marshal.SizeOf(shinfo),
           Win32.SHGFI_ICON | Win32.SHGFI_SMALLICON);
                            Icon iconSmall = Icon.FromHandle(shinfo.hIcon);
                            imgList.Images.Add(iconSmall);
                            nIndex++;
                            cIndex = nIndex;
                            imageListDic.Add("", cIndex);
                        }
                        #endregion
                        TreeNode childNode = new TreeNode();
                        string path = childPathArry[i];
                        // Tag keeps the full path for later expansion; Text falls back to the full
                        // path if the folder no longer exists.
                        childNode.Tag = path;
                        if (Directory.Exists(path))
                        {
                            DirectoryInfo dir = new DirectoryInfo(path);
                            path = dir.Name;
                        }

                        childNode.SelectedImageIndex = childNode.ImageIndex = cIndex;
                        childNode.Text = path;
                        node.Nodes.Add(childNode);

                        // Looks one level ahead only to decide whether to add a placeholder; the
                        // contents themselves are read when the node is expanded.
                        string[] tmpChildPathArry = null;
                        string[] tmpChildFileArry = null;
                        try
                        {
                            tmpChildPathArry = Directory.GetDirectories(childNode.Tag.ToString());
                        }
                        catch (Exception e)
                        {
                        }
                        try
                        {
                            tmpChildFileArry = Directory.GetFiles(childNode.Tag.ToString());
                        }
                        catch (Exception e)
                        {
                        }

                        // Files are counted before filtering, so a folder whose only files are
                        // filtered out still shows an expand box and opens empty.
                        if ((tmpChildPathArry != null && tmpChildPathArry.Length != 0) ||
                            (tmpChildFileArry != null && tmpChildFileArry.Length != 0))
                        {
                            // The placeholder only makes the expand box appear; BeforeExpand
                            // clears it before listing the real contents.
                            TreeNode virtualNode = new TreeNode();
                            childNode.Nodes.Add(virtualNode);
                        }
                    }
                }

               
               
                 //无权访问或已删除的文件夹不列文件
                 string[] fileArry = new string[0];
                 // On failure the empty array stays, so no files are listed for this folder.
                 try
                 {
                     fileArry = Directory.GetFiles(node.Tag.ToString());
                 }
                 catch (Exception e)
                 {
                 }
                    // Paths that pass the filter are gathered first; nodes and icons are created
                    // in the next loop.
                    List<string> luSource = new List<string>();
                    for (int i = 0; i < fileArry.Length; i++)
                    {
                        string path = fileArry[i];
                        string extention=Path.GetExtension(path);
                        // E.g. with list {".DWG"} and show true, "a.dwg" is kept and "b.pdf"
                        // dropped; with show false the reverse.
                        if (isFilter)
                        {

                            if (postFixList.Contains(extention.ToUpper()))
                            {
                                if (isFilterShow)
                                {
                                    luSource.Add(path);
                                }

                            }
                            else
                            {
                                if (isFilterShow == false)
                                {
                                    luSource.Add(path);
                                }
                            }
                    }
                        else
                        {
                            luSource.Add(path);
                        }
                    }
                    for (int i = 0; i < luSource.Count; i++)
                    {
                        TreeNode childNode = new TreeNode();
                        string path = luSource[i];
                        //捕获不同文件的图标
                        int cIndex = -1;
                        // The extension keeps its case on disk and the dictionary compares
                        // case-sensitively, so ".DWG" and ".dwg" each fetch their own icon.
                        string extension = Path.GetExtension(path);
                        //是否加载过
                        if (imageListDic.ContainsKey(extension))
                        {
                            cIndex = imageListDic[extension];
                        }
                        else
                        {
                            // The icon is taken from the first file seen with this extension and
                            // reused for all later files with it.
                            hImgSmall = Win32.SHGetFileInfo(path, 0,
              ref shinfo,
              (uint)Marshal.SizeOf(shinfo),
           Win32.SHGFI_ICON | Win32.SHGFI_SMALLICON);
                            Icon iconSmall = Icon.FromHandle(shinfo.hIcon);
                            imgList.Images.Add(iconSmall);
                            nIndex++;
                            cIndex = nIndex;
                            imageListDic.Add(extension, cIndex);
                        }

                        childNode.Tag = path;
                        // A file that vanished since the listing keeps its full path as its text.
                        if (File.Exists(path))
                        {
                            path = Path.GetFileName(path);
                        }
                        childNode.Text = path;
                        childNode.SelectedImageIndex = childNode.ImageIndex = cIndex;
                        node.Nodes.Add(childNode);
                }


            }
            else
            {
                #region webdev添加账户权限

                // Receives the logon token LogonUser creates for the impersonation below.
                IntPtr hToken = new IntPtr(0);
                WindowsIdentity _WIdentity = null;
                WindowsImpersonationContext _WImpContext = null;
                //身份验证

                if (CWinFun.LogonUser(userName, serverName, userPsw,
                   9,//LOGON32_LOGON_NEW_CREDENTIALS,
                   0,//LOGON32_PROVIDER_DEFAULT,
                   ref hToken) != 0)
                {
                    // Reached only when LogonUser returns nonzero; logon type 9 applies the given
                    // credentials to outgoing network access while the local identity stays the
                    // same. If logon fails, nothing is added and the node, already cleared, stays
                    // empty.
                    using (_WIdentity = new WindowsIdentity(hToken))
                    {
                        // Disposing the context at the end of this block ends impersonation, so
                        // every disk access for the share must stay inside it.
                        using (_WImpContext = _WIdentity.Impersonate())
                        {
                            //同share服务器代码
                            string[] childPathArry = null;
                            try
                            {
                                // A failure leaves the array null and skips subfolders, as in
                                // local mode.
                                childPathArry = Directory.GetDirectories(node.Tag.ToString());
                            }
                            catch (Exception e)
                            {
                            }

                            if (childPathArry != null)
                            {
                                for (int i = 0; i < childPathArry.Length; i++)
                                {
                                    #region
                                    int cIndex = -1;
                                    //是否加载过
                                    if (imageListDic.ContainsKey(""))
                                    {
                                        cIndex = imageListDic[""];
                                    }
                                    else
                                    {
                                        hImgSmall = Win32.SHGetFileInfo("", 0,
                      ref shinfo,
                      (uint)Marshal.SizeOf(shinfo),
                   Win32.SHGFI_ICON | Win32.SHGFI_SMALLICON);
                                        Icon iconSmall = Icon.FromHandle(shinfo.hIcon);
                                        imgList.Images.Add(iconSmall);
                                        nIndex++;
                                        cIndex = nIndex;
                                        imageListDic.Add("", cIndex);
                                    }
                                    #endregion
                                    TreeNode childNode = new TreeNode();
                                    string path = childPathArry[i];
                                    // Full path in Tag, short name in Text, with the full path as
                                    // fallback text.
                                    childNode.Tag = path;
                                    if (Directory.Exists(path))
                                    {
                                        DirectoryInfo dir = new DirectoryInfo(path);
                                        path = dir.Name;
                                    }

                                    childNode.SelectedImageIndex = childNode.ImageIndex = cIndex;
                                    childNode.Text = path;
                                    node.Nodes.Add(childNode);

                                    string[] tmpChildPathArry = null;
                                    string[] tmpChildFileArry = null;
                                    try
                                    {
                                        tmpChildPathArry = Directory.GetDirectories(childNode.Tag.ToString());
                                    }
                                    catch (Exception e)
                                    {
                                    }
                                    try
                                    {
                                        tmpChildFileArry = Directory.GetFiles(childNode.Tag.ToString());
                                    }
                                    catch (Exception e)
                                    {
                                    }

                                    // Any subfolder or file, counted before filtering, earns the
                                    // placeholder that shows the expand box.
                                    if ((tmpChildPathArry != null && tmpChildPathArry.Length != 0) ||
                                        (tmpChildFileArry != null && tmpChildFileArry.Length != 0))
                                    {
                                        TreeNode virtualNode = new TreeNode();
                                        childNode.Nodes.Add(virtualNode);
                                    }
                                }
                            }


                            string[] fileArry = new string[0];
                            try
                            {
                                // An unreadable folder keeps the empty array and lists no files.
                                fileArry = Directory.GetFiles(node.Tag.ToString());
                            }
                            catch (Exception e)
                            {
                            }
                            List<string> luSource = new List<string>();
                            for (int i = 0; i < fileArry.Length; i++)
                            {
                                string path = fileArry[i];
                                string extention = Path.GetExtension(path);
                                // Same keep-or-drop rule as local mode, decided by isFilter and
                                // isFilterShow.
                                if (isFilter)
                                {

                                    if (postFixList.Contains(extention.ToUpper()))
                                    {
                                        if (isFilterShow)
                                        {
                                            luSource.Add(path);
                                        }

                                    }
                                    else
                                    {
                                        if (isFilterShow == false)
                                        {
                                            luSource.Add(path);
                                        }
                                    }
                                }
                                else
                                {
                                    luSource.Add(path);
                                }
                            }
                            for (int i = 0; i < luSource.Count; i++)
                            {
                                TreeNode childNode = new TreeNode();
                                string path = luSource[i];
                                //捕获不同文件的图标
                                int cIndex = -1;
                                string extension = Path.GetExtension(path);
                                //是否加载过
                                if (imageListDic.ContainsKey(extension))
                                {
                                    cIndex = imageListDic[extension];
                                }
                                else
                                {
                                    // The shell icon is read from this file's path while still
                                    // impersonated, so the path on the share is reached with the
                                    // logged-on credentials.
                                    hImgSmall = Win32.SHGetFileInfo(path, 0,
                  ref shinfo,
                  (uint)Marshal.SizeOf(shinfo),
               Win32.SHGFI_ICON | Win32.SHGFI_SMALLICON);
                                    Icon iconSmall = Icon.FromHandle(shinfo.hIcon);
                                    imgList.Images.Add(iconSmall);
                                    nIndex++;
                                    cIndex = nIndex;
                                    imageListDic.Add(extension, cIndex);
                                }

                                childNode.Tag = path;
                                // Keeps the full path as text if the file is gone.
                                if (File.Exists(path))
                                {
                                    path = Path.GetFileName(path);
                                }
                                childNode.Text = path;
                                childNode.SelectedImageIndex = childNode.ImageIndex = cIndex;
                                node.Nodes.Add(childNode);
                            }


                        }
                    }
                }
                #endregion
            }
           
        }

    }

}
