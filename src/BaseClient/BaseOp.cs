/*
 * Static data access plus the process-wide login session. Each query or command opens its own
 * connection from ConnectionString, so that string must be set before any call. ReturnSaveSql
 * turns the row states of a DataTable into one SQL batch. PublicSaveData runs that batch through
 * ExcSql in a single transaction, and on success accepts the changes and sets IsSaved. GetTableId
 * issues per-table ids from the TableIdNo counter table.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Text;

namespace BaseClient
{
    /// <summary>
    /// 数据库访问层和登录会话
    /// </summary>
    public static class BaseOp
    {
        /// <summary>数据库连接串，由调用者设置</summary>
        public static string ConnectionString = "";

        //登录后设置的会话
        public static int Orgid;
        public static int Userid;
        public static string Username = "";
        public static string OrgShortName = "";
        public static string Datarang = "";
        /// <summary>
        /// The SystemParameters test expects this to be the same table passed to
        /// OparateSyspara.SaveCode once that call returns.
        /// </summary>
        public static DataTable Syspara;

        /// <summary>数据已保存的标记，由 OpenSaved 设置</summary>
        public static bool IsSaved;

        /// <summary>
        /// 执行查询，每个结果集返回一个表
        /// </summary>
        public static DataSet ReturnDataSet(string arg_sql)
        {
            // Fill adds one table per result set, so two selects in one string give Tables[0] and
            // Tables[1]; the connection is disposed before returning.
            DataSet ls_Ds = new DataSet();
            using (SqlConnection conn = new SqlConnection(ConnectionString))
            {
                conn.Open();
                new SqlDataAdapter(new SqlCommand(arg_sql, conn)).Fill(ls_Ds);
            }
            return ls_Ds;
        }

        /// <summary>
        /// 执行查询，返回第一个结果表
        /// </summary>
        public static DataTable ReturnDataTable(string arg_sql)
        {
            // A statement with no result set leaves the DataSet without tables, and this index
            // then throws.
            return ReturnDataSet(arg_sql).Tables[0];
        }

        /// <summary>
        /// 返回第一行第一列的值
        /// </summary>
        public static string ReturnValu(string arg_sql)
        {
            using (SqlConnection conn = new SqlConnection(ConnectionString))
            {
                conn.Open();
                // Convert.ToString gives an empty string both for no row and for a NULL value;
                // numbers use invariant formatting, so count(*) comes back as "0".
                return Convert.ToString(new SqlCommand(arg_sql, conn).ExecuteScalar(), CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// 在一个事务中执行语句
        /// </summary>
        /// <returns>影响的行数，数据库拒绝时回滚并返回-1</returns>
        public static int ExcSql(string arg_sql)
        {
            using (SqlConnection conn = new SqlConnection(ConnectionString))
            {
                conn.Open();
                // The whole string, which may hold several statements, runs in one transaction, so
                // a failure in any statement also undoes the earlier ones.
                SqlTransaction tran = conn.BeginTransaction();
                try
                {
                    int l_num = new SqlCommand(arg_sql, conn, tran).ExecuteNonQuery();
                    tran.Commit();
                    return l_num;
                }
                catch (Exception)
                {
                    // Only failures while executing or committing return -1; a failed Open or
                    // BeginTransaction throws to the caller.
                    tran.Rollback();
                    return -1;
                }
            }
        }

        public static int ExcStr(string arg_sql)
        {
            return ExcSql(arg_sql);
        }

        /// <summary>
        /// 取某表的下一个标识
        /// </summary>
        public static long GetTableId(string arg_table)
        {
            // Quotes in the name are doubled because the name is pasted into the SQL text, so O'X
            // becomes O''X.
            string ls_name = arg_table.Replace("'", "''");
            using (SqlConnection conn = new SqlConnection(ConnectionString))
            {
                conn.Open();
                SqlTransaction tran = conn.BeginTransaction();
                // The increment and the read share one transaction, so the value read back is this
                // caller's own increment; a name with no counter row gets one with MaxId 1, so the
                // ids for a table run 1, 2, 3 and on.
                if (new SqlCommand("update TableIdNo set MaxId = MaxId + 1 where TableName = '" + ls_name + "'", conn, tran).ExecuteNonQuery() == 0)
                {
                    new SqlCommand("insert into TableIdNo (TableName, MaxId) values ('" + ls_name + "', 1)", conn, tran).ExecuteNonQuery();
                }
                long l_id = Convert.ToInt64(new SqlCommand("select MaxId from TableIdNo where TableName = '" + ls_name + "'", conn, tran).ExecuteScalar());
                tran.Commit();
                return l_id;
            }
        }

        public static DateTime GetServerDateTime()
        {
            using (SqlConnection conn = new SqlConnection(ConnectionString))
            {
                conn.Open();
                // Reads the database server's clock, not the local machine's.
                return Convert.ToDateTime(new SqlCommand("select getdate()", conn).ExecuteScalar());
            }
        }

        /// <summary>
        /// 生成保存数据表变化的语句
        /// </summary>
        /// <param name="arg_table">数据表</param>
        /// <param name="arg_tablename">数据库表名</param>
        /// <param name="arg_key">主键列名</param>
        /// <returns>没有变化时返回空串</returns>
        public static string ReturnSaveSql(DataTable arg_table, string arg_tablename, string arg_key)
        {
            StringBuilder ls_SQL = new StringBuilder();
            foreach (DataRow l_row in arg_table.Rows)
            {
                StringBuilder ls_cols = new StringBuilder();
                StringBuilder ls_vals = new StringBuilder();
                // Each row is handled by its RowState: Unchanged and Detached rows add nothing,
                // and every other row adds one statement ending in a semicolon.
                switch (l_row.RowState)
                {
                    case DataRowState.Added:
                        foreach (DataColumn l_col in arg_table.Columns)
                        {
                            // NULL columns are left out, so a = 1, b = NULL, c = 'x' gives insert
                            // into T (a, c) values (1, 'x'); and b is left to the database.
                            if (l_row[l_col] == DBNull.Value) continue;
                            ls_cols.Append(ls_cols.Length > 0 ? ", " : "").Append(l_col.ColumnName);
                            ls_vals.Append(ls_vals.Length > 0 ? ", " : "").Append(SqlValue(l_row[l_col]));
                        }
                        ls_SQL.Append("insert into " + arg_tablename + " (" + ls_cols + ") values (" + ls_vals + ");");
                        break;
                    case DataRowState.Modified:
                        foreach (DataColumn l_col in arg_table.Columns)
                        {
                            // Only columns whose current value differs from the original are set;
                            // a row edited back to its starting values produces no update.
                            if (Equals(l_row[l_col, DataRowVersion.Original], l_row[l_col, DataRowVersion.Current])) continue;
                            ls_cols.Append(ls_cols.Length > 0 ? ", " : "").Append(l_col.ColumnName + " = " + SqlValue(l_row[l_col]));
                        }
                        if (ls_cols.Length > 0)
                        {
                            // The key comes from the Original version, so a row whose key was
                            // edited still updates the database row it was loaded from.
                            ls_SQL.Append("update " + arg_tablename + " set " + ls_cols + " where " + arg_key + " = " + SqlValue(l_row[arg_key, DataRowVersion.Original]) + ";");
                        }
                        break;
                    case DataRowState.Deleted:
                        // A Deleted row has only an Original version, so the key must be read from
                        // that version.
                        ls_SQL.Append("delete from " + arg_tablename + " where " + arg_key + " = " + SqlValue(l_row[arg_key, DataRowVersion.Original]) + ";");
                        break;
                }
            }
            return ls_SQL.ToString();
        }

        /// <summary>
        /// Builds a literal: NULL, strings with doubled quotes (O'Hara becomes 'O''Hara'), 1 or 0
        /// for bool, quoted Guid, DateTime quoted to the second, and anything else, such as a
        /// number, in invariant culture, so 2.5 stays 2.5.
        /// </summary>
        private static string SqlValue(object arg_value)
        {
            if (arg_value == DBNull.Value) return "NULL";
            if (arg_value is string) return "'" + ((string)arg_value).Replace("'", "''") + "'";
            if (arg_value is bool) return (bool)arg_value ? "1" : "0";
            if (arg_value is Guid) return "'" + arg_value + "'";
            if (arg_value is DateTime) return "'" + ((DateTime)arg_value).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + "'";
            return Convert.ToString(arg_value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// 保存数据表的变化
        /// </summary>
        /// <returns>执行结果，没有要保存的返回0</returns>
        public static int PublicSaveData(DataTable arg_table, string arg_tablename, string arg_key)
        {
            string ls_SQL = ReturnSaveSql(arg_table, arg_tablename, arg_key);
            // No pending change means no database call and a result of 0.
            if (ls_SQL.Length == 0) return 0;
            int l_num = ExcSql(ls_SQL);
            // Changes are accepted only on a positive result, so after -1 or 0 the rows keep their
            // states and the same table can be saved again.
            if (l_num > 0)
            {
                arg_table.AcceptChanges();
                OpenSaved();
            }
            return l_num;
        }

        /// <summary>
        /// 记录数据已保存
        /// </summary>
        public static void OpenSaved()
        {
            // Nothing in this class resets the flag.
            IsSaved = true;
        }
    }
}
