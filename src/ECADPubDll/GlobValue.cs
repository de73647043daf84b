using System.IO;

namespace ECADPubDll
{
    /// <summary>
    /// 全局值
    /// </summary>
    public class GlobValue
    {
        /// <summary>
        /// 程序所在目录（资源如 复核\指标复核.JPG 放在其下）
        /// </summary>
        public static string GcPath_debug = Path.GetDirectoryName(typeof(GlobValue).Assembly.Location);
    }
}
