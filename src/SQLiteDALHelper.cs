using System;
using System.Data;

namespace DraroLia
{
    /// <summary>
    /// Extension methods for data access.
    /// </summary>
    static class SQLiteDALHelper
    {
        /// <summary>
        /// Checks whether the provided column exists on the current row of the provided dataReader.
        /// </summary>
        /// <param name="dr"></param>
        /// <param name="columnName"></param>
        /// <returns>True if the column exists (even if its value is null), else false.</returns>
        public static bool HasColumn(this IDataRecord dr, string columnName)
        {
            for (int i = 0; i < dr.FieldCount; i++)
            {
                // Matching ignores case, so "Name" and "NAME" both count as the column "name".
                if (dr.GetName(i).Equals(columnName, StringComparison.InvariantCultureIgnoreCase))
                {
                    return true;
                }
            }
            // A record with zero fields always gives false.
            return false;
        }
    }
}
