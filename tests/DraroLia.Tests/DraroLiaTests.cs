/*
 * Each test builds throwaway SQLite files in its own temporary folder, opens them with DraroLia,
 * and checks the path it keeps, repeated disposal, the version query and measurement detection.
 * xUnit makes a new instance of this class for every test, so the constructor creates the folder
 * and Dispose deletes it with all its files. MakeDatabase runs a whole batch of statements and
 * closes its connection before handing the path to DraroLia.
 */
using System;
using System.Data.SQLite;
using System.IO;
using Xunit;

namespace DraroLia.Tests
{
    public class DraroLiaTests : IDisposable
    {
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "DraroLia.Tests." + Guid.NewGuid().ToString("N"));

        public DraroLiaTests()
        {
            Directory.CreateDirectory(this.m_folder);
        }

        public void Dispose()
        {
            // Pooled SQLite connections can keep database files open, which could stop the
            // recursive delete below, so the pools are cleared first.
            SQLiteConnection.ClearAllPools();
            Directory.Delete(this.m_folder, true);
        }

        /// <summary>
        /// Makes a database file in the test's folder from the given statements.
        /// </summary>
        private string MakeDatabase(string sql)
        {
            // A fresh GUID per call lets one test make several databases in the same folder
            // without clashing.
            string path = Path.Combine(this.m_folder, Guid.NewGuid().ToString("N") + ".db");
            using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + path))
            {
                connection.Open();
                using (SQLiteCommand command = connection.CreateCommand())
                {
                    command.CommandText = sql;
                    // One call runs every semicolon-separated statement in the text, so a single
                    // string can create tables and insert rows.
                    command.ExecuteNonQuery();
                }
            }
            return path;
        }

        [Fact]
        public void OpensByPathAndDisposesTwice()
        {
            string path = this.MakeDatabase("create table tbl_pc_information (pc_sqlite_version integer);");
            DraroLia database = new DraroLia(path);

            Assert.Equal(path, database.dbFullPath);
            database.Dispose();
            // Calling Dispose a second time must not throw; that is all this line checks.
            database.Dispose();
        }

        [Fact]
        public void ReadsVersionAndZeroWithoutRows()
        {
            string filled = this.MakeDatabase(
                "create table tbl_pc_information (pc_sqlite_version integer); insert into tbl_pc_information values (3);");
            string empty = this.MakeDatabase("create table tbl_pc_information (pc_sqlite_version integer);");

            using (DraroLia database = new DraroLia(filled))
            {
                Assert.Equal(3, database.GetGarraliaDatabaseVersion());
            }
            using (DraroLia database = new DraroLia(empty))
            {
                // A version table with no rows must give 0, not an error.
                Assert.Equal(0, database.GetGarraliaDatabaseVersion());
            }
        }

        [Theory]
        [InlineData("create table tbl_tran_measur_a (v); create table tbl_tran_measur_b (v); insert into tbl_tran_measur_b values (1);", true)]
        [InlineData("create table \"tbl_tran_measur_a\"\"b\" (v); insert into \"tbl_tran_measur_a\"\"b\" values (1);", true)]
        [InlineData("create table tbl_tran_measur_a (v); create table tbl_tran_measur_b (v);", false)]
        [InlineData("create table other (v); insert into other values (1);", false)]
        public void ContainsMeasurementsWhenAnyMeasurementTableHasARow(string sql, bool expected)
        {
            using (DraroLia database = new DraroLia(this.MakeDatabase(sql)))
            {
                Assert.Equal(expected, database.ContainsMeasurements());
            }
        }

        [Fact]
        public void OneInstanceAnswersSeveralCallsInARow()
        {
            string path = this.MakeDatabase(
                "create table tbl_pc_information (pc_sqlite_version integer); insert into tbl_pc_information values (2);"
                + " create table tbl_tran_measur_a (v); insert into tbl_tran_measur_a values (1);");

            using (DraroLia database = new DraroLia(path))
            {
                Assert.Equal(2, database.GetGarraliaDatabaseVersion());
                Assert.True(database.ContainsMeasurements());
                // Repeating both calls checks that the earlier queries leave the same instance
                // able to answer again.
                Assert.Equal(2, database.GetGarraliaDatabaseVersion());
                Assert.True(database.ContainsMeasurements());
            }
        }

        [Fact]
        public void PathInMissingFolderGivesPlainExceptionWithSQLiteMessage()
        {
            // The "missing" folder is never created, so SQLite cannot make the file there. The
            // error is expected when querying, not in the constructor. Assert.Throws demands
            // exactly Exception, not a subclass, and the message must carry SQLite's text.
            string path = Path.Combine(this.m_folder, "missing", "device.db");

            using (DraroLia database = new DraroLia(path))
            {
                Exception error = Assert.Throws<Exception>(() => database.GetGarraliaDatabaseVersion());
                Assert.Contains("unable to open database file", error.Message);
            }
        }
    }
}
