/*
 * Every call opens a new connection from the "MariaDB" connection string, builds its command in
 * PrepareCommand and disposes both when it returns; ExecuteReader is the exception, since its
 * reader closes the connection when the reader is closed. PrepareCommand first has
 * NamePositionalMarkers rewrite each bare '?' of a text command as @p0, @p1 and so on. It then
 * copies the incoming parameters into new MySqlParameter objects. The first ones, one per marker,
 * are bound by position and the rest by their own names. GetCount is built on ExecuteScalar.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Text;
using MySql.Data.MySqlClient;

namespace DBUtility
{
    /// <summary>
    /// Runs SQL on the program's MariaDB database (connection string "MariaDB" in Web.config).
    /// Takes MySqlParameter, OdbcParameter or any DbParameter, named with or without '@'; a text
    /// that uses bare '?' markers gets the parameters bound in order.
    /// </summary>
    public class DBHelper
    {
        public DataSet ExecuteQuery(CommandType cmdType, string cmdText, params DbParameter[] cmdParms)
        {
            using (MySqlConnection conn = new MySqlConnection(ConnectionString))
            using (MySqlCommand cmd = PrepareCommand(conn, cmdType, cmdText, cmdParms))
            using (MySqlDataAdapter da = new MySqlDataAdapter(cmd))
            {
                DataSet ds = new DataSet();
                // PrepareCommand has already opened the connection, so Fill leaves it open and the
                // using blocks close it afterwards; each result set of a multi-statement text
                // becomes its own table.
                da.Fill(ds);
                return ds;
            }
        }

        public int ExecuteNonQuery(CommandType cmdType, string cmdText, params DbParameter[] cmdParms)
        {
            using (MySqlConnection conn = new MySqlConnection(ConnectionString))
            using (MySqlCommand cmd = PrepareCommand(conn, cmdType, cmdText, cmdParms))
            {
                // The affected-row count is read before the using blocks close the connection.
                return cmd.ExecuteNonQuery();
            }
        }

        /// <summary>The first column of the first row; null when there is no row.</summary>
        public object ExecuteScalar(CommandType cmdType, string cmdText, params DbParameter[] cmdParms)
        {
            using (MySqlConnection conn = new MySqlConnection(ConnectionString))
            using (MySqlCommand cmd = PrepareCommand(conn, cmdType, cmdText, cmdParms))
            {
                // A NULL in that cell comes back as DBNull.Value rather than null, so callers have
                // to check for both.
                return cmd.ExecuteScalar();
            }
        }

        /// <summary>The reader owns its connection and closes it when it is closed.</summary>
        public DbDataReader ExecuteReader(CommandType cmdType, string cmdText, params DbParameter[] cmdParms)
        {
            // The connection is not in a using block, because the returned reader must keep it
            // open until the caller closes the reader.
            MySqlConnection conn = new MySqlConnection(ConnectionString);
            try
            {
                return PrepareCommand(conn, cmdType, cmdText, cmdParms).ExecuteReader(CommandBehavior.CloseConnection);
            }
            catch
            {
                // If Open or ExecuteReader throws, no reader exists to close the connection, so it
                // is closed here before the exception is rethrown unchanged.
                conn.Close();
                throw;
            }
        }

        public int GetCount(string tblName, string condition)
        {
            // Table name and condition are pasted in as SQL text, not as parameters:
            // GetCount("tbl_user", "state=1") gives "select count(*) from tbl_user where state=1",
            // and an empty condition drops the where.
            string sql = "select count(*) from " + tblName + (string.IsNullOrEmpty(condition) ? string.Empty : " where " + condition);
            // MySQL returns count(*) as a 64-bit number, which is converted to int here.
            return Convert.ToInt32(ExecuteScalar(CommandType.Text, sql));
        }

        private static string ConnectionString
        {
            // Read on every call; a missing "MariaDB" entry makes the indexer return null and this
            // line throw.
            get { return ConfigurationManager.ConnectionStrings["MariaDB"].ConnectionString; }
        }

        private static MySqlCommand PrepareCommand(MySqlConnection conn, CommandType cmdType, string cmdText, DbParameter[] cmdParms)
        {
            // Opened before any parameter work, so the caller's using or catch is what closes it
            // if a later step throws.
            conn.Open();
            MySqlCommand cmd = new MySqlCommand { Connection = conn, CommandType = cmdType };
            int markers = 0;
            // Only text commands are rewritten; for any other command type markers stays 0 and
            // every parameter is bound by its name.
            cmd.CommandText = cmdType == CommandType.Text ? NamePositionalMarkers(cmdText, out markers) : cmdText;
            if (cmdParms == null)
                return cmd;
            for (int i = 0; i < cmdParms.Length; i++)
            {
                DbParameter p = cmdParms[i];
                // A null entry is skipped but still uses up its position, so with two markers and
                // {null, x}, x binds to @p1 and @p0 gets no value.
                if (p == null)
                    continue;
                // For "a=? and b=?" markers is 2, so parameters 0 and 1 become @p0 and @p1
                // whatever their own names; a third parameter named "@c" or "?c" becomes "c".
                string name = i < markers ? "@p" + i : (p.ParameterName ?? "").TrimStart('@', '?');
                // Among named parameters the first with a given name wins and later duplicates are
                // dropped.
                if (i >= markers && cmd.Parameters.Contains("@" + name))
                    continue;
                // Only name, value and direction are carried over, so the type is inferred from
                // the value; null becomes DBNull.Value.
                MySqlParameter mp = new MySqlParameter(i < markers ? name : "@" + name, p.Value ?? DBNull.Value);
                mp.Direction = p.Direction;
                cmd.Parameters.Add(mp);
            }
            return cmd;
        }

        /// <summary>Rewrites each bare '?' outside quotes as @p0, @p1, ... and counts them.</summary>
        private static string NamePositionalMarkers(string sql, out int count)
        {
            count = 0;
            // Text without any '?' (or null text) is returned unchanged with count 0.
            if (sql == null || sql.IndexOf('?') < 0)
                return sql;
            StringBuilder sb = new StringBuilder(sql.Length + 16);
            // quote holds the quote character that opened the current literal or identifier, and
            // '\0' while outside one.
            char quote = '\0';
            for (int i = 0; i < sql.Length; i++)
            {
                char c = sql[i];
                if (quote != '\0')
                {
                    // Inside ' or " strings a backslash and the character after it are copied
                    // together, so \' does not close the string; inside backticks a backslash is
                    // an ordinary character.
                    if (c == '\\' && quote != '`' && i + 1 < sql.Length)
                    {
                        sb.Append(c).Append(sql[++i]);
                        continue;
                    }
                    // Only the quote that opened the literal closes it; a '' pair closes it and
                    // reopens it, which leaves the state right.
                    if (c == quote)
                        quote = '\0';
                }
                else if (c == '\'' || c == '"' || c == '`')
                    quote = c;
                else if (c == '?')
                {
                    // "a=? and b='?' and c=?" becomes "a=@p0 and b='?' and c=@p1" with count 2.
                    sb.Append("@p").Append(count++);
                    continue;
                }
                sb.Append(c);
            }
            return sb.ToString();
        }
    }
}
