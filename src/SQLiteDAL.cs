using System;
using System.Data.SQLite;

namespace DraroLia
{
    /// <summary>
    /// Class to administer the SQLite database data access.
    /// </summary>
    class SQLiteDAL
    {
        private SQLiteConnection m_sqlite_conn;
        private string m_database;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="database">Full path to SQLite database file.</param>
        internal SQLiteDAL(string database)
        {
            this.m_database = database;
        }

        /// <summary>
        /// Default constructor.
        /// </summary>
        internal SQLiteDAL()
        {
        }

        /// <summary>
        /// Open SQLite connection.
        /// </summary>
        /// <exception cref="Exception">Thrown when opening fails.</exception>
        internal void OpenDataBase()
        {
            // The connection object is replaced on every call, so calling this while a connection
            // is open leaves the previous one unclosed.
            m_sqlite_conn = new SQLiteConnection(
                string.Format(
                    "Data Source={0};Version=3;New=True;Compress=True;",
                    m_database));
            // Any failure is rethrown as a plain Exception carrying only the message, so callers
            // cannot catch SQLiteException from this class.
            try
            {
                m_sqlite_conn.Open();
            }
            catch (SQLiteException sqlex)
            {
                throw new Exception(sqlex.Message);
            }
            catch(Exception ex)
            {
                throw new Exception(ex.Message);
            }            
        }

        /// <summary>
        /// Close SQLite connection.
        /// </summary>
        /// <exception cref="Exception">Thrown when closing fails.</exception>
        internal void CloseDataBase()
        {
            try
            {
                // Closing is skipped when the connection was never opened or is already closed, so
                // this may be called repeatedly and before OpenDataBase.
                if ((m_sqlite_conn != null) && (m_sqlite_conn.State == System.Data.ConnectionState.Open))
                {
                    m_sqlite_conn.Close();
                }
            }
            catch (SQLiteException sqlex)
            {
                throw new Exception(sqlex.Message);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Execute non query on SQLite connection.
        /// The connection is opened if needed and left open.
        /// </summary>
        /// <param name="qry">The SQL query.</param>
        /// <exception cref="Exception">Thrown when qry cannot be executed on SQLite.</exception>
        protected void ExecuteNonQueryQueue(string qry)
        {
            try
            {
                // Only a Closed state triggers a reopen; a connection in any other state is used
                // as it is.
                if (m_sqlite_conn == null || m_sqlite_conn.State == System.Data.ConnectionState.Closed)
                {
                    OpenDataBase();
                }
            }
            catch (SQLiteException sqlex)
            {
                throw new Exception(sqlex.Message);
            }

            try
            {
                // The command is not disposed here and the connection stays open after the call.
                SQLiteCommand sqlqry = m_sqlite_conn.CreateCommand();
                sqlqry.CommandText = qry;
                sqlqry.ExecuteNonQuery();
            }
            catch (SQLiteException sqlex)
            {
                throw new Exception(sqlex.Message);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }

        }

        /// <summary>
        /// Execute non query on SQLite connection.
        /// </summary>
        /// <param name="qry">The SQL query.</param>
        /// <param name="PreserveConnection">Specify whether connection should be left open after call to method.</param>
        /// <exception cref="Exception">Thrown when qry cannot be executed on SQLite.</exception>
        internal void ExecuteNonQuery(string qry, bool PreserveConnection)
        {
            try
            {
                if(m_sqlite_conn == null)
                {
                    OpenDataBase();
                }
                else if(m_sqlite_conn.State == System.Data.ConnectionState.Closed)
                {
                    OpenDataBase();
                }
            }
            catch (SQLiteException sqlex)
            {
                throw new Exception(sqlex.Message);
            }

            try
            {
                SQLiteCommand sqlqry = m_sqlite_conn.CreateCommand();
                sqlqry.CommandText = qry;
                sqlqry.ExecuteNonQuery();
            }
            catch (SQLiteException sqlex)
            {
                throw new Exception(sqlex.Message);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            finally
            {
                // The connection is closed even when the query failed, unless the caller asked to
                // keep it open.
                if (!PreserveConnection)
                {
                    if((m_sqlite_conn != null) && (m_sqlite_conn.State == System.Data.ConnectionState.Open))
                    {
                        m_sqlite_conn.Close();
                    }                    
                }
            }
        }

        /// <summary>
        /// Execute non query on SQLite connection.
        /// </summary>
        /// <param name="qry">The SQL query.</param>
        /// <param name="PreserveConnection">Specify whether connection should be left open after call to method.</param>
        /// <param name="latest_id">Receives the id of the newly added record.</param>
        /// <exception cref="Exception">Thrown when qry cannot be executed on SQLite.</exception>
        internal void ExecuteNonQuery(string qry, bool PreserveConnection, ref int latest_id)
        {
            // Reset first so that a failed insert, or a query that inserts nothing, never leaves
            // an earlier id in the caller's variable.
            latest_id = 0;

            try
            {
                if (m_sqlite_conn == null)
                {
                    OpenDataBase();
                }
                else if (m_sqlite_conn.State == System.Data.ConnectionState.Closed)
                {
                    OpenDataBase();
                }
            }
            catch (SQLiteException sqlex)
            {
                throw new Exception(sqlex.Message);
            }

            try
            {
                SQLiteCommand sqlqry = m_sqlite_conn.CreateCommand();
                sqlqry.CommandText = qry;
                // last_insert_rowid is per connection, so it must run on this same connection
                // straight after the insert, before anything else writes through it.
                sqlqry.ExecuteNonQuery();

                // Get latest id by using qry SELECT last_insert_rowid();
                sqlqry.CommandText = "SELECT last_insert_rowid();";
                SQLiteDataReader dr = sqlqry.ExecuteReader();
                while (dr.Read())
                {
                    // Convert.ToInt32 throws on a rowid above Int32.MaxValue, and that is reported
                    // as a general Exception.
                    latest_id = System.Convert.ToInt32(dr[0]);
                }
                dr.Close();

            }
            catch (SQLiteException sqlex)
            {
                throw new Exception(sqlex.Message);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            finally
            {
                if (!PreserveConnection)
                {
                    if ((m_sqlite_conn != null) && (m_sqlite_conn.State == System.Data.ConnectionState.Open))
                    {
                        m_sqlite_conn.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Execute reader qry on SQLite connection that will return SQLiteDataReader
        /// </summary>
        /// <param name="qry">The SQL query.</param>
        /// <exception cref="Exception">Thrown when qry cannot be executed on SQLite.</exception>
        internal SQLiteDataReader ExecuteReader(string qry)
        {
            // The connection is left open because the returned reader still needs it; the caller
            // must close the reader and then call CloseDataBase.
            SQLiteDataReader dr = null;

            try
            {
                if (m_sqlite_conn == null)
                {
                    OpenDataBase();
                }
                else if (m_sqlite_conn.State == System.Data.ConnectionState.Closed)
                {
                    OpenDataBase();
                }
            }
            catch (SQLiteException sqlex)
            {
                throw new Exception(sqlex.Message);
            }

            try
            {
                SQLiteCommand sqlqry = m_sqlite_conn.CreateCommand();
                sqlqry.CommandText = qry;
                dr = sqlqry.ExecuteReader();
            }
            catch (SQLiteException sqlex)
            {
                throw new Exception(sqlex.Message);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }

            return dr;
        }
    }
}
