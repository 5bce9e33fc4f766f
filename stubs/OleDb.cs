// Stand-in for the Jet database engine behind System.Data.OleDb, which can't be had here
// (Mono's OleDb throws NotImplementedException). Only the members the program calls; each
// statement goes to SQLite through Mono.Data.Sqlite with its SQL and ? parameters as given.
// The file named by the connection string's Data Source is created from E2LinkAndLogger.sql,
// beside the program, when it does not exist. The Jet password is ignored.
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    /// <summary>
    /// Maps these OleDb types onto one SQLite connection per OleDbConnection. A command builds a
    /// new SQLite command each time it runs, with its parameter values in the order they were
    /// added, and SQLite errors come back as OleDbException.
    /// </summary>
    public enum OleDbType
    {
        Date
    }

    public class OleDbException : Exception
    {
        public OleDbException(string message, Exception inner) : base(message, inner)
        {
        }
    }

    public class OleDbConnection : IDisposable
    {
        internal SqliteConnection connection;
        private readonly string file;

        public OleDbConnection(string connectionString)
        {
            Match m = Regex.Match(connectionString, "Data Source=([^;]*)", RegexOptions.IgnoreCase);
            file = m.Groups[1].ToString().Replace('\\', '/');
        }

        public void Open()
        {
            try
            {
                bool create = !File.Exists(file);
                connection = new SqliteConnection("Data Source=" + file + ";Version=3;Journal Mode=WAL");
                connection.Open();
                if (create)
                {
                    new SqliteCommand(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "E2LinkAndLogger.sql")), connection).ExecuteNonQuery();
                }
            }
            catch (SqliteException e)
            {
                throw new OleDbException(e.Message, e);
            }
        }


        public void Close()
        {
            if (connection != null)
                connection.Close();
            connection = null;
        }

        public void Dispose()
        {
            Close();
        }
    }

    public class OleDbParameter
    {
        public object Value;
    }

    public class OleDbParameterCollection
    {
        internal readonly List<OleDbParameter> list = new List<OleDbParameter>();

        public OleDbParameter AddWithValue(string name, object value)
        {
            OleDbParameter p = Add(name, OleDbType.Date);
            p.Value = value;
            return p;
        }

        /// <summary>
        /// The name and type are ignored here, unlike OleDb, which keeps both on the parameter;
        /// only the order of adding binds values to the ? marks.
        /// </summary>
        public OleDbParameter Add(string name, OleDbType type)
        {
            OleDbParameter p = new OleDbParameter();
            list.Add(p);
            return p;
        }
    }

    public class OleDbCommand
    {
        private readonly string sql;
        public OleDbConnection Connection;
        public readonly OleDbParameterCollection Parameters = new OleDbParameterCollection();

        public OleDbCommand(string sql, OleDbConnection connection)
        {
            this.sql = sql;
            Connection = connection;
        }

        private SqliteCommand Build()
        {
            SqliteCommand cmd = new SqliteCommand(sql, Connection.connection);
            foreach (OleDbParameter p in Parameters.list)
                cmd.Parameters.Add(new SqliteParameter { Value = p.Value });
            return cmd;
        }

        public int ExecuteNonQuery()
        {
            try
            {
                using (SqliteCommand cmd = Build())
                    return cmd.ExecuteNonQuery();
            }
            catch (SqliteException e)
            {
                throw new OleDbException(e.Message, e);
            }
        }

        public OleDbDataReader ExecuteReader()
        {
            try
            {
                return new OleDbDataReader(Build().ExecuteReader());
            }
            catch (SqliteException e)
            {
                throw new OleDbException(e.Message, e);
            }
        }
    }

    public class OleDbDataReader
    {
        private readonly SqliteDataReader reader;

        internal OleDbDataReader(SqliteDataReader reader)
        {
            this.reader = reader;
        }

        public bool Read()
        {
            return reader.Read();
        }

        // Jet reads column names without regard to case
        public object this[string name]
        {
            get
            {
                for (int i = 0; i < reader.FieldCount; i++)
                    if (String.Compare(reader.GetName(i), name, StringComparison.OrdinalIgnoreCase) == 0)
                        return reader.GetValue(i);
                throw new IndexOutOfRangeException(name);
            }
        }

        public void Close()
        {
            reader.Close();
        }
    }
}
