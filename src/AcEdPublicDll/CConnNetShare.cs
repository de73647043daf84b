/*
 * Runs the Windows net use command to connect a network share with a user and password, each
 * argument escaped by Quote, and returns true only if the process exits with code 0 within 15
 * seconds; any exception gives false.
 */
using System;
using System.Diagnostics;
using System.Text.RegularExpressions;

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
                ProcessStartInfo info = new ProcessStartInfo("net", "use " + Quote(path) + " " + Quote(pwd) + " " + Quote("/user:" + user));
                info.UseShellExecute = false;
                info.CreateNoWindow = true;
                info.RedirectStandardOutput = true;
                info.RedirectStandardError = true;
                using (Process proc = Process.Start(info))
                {
                    if (!proc.WaitForExit(15000))
                        proc.Kill();
                    return proc.HasExited && proc.ExitCode == 0;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 按 Windows 命令行规则给一个参数加引号，含空格、引号的值不被拆开
        /// </summary>
        private static string Quote(string arg)
        {
            // Backslashes before a quote are doubled and the quote is escaped, and trailing
            // backslashes are doubled so the closing quote still closes; e.g. a\ gives "a\\".
            arg = Regex.Replace(arg, @"(\\*)""", @"$1$1\""");
            return "\"" + Regex.Replace(arg, @"(\\+)$", "$1$1") + "\"";
        }
    }
}
