// Stand-in for the AutoCAD Civil 3D .NET API: a drawing's database and the transactions that
// open its objects.
using System;
using Autodesk.Civil.DatabaseServices;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum OpenMode
    {
        ForRead,
        ForWrite
    }

    public struct ObjectId
    {
        internal ObjectId(object target)
        {
            Target = target;
        }

        internal object Target { get; private set; }
    }

    public class Database
    {
        private readonly TransactionManager transactionManager = new TransactionManager();
        internal readonly CogoPointCollection CogoPoints = new CogoPointCollection();

        public TransactionManager TransactionManager
        {
            get { return transactionManager; }
        }
    }

    public static class HostApplicationServices
    {
        public static Database WorkingDatabase
        {
            get { return ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database; }
        }
    }

    public class TransactionManager
    {
        public Transaction StartTransaction()
        {
            return new Transaction();
        }
    }

    /// <summary>
    /// Hands out the objects themselves, so changes stand at once; Commit and Dispose have
    /// nothing left to do.
    /// </summary>
    public class Transaction : IDisposable
    {
        public object GetObject(ObjectId id, OpenMode mode)
        {
            return id.Target;
        }

        public void Commit()
        {
        }

        public void Dispose()
        {
        }
    }
}
