/*
 * Opens a database connection through the provider factory named in the connection string, and
 * runs plain SQL text on it. It also formats dates as literals for SQL Server or Oracle. Each
 * instance opens its connection in the constructor and holds it until Close.
 */
using System;
using System.Configuration;
using System.Data.Common;
using System.Globalization;

namespace Zenvonex.Utility
{
    public enum DatabaseType
    {
        SqlServer,
        Oracle
    }

    /// <summary>An open connection to the database named "Zenvonex" in the connection strings, made by its provider.</summary>
    public class CommonConnection
    {
        DbConnection connection;

        /// <summary>"SqlServer" or "Oracle", from the setting DbProvider.</summary>
        public static string DbProvider => ConfigurationManager.AppSettings["DbProvider"];

        /// <summary>
        /// Any setting other than the text "Oracle", including a missing one, means SQL Server.
        /// </summary>
        public DatabaseType DatabaseType => DbProvider == DatabaseType.Oracle.ToString() ? DatabaseType.Oracle : DatabaseType.SqlServer;

        public CommonConnection()
        {
            ConnectionStringSettings setting = ConfigurationManager.ConnectionStrings["Zenvonex"];
            // The provider's invariant name must be registered with DbProviderFactories, or
            // GetFactory throws.
            connection = DbProviderFactories.GetFactory(setting.ProviderName).CreateConnection();
            connection.ConnectionString = setting.ConnectionString;
            connection.Open();
        }

        public int ExecuteNonQuery(string sql)
        {
            using (DbCommand command = connection.CreateCommand())
            {
                command.CommandText = sql;
                return command.ExecuteNonQuery();
            }
        }

        internal DbDataReader ExecuteReader(string sql)
        {
            DbCommand command = connection.CreateCommand();
            command.CommandText = sql;
            // The reader is returned open. The caller disposes it and closes the connection, as
            // Data.DataSource does.
            return command.ExecuteReader();
        }

        public void Close()
        {
            connection.Close();
        }
    }

    public class DateFormater
    {
        /// <summary>A date literal for the given database, quoted, to stand in SQL as it is.</summary>
        public static string DateTimeForQuery(DateTime date, DatabaseType type)
        {
            // Invariant culture fixes the separators whatever the machine's locale.
            string text = date.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            if (type == DatabaseType.Oracle)
            {
                // The mask matches the text above, with hh24 for the 24-hour clock.
                return string.Format("to_date('{0}','yyyy-mm-dd hh24:mi:ss')", text);
            }
            return string.Format("'{0}'", text);
        }
    }
}
