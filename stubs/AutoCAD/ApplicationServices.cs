// Stand-in for AutoCAD's application and documents (Autodesk.AutoCAD.ApplicationServices and
// its Core namespace): one active document with its drawing database and command line. As in
// AutoCAD, its objects can be opened for write only while the document is locked.
using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.ApplicationServices
{
    public class Document
    {
        internal Document()
        {
            Database = new Database();
            Editor = new Editor(Database);
        }

        public Database Database { get; }

        public Editor Editor { get; }

        /// <summary>
        /// Locks the document until the lock is disposed; locks may nest.
        /// </summary>
        public DocumentLock LockDocument()
        {
            return new DocumentLock(Database);
        }

        /// <summary>
        /// Runs the command line in the text, as if typed.
        /// </summary>
        public void SendStringToExecute(string command, bool activate, bool wrapUpInactiveDoc, bool echoCommand)
        {
            CommandHost.Run(command.Trim());
        }
    }

    public sealed class DocumentLock : IDisposable
    {
        private Database database;

        internal DocumentLock(Database database)
        {
            this.database = database;
            database.LockCount++;
        }

        public void Dispose()
        {
            if (database != null)
            {
                database.LockCount--;
                database = null;
            }
        }
    }

    public class DocumentCollection
    {
        private Document active;

        public Document MdiActiveDocument
        {
            get => active ?? (active = new Document());
            set => active = value;
        }

        /// <summary>
        /// A new, empty drawing.
        /// </summary>
        public Document Add(string templateFileName)
        {
            return new Document();
        }
    }

}

namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    public static class Application
    {
        public static DocumentCollection DocumentManager { get; } = new DocumentCollection();

        public static Version Version { get; } = new Version(24, 1);
    }
}
