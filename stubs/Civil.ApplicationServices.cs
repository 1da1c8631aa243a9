// Stand-in for the AutoCAD Civil 3D .NET API: the Civil 3D side of the active document.
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Civil.DatabaseServices;

namespace Autodesk.Civil.ApplicationServices
{
    public class CivilDocument
    {
        private readonly Database database;

        internal CivilDocument(Database database)
        {
            this.database = database;
        }

        public CogoPointCollection CogoPoints
        {
            get { return database.CogoPoints; }
        }
    }

    public static class CivilApplication
    {
        public static CivilDocument ActiveDocument
        {
            get { return new CivilDocument(AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database); }
        }
    }
}
