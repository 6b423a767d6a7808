/*
 * Stores and reads strings under an application name and a key in the extension dictionary of a
 * drawing object found by its handle. SetXrecord opens the object for write under a document lock
 * and reaches the Xrecord through GetOrAdd, creating the application dictionary and the Xrecord on
 * the way when they are missing. It then writes the text as a run of text values. GetXrecord walks
 * the same path read-only and joins the values back in order. Each method works on the active
 * document's database in its own transaction.
 */
using System.Linq;
using System.Text;
using Autodesk.AutoCAD.DatabaseServices;

namespace BelviLix.Plugins.AutoCAD.Utils
{
    /// <summary>
    /// Keeps texts in an object's extension dictionary: a dictionary per application holding one
    /// Xrecord per key. AutoCAD limits the length of one string, so a text is kept in pieces. The
    /// commands run in the application context, so writes lock the document.
    /// </summary>
    public static class XDataUtils
    {
        /// <summary>
        /// Longest text value written; a 4500-character text is stored as three values of 2000,
        /// 2000 and 500 characters.
        /// </summary>
        private const int PieceLength = 2000;

        public static void SetXrecord(string handle, string appName, string key, string data)
        {
            Database db = ACADUtils.ActiveDocument.Database;
            using (ACADUtils.ActiveDocument.LockDocument())
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                // Opened for write because an extension dictionary and entries may be created on
                // it.
                DBObject obj = tr.GetObject(ACADUtils.GetObjectId(handle), OpenMode.ForWrite);
                obj.CreateExtensionDictionary();
                DBDictionary appDictionary = GetOrAdd<DBDictionary>(tr, (DBDictionary)tr.GetObject(obj.ExtensionDictionary, OpenMode.ForWrite), appName);
                // The piece count is the length divided by PieceLength, rounded up. For 4001
                // characters, (4001 + 1999) / 2000 = 3, and the last Substring starts at 4000 with
                // length Min(2000, 1) = 1. An empty text gives zero pieces.
                TypedValue[] pieces = Enumerable.Range(0, (data.Length + PieceLength - 1) / PieceLength)
                    .Select(i => new TypedValue((int)DxfCode.Text, data.Substring(i * PieceLength, System.Math.Min(PieceLength, data.Length - i * PieceLength))))
                    .ToArray();
                // Setting Data replaces the whole buffer, so a shorter text leaves no older pieces
                // behind.
                GetOrAdd<Xrecord>(tr, appDictionary, key).Data = new ResultBuffer(pieces);
                // Without Commit the transaction is aborted when disposed, and nothing written
                // above is kept.
                tr.Commit();
            }
        }

        /// <summary>
        /// The text kept under the application and key, or null when there is none.
        /// </summary>
        public static string GetXrecord(string handle, string appName, string key)
        {
            Database db = ACADUtils.ActiveDocument.Database;
            // The object is opened read-only and the transaction is disposed without commit, since
            // nothing is changed.
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                DBObject obj = tr.GetObject(ACADUtils.GetObjectId(handle), OpenMode.ForRead);
                // Each missing level (extension dictionary, application dictionary or key) returns
                // null rather than throwing.
                if (obj.ExtensionDictionary.IsNull)
                {
                    return null;
                }
                DBDictionary extensionDictionary = (DBDictionary)tr.GetObject(obj.ExtensionDictionary, OpenMode.ForRead);
                if (!extensionDictionary.Contains(appName))
                {
                    return null;
                }
                DBDictionary appDictionary = (DBDictionary)tr.GetObject(extensionDictionary.GetAt(appName), OpenMode.ForRead);
                if (!appDictionary.Contains(key))
                {
                    return null;
                }
                StringBuilder data = new StringBuilder();
                // Values are appended in stored order, which rebuilds the text that SetXrecord
                // split.
                foreach (TypedValue piece in ((Xrecord)tr.GetObject(appDictionary.GetAt(key), OpenMode.ForRead)).Data.AsArray())
                {
                    data.Append(piece.Value);
                }
                return data.ToString();
            }
        }

        /// <summary>
        /// Returns the entry under the key opened for write. Otherwise it creates a new T, stores
        /// it under the key and registers it with the transaction, so it is saved on commit. It is
        /// used both for the application dictionary and for the Xrecord.
        /// </summary>
        private static T GetOrAdd<T>(Transaction tr, DBDictionary dictionary, string key) where T : DBObject, new()
        {
            if (dictionary.Contains(key))
            {
                return (T)tr.GetObject(dictionary.GetAt(key), OpenMode.ForWrite);
            }
            T entry = new T();
            dictionary.SetAt(key, entry);
            tr.AddNewlyCreatedDBObject(entry, true);
            return entry;
        }
    }
}
