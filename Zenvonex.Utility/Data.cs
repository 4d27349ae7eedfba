/*
 * Maps each row of a SQL query to a new T, setting the public property whose name matches the
 * column, ignoring case. It opens its own connection for each call and closes it after reading,
 * even when reading throws.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Reflection;

namespace Zenvonex.Utility
{
    /// <summary>Reads the rows of a query into objects, column to property by name; DBNull leaves the default.</summary>
    public class Data<T> where T : new()
    {
        public static List<T> DataSource(string sql)
        {
            CommonConnection conn = new CommonConnection();
            try
            {
                List<T> list = new List<T>();
                using (DbDataReader reader = conn.ExecuteReader(sql))
                {
                    while (reader.Read())
                    {
                        T item = new T();
                        for (int i = 0; i < reader.FieldCount; i++)
                        {
                            PropertyInfo property = typeof(T).GetProperty(reader.GetName(i), BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                            // Columns with no matching property, and null values, are skipped.
                            if (property != null && !reader.IsDBNull(i))
                            {
                                // Convert.ChangeType turns the database value into the property's
                                // type, for example a decimal column into an int property. A value
                                // it cannot convert throws.
                                property.SetValue(item, Convert.ChangeType(reader.GetValue(i), property.PropertyType));
                            }
                        }
                        list.Add(item);
                    }
                }
                return list;
            }
            finally
            {
                conn.Close();
            }
        }
    }
}
