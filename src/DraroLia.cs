using System;
using System.Data.SQLite;

namespace DraroLia
{
    public class General
    {
        public General()
        {
        }
    }

    /// <summary>
    /// A class to easily query an GARRALIA SQLite database
    /// </summary>
    public class DraroLia : IDisposable
    {
        private string m_dbFullPath;
        public string dbFullPath
        {
            get
            {
                return this.m_dbFullPath;
            }
        }

        private SQLiteDAL m_SQLiteDAL;

        /// <summary>
        /// Private and throwing, so an instance can only be made with a database path.
        /// </summary>
        private DraroLia()
        {
            throw new NotImplementedException(
                "Please pass the full path to the (local) device database.");
        }

        /// <summary>
        /// Constructor. This constructor needs to be used to instantiate the class.
        /// </summary>
        /// <param name="_dbFullPath">Full path to an GARRALIA SQLite database (local)</param>
        public DraroLia(string _dbFullPath)
        {
            this.m_dbFullPath = _dbFullPath;
            this.m_SQLiteDAL = new SQLiteDAL(_dbFullPath);
        }

        /// <summary>
        /// Retrieves the SQLite database version number for the current database
        /// </summary>
        /// <returns>SQLite database version number as Int32</returns>
        /// <example>
        /// int ip = DraroLia.GetGarraliaDatabaseVersion();
        /// if (ip==1) Console.WriteLine("This is an GARRALIA210 database");
        /// </example>
        public int GetGarraliaDatabaseVersion()
        {
            // 0 is kept when the table has no rows; with several rows the last row read wins.
            int ipver = 0; //'Default value is 0, because that wouldn't be a valid SQLite database version, so if 0 is returned, we know something is wrong.

			try
			{
                using (SQLiteDataReader dr = m_SQLiteDAL.ExecuteReader("select P.pc_sqlite_version from tbl_pc_information P"))
                {
                    while (dr.Read())
                    {
                        ipver = Convert.ToInt32(dr["pc_sqlite_version"]);
                    }
                }
			}
			catch (Exception)
			{
				throw;
			}
			finally
			{
                // Runs on success and failure alike, so every call leaves the database closed.
                this.m_SQLiteDAL.CloseDataBase();                    
			}
			return ipver;
        }

        /// <summary>
        /// Determines if the database contains any results
        /// </summary>
        /// <returns>Boolean</returns>
        public bool ContainsMeasurements()
        {
            bool containsData = false;

            try
            {
                using (SQLiteDataReader dr = m_SQLiteDAL.ExecuteReader("select M.name from sqlite_master M where M.name like 'tbl_tran_measur_%'"))
                {
                    // Stops scanning tables as soon as one non-empty table is found; an empty
                    // match list gives false.
                    while (containsData == false && dr.Read())
                    {
                        string tableName = Convert.ToString(dr["name"]);
                        // Double quotes inside the table name are doubled, so the name is quoted
                        // as an SQL identifier, e.g. a"b becomes "a""b". Both readers share the
                        // one connection, which stays open until the finally block.
                        using (SQLiteDataReader dd = m_SQLiteDAL.ExecuteReader("select count(1) x from \"" + tableName.Replace("\"", "\"\"") + "\""))
                        {
                            while (dd.Read())
                            {
                                if (Convert.ToInt32(dd["x"]) > 0)
                                {
                                    containsData = true;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                // Closes the connection that both nested readers left open.
                this.m_SQLiteDAL.CloseDataBase();
            }

            return containsData;
        }

        /// <summary>
        /// Called when the database needs to be closed
        /// </summary>
        public void Dispose()
        {
            // Only closes the connection; it can be called more than once because CloseDataBase
            // checks the connection state.
            if (this.m_SQLiteDAL != null)
            {
                this.m_SQLiteDAL.CloseDataBase();
            }            
        }
    }
}
