using System;
using System.Diagnostics;

namespace AcEdPublicDll
{
    /// <summary>
    /// 网络共享连接
    /// </summary>
    public class CConnNetShare
    {
        /// <summary>
        /// 以用户名、密码连接网络共享（net use）；连不上时返回 false
        /// </summary>
        public static bool ConnectNetUse(string path, string user, string pwd)
        {
            try
            {
                ProcessStartInfo info = new ProcessStartInfo("net", "use " + path + " " + pwd + " /user:" + user);
                info.UseShellExecute = false;
                info.CreateNoWindow = true;
                info.RedirectStandardOutput = true;
                info.RedirectStandardError = true;
                using (Process proc = Process.Start(info))
                {
                    proc.WaitForExit(15000);
                    return proc.HasExited && proc.ExitCode == 0;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
