// Stands in for SQL Server: the System.Data.SqlClient classes that BaseClient.BaseOp calls,
// each handing on to its Npgsql twin against PostgreSQL, after TSql.Rewrite has turned the
// T-SQL forms that the project's SQL uses and PostgreSQL rejects into PostgreSQL's own.
using System.Data;
using System.Text;
using Npgsql;

namespace System.Data.SqlClient
{
    public class SqlConnection : IDisposable
    {
        internal readonly NpgsqlConnection Inner;

        public SqlConnection(string connectionString)
        {
            Inner = new NpgsqlConnection(connectionString);
        }

        public void Open()
        {
            Inner.Open();
        }

        public SqlTransaction BeginTransaction()
        {
            return new SqlTransaction(Inner.BeginTransaction());
        }

        public void Dispose()
        {
            Inner.Dispose();
        }
    }

    public class SqlTransaction
    {
        internal readonly NpgsqlTransaction Inner;

        internal SqlTransaction(NpgsqlTransaction inner)
        {
            Inner = inner;
        }

        public void Commit()
        {
            Inner.Commit();
        }

        public void Rollback()
        {
            Inner.Rollback();
        }
    }

    public class SqlCommand
    {
        internal readonly NpgsqlCommand Inner;

        public SqlCommand(string cmdText, SqlConnection connection)
            : this(cmdText, connection, null)
        {
        }

        public SqlCommand(string cmdText, SqlConnection connection, SqlTransaction transaction)
        {
            // SqlClient sends cmdText to SQL Server exactly as written, but this stub first passes
            // it through TSql.Rewrite, so PostgreSQL can receive different text: "select 1 select
            // 2" arrives as "select 1 ;select 2", and "convert(int, x)" arrives as "CAST(x AS
            // int)".
            Inner = new NpgsqlCommand(TSql.Rewrite(cmdText), connection.Inner, transaction == null ? null : transaction.Inner);
        }

        public int ExecuteNonQuery()
        {
            return Inner.ExecuteNonQuery();
        }

        public object ExecuteScalar()
        {
            return Inner.ExecuteScalar();
        }
    }

    public class SqlDataAdapter
    {
        private readonly NpgsqlDataAdapter Inner;

        public SqlDataAdapter(SqlCommand selectCommand)
        {
            Inner = new NpgsqlDataAdapter(selectCommand.Inner);
        }

        public int Fill(DataSet dataSet)
        {
            return Inner.Fill(dataSet);
        }
    }

    /// <summary>
    /// Rewrites, outside quoted strings, the T-SQL forms that PostgreSQL does not parse:
    /// statements not parted by ';', CONVERT(type, expr), EXEC name, and a number run into the next word.
    /// </summary>
    internal static class TSql
    {
        private static readonly string[] StatementStarts = { "select", "insert", "update", "delete", "exec" };

        public static string Rewrite(string sql)
        {
            StringBuilder ls_out = new StringBuilder();
            int depth = 0;
            bool inStatement = false;
            int i = 0;
            while (i < sql.Length)
            {
                char c = sql[i];
                if (c == '\'')
                {
                    int end = EndOfString(sql, i);
                    ls_out.Append(sql, i, end - i);
                    i = end;
                    inStatement = true;
                }
                else if (char.IsDigit(c))
                {
                    int end = i;
                    while (end < sql.Length && char.IsDigit(sql[end])) end++;
                    ls_out.Append(sql, i, end - i);
                    if (end < sql.Length && (char.IsLetter(sql[end]) || sql[end] == '_')) ls_out.Append(' ');
                    i = end;
                    inStatement = true;
                }
                else if (char.IsLetter(c) || c == '_')
                {
                    int end = i;
                    while (end < sql.Length && (char.IsLetterOrDigit(sql[end]) || sql[end] == '_')) end++;
                    string word = sql.Substring(i, end - i).ToLowerInvariant();
                    bool afterDot = ls_out.Length > 0 && ls_out[ls_out.Length - 1] == '.';
                    if (!afterDot && depth == 0 && inStatement && Array.IndexOf(StatementStarts, word) >= 0) ls_out.Append(';');
                    int open = SkipSpaces(sql, end);
                    if (!afterDot && word == "convert" && open < sql.Length && sql[open] == '(')
                    {
                        int close = Matching(sql, open);
                        int comma = TopLevelComma(sql, open + 1, close);
                        ls_out.Append("CAST(").Append(Rewrite(sql.Substring(comma + 1, close - comma - 1).Trim()))
                              .Append(" AS ").Append(sql.Substring(open + 1, comma - open - 1).Trim()).Append(')');
                        end = close + 1;
                    }
                    else if (!afterDot && word == "exec" && open > end)
                    {
                        int nameEnd = open;
                        while (nameEnd < sql.Length && (char.IsLetterOrDigit(sql[nameEnd]) || sql[nameEnd] == '_' || sql[nameEnd] == '.')) nameEnd++;
                        ls_out.Append("CALL ").Append(sql, open, nameEnd - open).Append("()");
                        end = nameEnd;
                    }
                    else
                    {
                        ls_out.Append(sql, i, end - i);
                    }
                    i = end;
                    inStatement = true;
                }
                else
                {
                    if (c == '(') depth++;
                    if (c == ')') depth--;
                    if (c == ';' && depth == 0) inStatement = false;
                    else if (!char.IsWhiteSpace(c)) inStatement = true;
                    ls_out.Append(c);
                    i++;
                }
            }
            return ls_out.ToString();
        }

        private static int EndOfString(string sql, int start)
        {
            int i = start + 1;
            while (i < sql.Length)
            {
                if (sql[i] == '\'' && i + 1 < sql.Length && sql[i + 1] == '\'') i += 2;
                else if (sql[i] == '\'') return i + 1;
                else i++;
            }
            return sql.Length;
        }

        private static int SkipSpaces(string sql, int start)
        {
            while (start < sql.Length && char.IsWhiteSpace(sql[start])) start++;
            return start;
        }

        private static int Matching(string sql, int open)
        {
            int depth = 0;
            for (int i = open; i < sql.Length; i++)
            {
                if (sql[i] == '\'') i = EndOfString(sql, i) - 1;
                else if (sql[i] == '(') depth++;
                else if (sql[i] == ')' && --depth == 0) return i;
            }
            return sql.Length - 1;
        }

        private static int TopLevelComma(string sql, int start, int close)
        {
            int depth = 0;
            for (int i = start; i < close; i++)
            {
                if (sql[i] == '\'') i = EndOfString(sql, i) - 1;
                else if (sql[i] == '(') depth++;
                else if (sql[i] == ')') depth--;
                else if (sql[i] == ',' && depth == 0) return i;
            }
            return start - 1;
        }
    }
}
