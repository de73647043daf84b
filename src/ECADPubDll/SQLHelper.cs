/*
 * Runs a SQL query against a SQLite file and returns its rows as a DataTable, opening and
 * disposing a new connection on each call. Any failure is logged through WriteLog and yields null,
 * so callers must test for null.
 */
using System;
using System.Data;
using System.IO;
using Mono.Data.Sqlite;

namespace ECADPubDll
{
    /// <summary>
    /// 图层标准库的查询（SQLite），库文件默认在程序目录下
    /// </summary>
    public class SQLHelper
    {
        /// <summary>
        /// 数据库文件路径
        /// </summary>
        public static string DbPath = Path.Combine(GlobValue.GcPath_debug, "ECADLayer.db");

        /// <summary>
        /// 执行查询，返回结果表；查询失败时返回 null
        /// </summary>
        public static DataTable ExecuteDataTable(string sql)
        {
            try
            {
                // FailIfMissing=True makes Open fail when the file is absent, so the call ends in
                // the catch and returns null rather than creating an empty database.
                using (SqliteConnection conn = new SqliteConnection("Data Source=" + DbPath + ";FailIfMissing=True"))
                {
                    conn.Open();
                    using (SqliteDataAdapter adapter = new SqliteDataAdapter(sql, conn))
                    {
                        DataTable dt = new DataTable();
                        adapter.Fill(dt);
                        return dt;
                    }
                }
            }
            catch (Exception ex)
            {
                WriteLog.CreateLog("查询失败:" + sql + " " + ex.Message);
                return null;
            }
        }
    }
}
