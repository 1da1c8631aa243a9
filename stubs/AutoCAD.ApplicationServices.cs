// Stand-in for the AutoCAD Civil 3D .NET API: the host's application, its documents and their
// drawings.
using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;

namespace Autodesk.AutoCAD.ApplicationServices
{
    public class Document
    {
        private readonly Editor editor = new Editor();
        private readonly Database database = new Database();

        public Editor Editor
        {
            get { return editor; }
        }

        public Database Database
        {
            get { return database; }
        }
    }

    public class DocumentCollection
    {
        public Document MdiActiveDocument { get; set; }
    }
}

namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    public static class Application
    {
        private static readonly DocumentCollection documentManager = new DocumentCollection();

        /// <summary>
        /// Settable here so the host can choose the version; in AutoCAD this property is read-only.
        /// </summary>
        public static Version Version { get; set; }

        public static DocumentCollection DocumentManager
        {
            get { return documentManager; }
        }
    }
}
