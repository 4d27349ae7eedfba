// Stand-in for SQL Server, which can't be had here: an ADO.NET provider, registered through DbProviderFactories
// in the program's App.config, that hands the SQL on to SQLite (Mono.Data.Sqlite) after turning the T-SQL forms
// the gateway writes into SQLite's. Run as a program it executes a T-SQL statement or file and prints the rows:
//   mono SqlServerStandIn.exe <database file> <statement or .sql file>
using System;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
    /// <summary>
    /// DATEADD is rewritten only for the day part with a whole-number literal. Other date parts, or
    /// an expression as the number, reach SQLite unchanged, which SQL Server would accept.
    /// </summary>
    public class StandInFactory : DbProviderFactory
    {
        public static readonly StandInFactory Instance = new StandInFactory();

        public override DbConnection CreateConnection()
        {
            return new StandInConnection();
        }

        public static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: SqlServerStandIn.exe <database file> <statement or .sql file>");
                return 2;
            }
            using (DbConnection connection = new StandInConnection { ConnectionString = "Data Source=" + args[0] })
            {
                connection.Open();
                DbCommand command = connection.CreateCommand();
                command.CommandText = File.Exists(args[1]) ? File.ReadAllText(args[1]) : args[1];
                using (DbDataReader reader = command.ExecuteReader())
                {
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        Console.Write((i > 0 ? "\t" : "") + reader.GetName(i));
                    }
                    Console.WriteLine();
                    while (reader.Read())
                    {
                        for (int i = 0; i < reader.FieldCount; i++)
                        {
                            Console.Write((i > 0 ? "\t" : "") + reader.GetValue(i));
                        }
                        Console.WriteLine();
                    }
                }
            }
            return 0;
        }

        /// <summary>T-SQL to SQLite; string literals are kept but for M/d/yyyy dates, which become yyyy-MM-dd.</summary>
        public static string Translate(string sql)
        {
            string[] parts = Regex.Split(sql, "('(?:[^']|'')*')");
            for (int i = 0; i < parts.Length; i++)
            {
                if (i % 2 == 1)
                {
                    parts[i] = Regex.Replace(parts[i], @"^'(\d{1,2}/\d{1,2}/\d{4} \d{1,2}:\d{2}:\d{2}( [AP]M)?)'$",
                        m => "'" + DateTime.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture).ToString("yyyy-MM-dd HH:mm:ss") + "'");
                    continue;
                }
                string code = Regex.Replace(parts[i], @"\bN$", "");
                code = Regex.Replace(code, @"^\s*Begin\s", "BEGIN; ", RegexOptions.IgnoreCase);
                code = Regex.Replace(code, @"\sEnd;\s*$", " END;", RegexOptions.IgnoreCase);
                code = Regex.Replace(code, @"\bDelete\s+(?!from\b)", "DELETE FROM ", RegexOptions.IgnoreCase);
                code = Regex.Replace(code, @"\blen\(", "length(", RegexOptions.IgnoreCase);
                code = Regex.Replace(code, @"\bDATEADD\(\s*day\s*,\s*(-?\d+)\s*,\s*([^)]+)\)", "datetime($2,'$1 day')", RegexOptions.IgnoreCase);
                parts[i] = Regex.Replace(code, @"\bint\s+IDENTITY\s*\(\s*\d+\s*,\s*\d+\s*\)(\s+NOT\s+NULL)?", "INTEGER", RegexOptions.IgnoreCase);
            }
            sql = string.Concat(parts);
            // Only a TOP at the very start of the text becomes a trailing LIMIT. A TOP inside a
            // subquery, which SQL Server accepts, is passed on as it stands.
            Match top = Regex.Match(sql, @"^\s*Select\s+top\s+(\d+)\s", RegexOptions.IgnoreCase);
            return top.Success ? "SELECT " + sql.Substring(top.Length) + " LIMIT " + top.Groups[1].Value : sql;
        }
    }

    public class StandInConnection : DbConnection
    {
        readonly SqliteConnection inner = new SqliteConnection();

        public override string ConnectionString { get => inner.ConnectionString; set => inner.ConnectionString = value; }
        public override string Database => inner.Database;
        public override string DataSource => inner.DataSource;
        public override string ServerVersion => inner.ServerVersion;
        public override ConnectionState State => inner.State;
        public override void ChangeDatabase(string databaseName) => inner.ChangeDatabase(databaseName);
        public override void Close() => inner.Close();
        public override void Open() => inner.Open();
        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) => inner.BeginTransaction(isolationLevel);
        protected override DbCommand CreateDbCommand() => new StandInCommand(inner.CreateCommand(), this);
    }

    public class StandInCommand : DbCommand
    {
        readonly SqliteCommand inner;
        DbConnection connection;

        public StandInCommand(SqliteCommand inner, DbConnection connection)
        {
            this.inner = inner;
            this.connection = connection;
        }

        /// <summary>
        /// The setter stores the translated text, so reading CommandText back gives the SQLite form
        /// rather than the T-SQL that was set. SqlCommand returns exactly what was set.
        /// </summary>
        public override string CommandText { get => inner.CommandText; set => inner.CommandText = StandInFactory.Translate(value); }
        public override int CommandTimeout { get => inner.CommandTimeout; set => inner.CommandTimeout = value; }
        public override CommandType CommandType { get => inner.CommandType; set => inner.CommandType = value; }
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get => inner.UpdatedRowSource; set => inner.UpdatedRowSource = value; }
        protected override DbConnection DbConnection { get => connection; set => connection = value; }
        protected override DbParameterCollection DbParameterCollection => inner.Parameters;
        protected override DbTransaction DbTransaction { get => inner.Transaction; set => inner.Transaction = (SqliteTransaction)value; }
        public override void Cancel() => inner.Cancel();
        protected override DbParameter CreateDbParameter() => inner.CreateParameter();
        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) => inner.ExecuteReader(behavior);
        public override int ExecuteNonQuery() => inner.ExecuteNonQuery();
        public override object ExecuteScalar() => inner.ExecuteScalar();
        public override void Prepare() => inner.Prepare();
    }
}
