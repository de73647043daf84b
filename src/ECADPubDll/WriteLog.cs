/*
 * Appends timestamped lines to a log file in the temp folder. The Exception overload passes
 * ex.ToString(), or an empty message for null, to the string overload, whose catch swallows every
 * write failure.
 */
using System;
using System.IO;

namespace ECADPubDll
{
    /// <summary>
    /// 错误日志：追加写入临时目录下的日志文件，本身从不抛出异常
    /// </summary>
    public class WriteLog
    {
        public static string LogPath = Path.Combine(Path.GetTempPath(), "AcEdPublicDll.log");

        public static void CreateLog(string message)
        {
            try
            {
                File.AppendAllText(LogPath, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + message + Environment.NewLine);
            }
            catch (Exception)
            {
            }
        }

        public static void CreateLog(Exception ex)
        {
            CreateLog(ex == null ? "" : ex.ToString());
        }
    }
}
