/*
 * Checks the round trip of a shunt's QPD file. QPDManager opens a temporary database for the
 * shunt, writes its records and closes it. A separate SQLite connection then reads the Product
 * table directly, and DeleteDB removes the file.
 */
using System.IO;
using BelviLix.Plugins.Models.Shunt;
using BelviLix.Plugins.QPD;
using Microsoft.Data.Sqlite;
using Xunit;

namespace BelviLix.Plugins.Tests
{
    public class QPDManagerTests
    {
        [Fact]
        public void ShuntRecordIsWrittenReadBackAndDeleted()
        {
            Shunt shunt = new Shunt { ProductID = "ELM-SHUNT-0123456789-0123456789-XYZ", UserCode = "SH-01" };
            QPDManager manager = new QPDManager();
            // OpenTempDb takes the shunt by ref, and the test then relies on it leaving
            // QpdFileName set on the shunt.
            manager.OpenTempDb(ref shunt);
            manager.CreateShuntRecords(shunt);
            manager.CloseDB();

            Assert.True(File.Exists(shunt.QpdFileName));
            // Pooling=False means no pooled connection keeps the file open after this block, so
            // DeleteDB below can remove it.
            using (SqliteConnection db = new SqliteConnection("Data Source=" + shunt.QpdFileName + ";Pooling=False"))
            {
                db.Open();
                SqliteCommand command = db.CreateCommand();
                command.CommandText = "SELECT ProductId, ClassName, UserCode FROM Product";
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    Assert.True(reader.Read());
                    // The ID is 35 characters long, so the stored value is the form that
                    // LengthLimitedProductID(30) gives, not the full ID.
                    Assert.Equal(shunt.LengthLimitedProductID(30), reader.GetString(0));
                    Assert.Equal("hShuntStationType", reader.GetString(1));
                    Assert.Equal("SH-01", reader.GetString(2));
                    Assert.False(reader.Read());
                }
            }

            manager.DeleteDB(shunt.QpdFileName);
            Assert.False(File.Exists(shunt.QpdFileName));
        }
    }
}
