// Stand-in for System.Data.OleDb with the Jet provider (Mono has no OleDb): compiled into
// DBControlClass, these types take precedence over System.Data's (warning CS0436) and hand
// each command on to SQLite through Mono.Data.Sqlite. The "Data Source" of the connection
// string names a SQLite file ('\' read as '/'). Jet behaviour kept: '?' parameters bound in
// order, string values converted to the parameter's DbType in the current culture (dates are
// stored as "yyyy-MM-dd HH:mm:ss", DbType.Date keeps the day only), COUNT(*) read back as Int32.
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using System.IO;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    internal sealed class OleDbConnection : IDbConnection
    {
        private SqliteConnection sqlite;
        private string connectionString = "";

        // Commands behind readers: their statements must be finalized before SQLite closes.
        internal readonly List<SqliteCommand> ReaderCommands = new List<SqliteCommand>();

        public string ConnectionString
        {
            get { return connectionString; }
            set { connectionString = value ?? ""; }
        }

        public int ConnectionTimeout
        {
            // This is always 15 here, whatever the connection string says; OleDbConnection reads
            // Connect Timeout from the string and uses 15 only as its default.
            get { return 15; }
        }

        public string Database
        {
            get { return ""; }
        }

        public ConnectionState State
        {
            get { return sqlite == null ? ConnectionState.Closed : ConnectionState.Open; }
        }

        internal SqliteConnection Sqlite
        {
            get
            {
                if (sqlite == null)
                {
                    throw new InvalidOperationException("The connection is closed.");
                }
                return sqlite;
            }
        }

        public void Open()
        {
            if (sqlite != null)
            {
                throw new InvalidOperationException("The connection was not closed. The connection's current state is open.");
            }
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
            builder.ConnectionString = connectionString;
            string path = builder.ContainsKey("Data Source") ? builder["Data Source"].ToString().Replace('\\', '/') : "";
            if (!File.Exists(path))
            {
                // A missing file throws FileNotFoundException here, whereas OleDbConnection.Open
                // with Jet reports a missing database as an OleDbException.
                throw new FileNotFoundException("Could not find file '" + path + "'.", path);
            }
            SqliteConnectionStringBuilder sqliteBuilder = new SqliteConnectionStringBuilder();
            sqliteBuilder.DataSource = path;
            SqliteConnection connection = new SqliteConnection(sqliteBuilder.ConnectionString);
            connection.Open();
            sqlite = connection;
        }

        public void Close()
        {
            if (sqlite != null)
            {
                foreach (SqliteCommand command in ReaderCommands)
                {
                    command.Dispose();
                }
                ReaderCommands.Clear();
                sqlite.Dispose();
                sqlite = null;
            }
        }

        /// <summary>
        /// Transactions are not available in this stub, whereas OleDbConnection starts a real
        /// transaction, which Jet supports.
        /// </summary>
        public IDbTransaction BeginTransaction()
        {
            throw new NotSupportedException();
        }

        public IDbTransaction BeginTransaction(IsolationLevel il)
        {
            throw new NotSupportedException();
        }

        public void ChangeDatabase(string databaseName)
        {
            throw new NotSupportedException();
        }

        public IDbCommand CreateCommand()
        {
            OleDbCommand command = new OleDbCommand();
            command.Connection = this;
            return command;
        }

        public void Dispose()
        {
            Close();
        }
    }

    internal sealed class OleDbCommand : IDbCommand
    {
        private OleDbParameterCollection parameters = new OleDbParameterCollection();

        public string CommandText { get; set; }

        public int CommandTimeout { get; set; }

        public CommandType CommandType { get; set; }

        public IDbConnection Connection { get; set; }

        public IDataParameterCollection Parameters
        {
            get { return parameters; }
        }

        public IDbTransaction Transaction { get; set; }

        public UpdateRowSource UpdatedRowSource { get; set; }

        public void Cancel()
        {
        }

        public void Prepare()
        {
        }

        public IDbDataParameter CreateParameter()
        {
            return new OleDbParameter();
        }

        public int ExecuteNonQuery()
        {
            using (SqliteCommand command = ToSqlite())
            {
                return command.ExecuteNonQuery();
            }
        }

        public object ExecuteScalar()
        {
            using (SqliteCommand command = ToSqlite())
            {
                // Jet's COUNT(*) is a Long (Int32); SQLite gives Int64.
                object value = command.ExecuteScalar();
                if (value is long && (long)value >= int.MinValue && (long)value <= int.MaxValue)
                {
                    return (int)(long)value;
                }
                return value;
            }
        }

        public IDataReader ExecuteReader()
        {
            return ExecuteReader(CommandBehavior.Default);
        }

        public IDataReader ExecuteReader(CommandBehavior behavior)
        {
            SqliteCommand command = ToSqlite();
            ((OleDbConnection)Connection).ReaderCommands.Add(command);
            return command.ExecuteReader(behavior);
        }

        public void Dispose()
        {
        }

        private SqliteCommand ToSqlite()
        {
            OleDbConnection connection = Connection as OleDbConnection;
            if (connection == null || connection.State != ConnectionState.Open)
            {
                throw new InvalidOperationException("The command needs an open connection.");
            }
            // The SQL is passed as written: SQLite takes '?' (bound in order) and [name] itself.
            SqliteCommand command = connection.Sqlite.CreateCommand();
            command.CommandText = CommandText;
            foreach (IDataParameter parameter in parameters)
            {
                SqliteParameter sqliteParameter = new SqliteParameter();
                sqliteParameter.Value = Convert(parameter);
                command.Parameters.Add(sqliteParameter);
            }
            return command;
        }

        // What the OleDb provider does with a value of another type: convert it to the
        // parameter's type in the current culture.
        private static object Convert(IDataParameter parameter)
        {
            object value = parameter.Value;
            if (value == null || value is DBNull)
            {
                return DBNull.Value;
            }
            IFormatProvider culture = CultureInfo.CurrentCulture;
            switch (parameter.DbType)
            {
                case DbType.Date:
                    return System.Convert.ToDateTime(value, culture).ToString("yyyy-MM-dd 00:00:00", CultureInfo.InvariantCulture);
                case DbType.DateTime:
                    return System.Convert.ToDateTime(value, culture).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                case DbType.Byte:
                case DbType.Int16:
                case DbType.Int32:
                    return System.Convert.ToInt32(value, culture);
                case DbType.Int64:
                    return System.Convert.ToInt64(value, culture);
            }
            return value;
        }
    }

    internal sealed class OleDbParameter : IDbDataParameter
    {
        public OleDbParameter()
        {
            ParameterName = "";
            SourceColumn = "";
            DbType = DbType.String;
            Direction = ParameterDirection.Input;
            SourceVersion = DataRowVersion.Current;
        }

        public DbType DbType { get; set; }

        public ParameterDirection Direction { get; set; }

        public bool IsNullable { get; set; }

        public string ParameterName { get; set; }

        public string SourceColumn { get; set; }

        public DataRowVersion SourceVersion { get; set; }

        public object Value { get; set; }

        public byte Precision { get; set; }

        public byte Scale { get; set; }

        public int Size { get; set; }
    }

    internal sealed class OleDbParameterCollection : ArrayList, IDataParameterCollection
    {
        public object this[string parameterName]
        {
            // An unknown name makes IndexOf return -1, so ArrayList throws
            // ArgumentOutOfRangeException; OleDbParameterCollection throws
            // IndexOutOfRangeException instead.
            get { return this[IndexOf(parameterName)]; }
            set { this[IndexOf(parameterName)] = value; }
        }

        public bool Contains(string parameterName)
        {
            return IndexOf(parameterName) >= 0;
        }

        public int IndexOf(string parameterName)
        {
            for (int i = 0; i < Count; i++)
            {
                if (((IDataParameter)this[i]).ParameterName == parameterName)
                {
                    return i;
                }
            }
            return -1;
        }

        public void RemoveAt(string parameterName)
        {
            RemoveAt(IndexOf(parameterName));
        }
    }

    // Fill opens and closes the command's connection and builds the columns from the reader.
    internal sealed class OleDbDataAdapter : DbDataAdapter
    {
    }
}
