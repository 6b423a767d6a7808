/*
 * Stores products in new SQLite .qpd files in the temp folder, each opened with empty Product and
 * Variant tables. Shunts use the instance methods in order: OpenTempDb creates the file and keeps
 * the connection, CreateShuntRecords adds one Product row, and CloseDB closes it. Air devices use
 * the static CreateTempDatabase, which opens, fills and disposes its own connection. The Product
 * Data column holds the object's XML.
 */
using System;
using System.IO;
using BelviLix.Plugins.Models.Ventilation;
using BelviLix.Plugins.Utilities.XMLSerialization;
using Microsoft.Data.Sqlite;

namespace BelviLix.Plugins.QPD
{
    /// <summary>
    /// The temporary product database (QPD) that BelviLix reads when a device is added to its
    /// project: a SQLite file in the temp folder holding one product record and its variants.
    /// </summary>
    public class QPDManager
    {
        private const string ShuntClassName = "hShuntStationType";
        /// <summary>
        /// Null except between OpenTempDb and CloseDB; CreateShuntRecords needs it open.
        /// </summary>
        private SqliteConnection connection;

        /// <summary>
        /// Creates the database file and its tables and keeps it open; the shunt gets its file name.
        /// </summary>
        public void OpenTempDb(ref Models.Shunt.Shunt shunt)
        {
            shunt.QpdFileName = NewTempFileName();
            connection = OpenDatabase(shunt.QpdFileName);
        }

        public void CreateShuntRecords(Models.Shunt.Shunt shunt)
        {
            // ProductId is the primary key, so repeating an ID in one file fails the insert.
            InsertProduct(connection, shunt.LengthLimitedProductID(30), ShuntClassName, shunt.UserCode, XmlSerializeUtils.SerializeObject(shunt));
        }

        public void CloseDB()
        {
            connection.Close();
            connection = null;
        }

        public void DeleteDB(string fileName)
        {
            DeleteTempDatabase(fileName);
        }

        /// <summary>
        /// Writes the device and its variants to a new database file, named in QpdTempFileName.
        /// </summary>
        public static void CreateTempDatabase(ref AirDevice airDevice)
        {
            airDevice.QpdTempFileName = NewTempFileName();
            using (SqliteConnection db = OpenDatabase(airDevice.QpdTempFileName))
            {
                // Data is XML of the runtime class, so a ClimateBeam gets a ClimateBeam root,
                // which Utils.DeserializeToProduct reads back as that class.
                InsertProduct(db, airDevice.ID, airDevice.Class, null, XmlSerializeUtils.SerializeObject(airDevice));
                // One Variant row per variant, all with the device's ID; the table has no key, so
                // repeated variants repeat rows.
                foreach (AirDeviceVariant variant in airDevice.Variants)
                {
                    SqliteCommand command = db.CreateCommand();
                    command.CommandText = "INSERT INTO Variant (ProductId, VariantId) VALUES ($productId, $variantId)";
                    command.Parameters.AddWithValue("$productId", airDevice.ID);
                    command.Parameters.AddWithValue("$variantId", variant.ID);
                    command.ExecuteNonQuery();
                }
            }
        }

        public static void DeleteTempDatabase(string fileName)
        {
            File.Delete(fileName);
        }

        private static string NewTempFileName()
        {
            return Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".qpd");
        }

        private static SqliteConnection OpenDatabase(string fileName)
        {
            // With pooling off, Close and Dispose release the file so it can be deleted; Open
            // creates the file if it is absent.
            SqliteConnection db = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = fileName, Pooling = false }.ToString());
            db.Open();
            SqliteCommand command = db.CreateCommand();
            // Plain CREATE TABLE would fail on an existing file that has these tables; fresh GUID
            // names avoid that.
            command.CommandText = "CREATE TABLE Product (ProductId TEXT PRIMARY KEY, ClassName TEXT NOT NULL, UserCode TEXT, Data TEXT);"
                + "CREATE TABLE Variant (ProductId TEXT NOT NULL, VariantId TEXT NOT NULL);";
            command.ExecuteNonQuery();
            return db;
        }

        private static void InsertProduct(SqliteConnection db, string productId, string className, string userCode, string data)
        {
            SqliteCommand command = db.CreateCommand();
            command.CommandText = "INSERT INTO Product (ProductId, ClassName, UserCode, Data) VALUES ($productId, $className, $userCode, $data)";
            command.Parameters.AddWithValue("$productId", productId);
            command.Parameters.AddWithValue("$className", className);
            command.Parameters.AddWithValue("$userCode", (object)userCode ?? DBNull.Value);
            command.Parameters.AddWithValue("$data", data);
            command.ExecuteNonQuery();
        }
    }
}
